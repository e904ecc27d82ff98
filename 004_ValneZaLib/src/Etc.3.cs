/*
 * Writes messages to a Windows event log and swallows every failure, so logging never throws into
 * the caller. The two-argument overload writes with whatever settings the given log already has.
 * The overload with an entry type first fills in an empty log name and machine name and always
 * overwrites the source before writing. A null log makes both overloads return without writing.
 */
using System;
using System.Xml.Serialization;
                
namespace ValneZa.Lib
{
    public partial class Etc
    {
        public static void WriteEntry(System.Diagnostics.EventLog eventLog, string sMessage)
        {
            if (eventLog == null)
            {
                return;
            }
            try
            {
                eventLog.WriteEntry(sMessage);
            }
            catch (Exception)
            {
            }
        }



        public static void WriteEntry(System.Diagnostics.EventLog eventLog, string sMessage, System.Diagnostics.EventLogEntryType type)
        {
            try
            {
                if (eventLog == null)
                {
                    return;
                }
                // An empty Log gets the fixed name so the entry has a target log; a non-empty name
                // is kept as it is.
                if (eventLog.Log == "")
                {
                    eventLog.Log = "ValneZa.log";
                }
                try
                {
                    // The source is the name of the running program, without its arguments; if that
                    // path cannot be parsed the fixed fallback name is used instead.
                    eventLog.Source = System.IO.Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]);
                }
                catch (Exception)
                {
                    eventLog.Source = "ValneZa";
                }
                if (eventLog.MachineName == "")
                {
                    eventLog.MachineName = Environment.MachineName;
                }
                eventLog.WriteEntry(sMessage, type);
            }
            catch (Exception)
            {
            }
        }
    }
}
