/*
 * Lists play modes: None at 0, then Normal, Random and OneShot as 1 to 3.
 */
using System;

namespace ValneZa.Lib
{
    public enum MohPlayType
    {
        None                                = 0,
        Normal                              = 1,
        Random                              = 2,
        OneShot                             = 3

    }
}
