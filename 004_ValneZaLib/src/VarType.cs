/*
 * Tags a value's type as Int32, String, DateTime or Bool, with None as 0.
 */
using System;

namespace ValneZa.Lib
{
    public enum VarType
    {
        None                        = 0,
        Int32                       = 1,
        String                      = 2,
        DateTime                    = 3,
        Bool                        = 4
    }
}
