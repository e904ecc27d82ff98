/*
 * Declares callback signatures for logging: each takes the event text and a Windows event log
 * entry type, and the variants add from one up to seven integer IDs passed on to the handler.
 */
using System.Diagnostics;

namespace ValneZa.Lib
{
    public delegate void LogDelegate(string sEvent, EventLogEntryType type);
    public delegate void LogDelegateCom(string sEvent, EventLogEntryType type, int nComId);
    public delegate void LogDelegateComOrd(string sEvent, EventLogEntryType type, int nComId, int nOrdId);
    public delegate void LogDelegateComOrdBoo(string sEvent, EventLogEntryType type, int nComId, int nOrdId, int nBooId);
    public delegate void LogDelegateComPbu(string sEvent, EventLogEntryType type, int nComId, int nPbuId);
    public delegate void LogDelegateComPla(string sEvent, EventLogEntryType type, int nComId, int nPlaId);
    /// <summary>
    /// The widest variant carries seven IDs in a fixed order; since all are plain ints, callers
    /// must keep the positions right.
    /// </summary>
    public delegate void LogDelegateIDs(string sEvent, EventLogEntryType type,
                                            int nComId, int nUseId, int nPbuId, int nPlaId,
                                                int nInvId, int nOffId, int nPvsId);
}
