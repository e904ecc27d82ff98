/*
 * Holds a logo and server string plus an array of Data structs, each with four public fields.
 */
using System;

namespace ValneZa.API
{
  public class MediaBulletin //Version 3
  {
    public string logo { get; set; }
    public string ftpServer { get; set; }
    public struct Data
    {
      public int nBudId;
      public string sHeadline;
      public string sSummary;
      public string sBusName;
    };
    public Data[] data { get; set; }
  }
}
