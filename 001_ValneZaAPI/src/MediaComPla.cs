/*
 * Pairs a comSerial and comId with a plaSerial and plaId, as strings and ints.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class MediaComPla //Version 3
  {
    public string comSerial { get; set; }
    public int comId { get; set; }
    public string plaSerial { get; set; }
    public int plaId { get; set; }

    public MediaComPla() { }
  }
}
