/*
 * Holds a GUID string and a name, with a bool Result flag.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class City //Version 3
  {
    public bool Result { get; set; }
    public string GUID { get; set; }
    public string Name { get; set; }

    public City() { }
  }
}
