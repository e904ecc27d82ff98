using System;
using System.Text;

namespace ValneZa.Lib
{
    /// <summary>
    /// String helpers that Etc's older text functions point to.
    /// </summary>
    public class Strings
    {
        /// <summary>
        /// Cuts the trimmed text to nMaxLength, with "..." after it when bElipse is set.
        /// </summary>
        public static string Truncate(object oValue, int nMaxLength, bool bElipse)
        {
#pragma warning disable 618
            return Etc.TruncateString(oValue, nMaxLength, bElipse, new StringBuilder());
#pragma warning restore 618
        }

        /// <summary>
        /// First letter upper case, the rest lower case.
        /// </summary>
        public static string SentenceCase(string sIn)
        {
            return Etc.SentenceCase(sIn);
        }
    }
}
