/*
 * Carries an event record whose strings default to "" and whose type, a
 * System.Diagnostics.EventLogEntryType, defaults to Information.
 */
using System;

namespace ValneZa.API
{
  public class Log //Version 3
  {
    public string sComSerial { get; set; } = "";
    public string sPlaSerial { get; set; } = "";
    public string sEvent { get; set; } = "";
    public System.Diagnostics.EventLogEntryType type { get; set; } = System.Diagnostics.EventLogEntryType.Information;
    public string sVersion { get; set; } = "";
    public string sProduct { get; set; } = "";
    public string sOther { get; set; } = "";

    public Log() { }
  }
}
