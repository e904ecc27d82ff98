/*
 * A PlayerMenu has a name, a Guid string, an Order and an array of PlayerSubMenu items, which
 * carry the same fields but no items.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class PlayerMenu //V3
  {
    public string Name { get; set; }
    public string Guid { get; set; }
    public PlayerSubMenu[] items { get; set; }
    public int Order { get; set; }
  }

  public class PlayerSubMenu
  {
    public string Name { get; set; }
    public string Guid { get; set; }
    public int Order { get; set; }
  }

}
