/*
 * Holds only the WeatherType enum, which WeatherForecast's type property uses; None is 0.
 */
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class Weather
  {
    //*****************************************************************************
    public enum WeatherType
    {
      None = 0,
      Current = 1,
      ThreeDay = 2,
      FiveDay = 3,
    }
  }
}
