/*
 * Carries comName, comSerial, comKey and serial strings with a payload in configBase64 or
 * configBase64Compressed, an int compression value and a multipart flag.
 */
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class Smdr //V2
  {
    public string comName { get; set; }
    public string comSerial { get; set; }
    public string comKey { get; set; }
    public string serial { get; set; }
    public string configBase64 { get; set; }
    public string configBase64Compressed { get; set; }
    public int compression { get; set; }
    public bool multipart { get; set; }
  }
}
