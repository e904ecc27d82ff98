/*
 * WeatherForecast groups city, unit, provider and timing fields with an array of ForecastData
 * entries and a WeatherCurrent. Each ForecastData is one entry with a minimum, a maximum, forecast
 * text, a UTC time, rainfall, snowfall and an icon.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class WeatherForecast
  {
    //***** 3.6.2 ValneZa.API.0
    public bool Result { get; set; }
    public string City { get; set; }
    public string Unit { get; set; }
    public string Provider { get; set; }
    public DateTime UTC { get; set; }
    public int IntervalMinutes { get; set; } = 30;
    public Weather.WeatherType type { get; set; }
    public int TimezoneMinutes { get; set; }


    //***** 3.8.9 ValneZa.API.1
    public ForecastData[] Forecast { get; set; }
    /// <summary>
    /// Current and Forecast both start null, so readers must check them before use; here Forecast
    /// is an array of ForecastData, while WeatherCurrent's Forecast is a string.
    /// </summary>
    public WeatherCurrent Current { get; set; }
  }


  //***** 3.9.9 ValneZa.API.3
  public class ForecastData
  {
    public decimal Minimum { get; set; }
    public decimal Maximum { get; set; }
    public string Forecast { get; set; }
    public DateTime UTC { get; set; }
    public decimal dRainfallMm { get; set; }
    public decimal dSnowfallMm { get; set; }
    public string Icon { get; set; } = "";
  }
}
