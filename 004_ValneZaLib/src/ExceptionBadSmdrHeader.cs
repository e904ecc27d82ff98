/*
 * Exception type carrying only a message, which it passes to Exception.
 */
using System;

namespace ValneZa.Lib
{
    public class ExceptionBadSmdrHeader : Exception
    {
        public ExceptionBadSmdrHeader(string sMessage)
            :base(sMessage)
        {
        }
    }
}
