/*
 * Describes a download with a Result flag, version and URL; its nested Type enum has explicit,
 * non-contiguous values 0, 3 and 22.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class Download //Version 3
  {
    public enum Type
    {
      None = 0,
      DigitalSignage = 3,
      DigitalSignageFree = 22,
    }

    public bool Result { get; set; }
    public Type ProductNameType { get; set; }
    public string Version { get; set; }
    public string URL { get; set; }


    public Download() { }
  }
}
