/*
 * Carries comName, comSerial, comKey and plaSerial strings with a lastUpdateUtc time that starts
 * as DateTime.MinValue.
 */
using System;

namespace ValneZa.API
{
  public class PlayerConfig //Version 3
  {
    public string comName { get; set; }
    public string comSerial { get; set; }
    public string comKey { get; set; }
    public string plaSerial { get; set; }
    public DateTime lastUpdateUtc { get; set; }
    public PlayerConfig()
    {

    }
  }
}
