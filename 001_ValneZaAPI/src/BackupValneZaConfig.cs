/*
 * Carries identification strings and a configuration payload held in configBase64 or
 * configBase64Compressed, with an int compression value and a multipart flag; every property is
 * public and settable and starts at null, 0 or false.
 */
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class BackupValneZaConfig //V2
  {
    public string comName { get; set; }
    public string comSerial { get; set; }
    public string comKey { get; set; }
    public string configBase64 { get; set; }
    public string configBase64Compressed { get; set; }
    public int compression { get; set; }
    public string versionConfig { get; set; }
    public bool multipart { get; set; }
    public string type { get; set; }
    public string serial { get; set; }
    public string name { get; set; }
    public string mac { get; set; }
    public string hostname { get; set; }
    public string syncName { get; set; }
    public string syncSerial { get; set; }

    public BackupValneZaConfig() { }
  }
}
