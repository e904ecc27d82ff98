/*
 * Gives fixed durations in minutes; the largest values are derived from OneDay.
 */
namespace ValneZa.Lib
{
    public enum DurationMinutes
    {
        Zero                                = 0,
        OneMinute                           = 1,
        FiveMinutes                         = 5,
        ThirtyMinutes                       = 30,
        OneHour                             = 60,
        TwoHours                            = 120,
        FourHours                           = 240,
        SixHoursThirtyMinutes               = 390,
        /// <summary>
        /// 1439 is OneDay minus one, the last minute of a day counted from 0.
        /// </summary>
        TwentyThreeHoursFiftyNineMinutes    = 1439,
        OneDay                              = 1440,
        /// <summary>
        /// ThreeDays is 1440 × 3 = 4320 and OneWeek is 1440 × 7 = 10080.
        /// </summary>
        ThreeDays                           = (OneDay * 3),
        OneWeek                             = (OneDay * 7)
    }
}
