/*
 * Reports one event for a comSerial and plaSerial pair: a local time, an int eventType, and album,
 * window and track ids.
 */
using System;

namespace ValneZa.API
{
  public class PlayerStatus //Version 3
  {
    public string comSerial { get; set; }
    public string plaSerial { get; set; }
    public DateTime localDateTime { get; set; }
    public int albumDbId { get; set; }
    public int eventType { get; set; }
    public int windowDbId { get; set; }
    public int trackDbId { get; set; }
  }
}
