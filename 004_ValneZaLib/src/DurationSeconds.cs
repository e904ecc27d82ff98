/*
 * Gives fixed durations in seconds.
 */
namespace ValneZa.Lib
{
    public enum DurationSeconds
    {
        //Seconds
        OneMinute           = 60,
        FiveMinutes         = 300,
        TenMinutes          = 600,
        FifteenMinutes      = 900,
        ThirtyMinutes       = 1800,
        OneHour             = 3600,
        FourHours           = 14400,
        OneDay              = 86400,
        /// <summary>
        /// One and a half days is 86400 × 1.5 = 129600; TwoDays is 86400 × 2.
        /// </summary>
        OneAndAHalfDay      = 129600,
        TwoDays             = 172800,
        OneWeek             = 604800
    }
}
