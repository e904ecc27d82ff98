/*
 * PlayerMedia ties a comSerial and plaSerial to an array of PlayerMediaData entries, each a media
 * string, an int size and a timestamp string.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class PlayerMedia //Version 3
  {
    public string comSerial { get; set; }
    public string plaSerial { get; set; }
    public PlayerMediaData[] playerMediaData { get; set; }

  }

  public class PlayerMediaData
  {
    public string Media { get; set; }
    public int Size { get; set; }
    public string Timestamp { get; set; }
  }
}
