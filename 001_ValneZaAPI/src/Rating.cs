using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  /// <summary>
  /// value is read against type; each scale has its own range, given per member.
  /// </summary>
  public class Rating //Version 3.9.7+
  {
    public enum Type //Type sent
    {
      None = 0,
      /// <summary>
      /// Three levels, 0 to 2.
      /// </summary>
      Three = 1,    //0=worst 1=neutral 2=good
      Five = 2,     //0-4
      /// <summary>
      /// Six possible values, 0 to 5, unlike Five which stops at 4.
      /// </summary>
      FiveStars = 3,//0-5
      ThumbsUp = 4, //0=thumbsdown 1=neither 2=thumbsup
    }

    public string comSerial { get; set; }
    public string plaSerial { get; set; }
    public int value { get; set; }
    public Type type { get; set; }
  }
}
