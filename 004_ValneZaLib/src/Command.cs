/*
 * Lists the kinds of command the program can issue, as the nested Type enum, whose first and
 * default value is None.
 */
using System;

namespace ValneZa.Lib
{
    public class Command
    {
        public Command()
        {
        }

        public enum Type
        {
            None,
            Stop,
            Start,
            Restart,
            SendHeartbeat,
            SendLogForDate,
            HideItem,
            GetServiceStatus,
            UpdateDownload,
            Backup,
            GetSettings,
            SetSmdr
        }
    }
}
