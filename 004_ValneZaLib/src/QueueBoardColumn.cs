/*
 * Numbers the columns of a queue board from 1 to 11, with None at 0.
 */
namespace ValneZa.Lib
{
    public enum QueueBoardColumn
    {
        None                                = 0,
        Name                                = 1,
        Total                               = 2,
        Unans                               = 3,
        BusyCount                           = 4,
        AvRing                              = 5,
        AvServ                              = 6,
        BusyTime                            = 7,
        Now                                 = 8,
        LongQueue                           = 9,
        AvQueue                             = 10,
        /// <summary>
        /// Values are consecutive, so casting 1 through 11 to int gives a contiguous range for
        /// loops or indexes.
        /// </summary>
        Count                               = 11
    }
}
