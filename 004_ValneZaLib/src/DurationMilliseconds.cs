/*
 * Gives fixed durations in milliseconds as enum values, so callers cast them to int where a
 * millisecond count is expected.
 */
namespace ValneZa.Lib
{
    /// <summary>
    /// Millisecond durations fit in an int; OneDay is 86,400,000.
    /// </summary>
    public enum DurationMilliseconds
    {
        OneSecond                   = 1000,
        FiveSeconds                 = 5000,
        FifteenSeconds              = 15000,
        ThirtySeconds               = 30000,
        OneMinute                   = 60000,
        TwoMinutes                  = 120000,
        /// <summary>
        /// Each value is seconds times 1000; TwoMinutesThirtySeconds is 150 s × 1000 = 150000.
        /// </summary>
        TwoMinutesThirtySeconds     = 150000,
        ThreeMinutes                = 180000,
        FourMinutes                 = 240000,
        FiveMinutes                 = 300000,
        TenMinutes                  = 600000,
        FifteenMinutes              = 900000,
        TwentyMinutes               = 1200000,
        ThirtyMinutes               = 1800000,
        OneHour                     = 3600000,
        TwoHours                    = 7200000,
        /// <summary>
        /// FoursHours is four hours: 4 × 3,600,000 = 14,400,000.
        /// </summary>
        FoursHours                  = 14400000,
        FiveHours                   = 18000000,
        EightHours                  = 28800000,
        OneDay                      = 86400000
    }
}
