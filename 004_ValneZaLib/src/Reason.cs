/*
 * Lists reasons, with Undefined at -1 kept apart from Unknown at 0, so an unset value (default 0)
 * reads as Unknown, not Undefined.
 */
using System;

namespace ValneZa.Lib
{
    public enum Reason
    {
        Undefined                           = -1,
        Unknown                             = 0,
        MaxInterval                         = 1,
        MaxFileSize                         = 2,
        MaxRecords                          = 3,
        MinFreeDisk                         = 4,
        MinFreeDiskRequired					= 5,
        Random								= 6,
        Flush								= 7
    }
}
