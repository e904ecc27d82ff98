/*
 * Carries comName, comSerial and comKey strings together with a sync string.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class Sync //Version 3
  {
    public string comName { get; set; }
    public string comSerial { get; set; }
    public string comKey { get; set; }
    public string sync { get; set; }
  }
}
