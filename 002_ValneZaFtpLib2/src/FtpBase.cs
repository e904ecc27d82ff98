using System;
using System.Diagnostics;
using ValneZa.Lib;

namespace ValneZa.FtpLib2
{
    /// <summary>
    /// Base of the transfer classes: their log lines go to the log delegate of the call in
    /// progress on this thread.
    /// </summary>
    public class FtpBase
    {
        [ThreadStatic]
        private static LogDelegate logDelegate;

        /// <summary>
        /// The log of the calls made on this thread; FTP.Get sets it for the length of its call.
        /// With none set the lines are dropped.
        /// </summary>
        public static LogDelegate LogDelegate
        {
            get { return logDelegate; }
            set { logDelegate = value; }
        }

        protected static void Log(string sEvent, EventLogEntryType type, int nComId, int nPbuId)
        {
            if (logDelegate != null)
                logDelegate(sEvent, type);
        }
    }
}
