/*
 * Holds a GUID string and a name, without City's Result flag.
 */
namespace ValneZa.API
{
  public class City2 //V2
  {
    public string GUID { get; set; }
    public string Name { get; set; }

    public City2() { }
  }
}
