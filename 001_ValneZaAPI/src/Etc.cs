/*
 * Declares a parameterless constructor and two nested enums, ClockType and RSSType; in both, None
 * is 0, the value an unset field of that type holds, and the other members count up from 1.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class Etc //Version 3
  {
    public Etc() { }

    //*****************************************************************************
    public enum ClockType
    {
      None = 0,
      Time = 1,
      Date = 2,
      DateTime = 3,
      UnixTime = 4,
    }

    //*****************************************************************************
    public enum RSSType
    {
      None = 0,
      News = 1,
      Weather = 2,
      Business = 3,
      Sport = 4,
      GradientBlue = 5,
      GradientOrange = 6,
      GradientRed = 7,
    }
  }
}
