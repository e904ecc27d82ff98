/*
 * Carries a status report made of many string fields plus date, size and count values, and
 * ReplaceNull turns any string property that holds null back into an empty string. The
 * initializers give new instances empty strings and DateTime.MinValue, but any setter can still
 * store null afterwards, so calling ReplaceNull after the object is filled and before its strings
 * are read lets readers skip null checks. Value-type properties need no such step: they start at
 * 0, and dhcp, being nullable, starts at null.
 */
using System;

namespace ValneZa.API
{
  public class Heartbeat //Version 3
  {
    /// <summary>
    /// Checks each string property in turn and assigns "" only where it finds null; non-null
    /// values, including whitespace, stay as they are, and DateTime, numeric and bool properties
    /// are left alone. Calling it a second time changes nothing.
    /// </summary>
    public void ReplaceNull()
    {
      // The empty catch swallows any exception, so the method always returns normally and
      // properties already visited keep their replacement.
      try
      {
        if (comName == null)
          comName = "";
        if (comSerial == null)
          comSerial = "";
        if (comKey == null)
          comKey = "";
        if (mac == null)
          mac = "";
        if (hostname == null)
          hostname = "";
        if (syncName == null)
          syncName = "";
        if (syncSerial == null)
          syncSerial = "";
        if (offsetName == null)
          offsetName = "";
        if (ifname == null)
          ifname = "";
        if (ip == null)
          ip = "";
        if (mask == null)
          mask = "";
        if (broadcast == null)
          broadcast = "";
        if (gateway == null)
          gateway = "";
        if (dns1 == null)
          dns1 = "";
        if (dns2 == null)
          dns2 = "";
        if (username == null)
          username = "";
        if (buildPlatform == null)
          buildPlatform = "";
        if (buildVersionPlayer == null)
          buildVersionPlayer = "";
        if (buildVersionCustomer == null)
          buildVersionCustomer = "";
        if (buildDate == null)
          buildDate = "";
        if (buildBuilder == null)
          buildBuilder = "";
        if (version == null)
          version = "";
        if (versionOS == null)
          versionOS = "";
        if (uname == null)
          uname = "";
        if (unameShort == null)
          unameShort = "";
        if (unameArchitecture == null)
          unameArchitecture = "";
        if (path == null)
          path = "";
        if (pathConfig == null)
          pathConfig = "";
        if (versionConfig == null)
          versionConfig = "";
        if (type == null)
          type = "";
        if (serial == null)
          serial = "";
        if (name == null)
          name = "";
        if (versionCupdate == null)
          versionCupdate = "";
        if (versionDiscover == null)
          versionDiscover = "";
        if (versionHttpui == null)
          versionHttpui = "";
        if (versionMedcust == null)
          versionMedcust = "";
        if (versionSmdr == null)
          versionSmdr = "";
        if (versionSync == null)
          versionSync = "";
        if (versionUdownload == null)
          versionUdownload = "";
        // New string fields are added here too.
        if (versionWsclient == null)
          versionWsclient = "";
        // buildVersionWatchdog is declared between buildVersionCustomer and buildDate but checked
        // last, so these checks do not follow declaration order; each new string property needs
        // its own check wherever it is declared.
        if (buildVersionWatchdog == null)
          buildVersionWatchdog = "";
      }
      catch (Exception)
      { }
    }

    /// <summary>
    /// Initializers run only at construction, so these "" defaults do not prevent a later
    /// assignment of null; that case is what ReplaceNull covers.
    /// </summary>
    public string comName { get; set; } = "";
    public string comSerial { get; set; } = "";
    public string comKey { get; set; } = "";
    public string mac { get; set; } = "";
    public string hostname { get; set; } = "";
    public string syncName { get; set; } = "";
    public string syncSerial { get; set; } = "";
    /// <summary>
    /// DateTime.MinValue marks a time that was never set; timeLocal, timeUTC and lastRecord are not
    /// touched by ReplaceNull because a DateTime cannot be null.
    /// </summary>
    public DateTime timeLocal { get; set; } = DateTime.MinValue;
    public DateTime timeUTC { get; set; } = DateTime.MinValue;
    public string offsetName { get; set; } = "";
    public string ifname { get; set; } = "";
    public string ip { get; set; } = "";
    public string mask { get; set; } = "";
    public string broadcast { get; set; } = "";
    public string gateway { get; set; } = "";
    public string dns1 { get; set; } = "";
    public string dns2 { get; set; } = "";
    public string username { get; set; } = "";
    public string buildPlatform { get; set; } = "";
    public string buildVersionPlayer { get; set; } = "";
    public string buildVersionCustomer { get; set; } = "";
    public string buildVersionWatchdog { get; set; } = "";
    public string buildDate { get; set; } = "";
    public string buildBuilder { get; set; } = "";
    public string version { get; set; } = "";
    public string versionOS { get; set; } = "";
    public string uname { get; set; } = "";
    public string unameShort { get; set; } = "";
    public string unameArchitecture { get; set; } = "";
    public string path { get; set; } = "";
    public string pathConfig { get; set; } = "";
    public string versionConfig { get; set; } = "";
    public string type { get; set; } = "";
    public string serial { get; set; } = "";
    public string name { get; set; } = "";
    public DateTime lastRecord { get; set; } = DateTime.MinValue;
    public string versionCupdate { get; set; } = "";
    public string versionDiscover { get; set; } = "";
    public string versionHttpui { get; set; } = "";
    public string versionMedcust { get; set; } = "";
    public string versionSmdr { get; set; } = "";
    public string versionSync { get; set; } = "";
    public string versionUdownload { get; set; } = "";
    public string versionWsclient { get; set; } = "";
    /// <summary>
    /// From here on the properties have no initializer, so new instances hold 0 and ReplaceNull
    /// does not touch them.
    /// </summary>
    public long time { get; set; }
    public int offsetSeconds { get; set; }
    /// <summary>
    /// Nullable, so null keeps an unreported value apart from false.
    /// </summary>
    public bool ? dhcp { get; set; }
    public int uptime { get; set; }
    public long totalDiskMB { get; set; }
    public long freeDiskMB { get; set; }
    public long totalRAMkB { get; set; }
    public long freeRAMkB { get; set; }
    public int volume { get; set; }
    public long totalDiskExternalMB { get; set; }
    public long freeDiskExternalMB { get; set; }
    public long lastRecordUnix { get; set; }
  }
}
