// Stand-in for the Windows Event Log (System.Diagnostics.EventLog), which throws off Windows: only
// the members the project calls. Each entry is written as one line to standard output.
namespace System.Diagnostics
{
    public enum EventLogEntryType
    {
        Error = 1,
        Warning = 2,
        Information = 4,
        SuccessAudit = 8,
        FailureAudit = 16,
    }

    public class EventLog
    {
        public string Source { get; set; } = "";
        public string Log { get; set; } = "";
        public string MachineName { get; set; } = ".";

        public void WriteEntry(string message)
        {
            WriteEntry(message, EventLogEntryType.Information);
        }

        public void WriteEntry(string message, EventLogEntryType type)
        {
            Write(Source, message, type);
        }

        public static void WriteEntry(string source, string message)
        {
            Write(source, message, EventLogEntryType.Information);
        }

        private static void Write(string source, string message, EventLogEntryType type)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + type + " [" + source + "] "
                + (message ?? "").Replace("\r", "").Replace("\n", " | "));
        }
    }
}
