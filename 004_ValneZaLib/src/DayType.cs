/*
 * Negative values name day groups; 0 to 6 name single days from Sunday, matching System.DayOfWeek
 * numbering; Custom follows at 7.
 */
namespace ValneZa.Lib
{
    public enum DayType
    {
        Public          = -4,
        Weekend         = -3,
        Weekday         = -2,
        EveryDay        = -1,

        Sunday          = 0,
        Monday          = 1,
        Tuesday         = 2,
        Wednesday       = 3,
        Thursday        = 4,
        Friday          = 5,
        Saturday        = 6,

        Custom          = 7
    }
}
