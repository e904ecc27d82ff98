/*
 * Holds one current-weather reading as decimal values, text fields and UTC times. IntervalMinutes
 * starts at 30 and Icon at "", while the other strings start null.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class WeatherCurrent
  {
    public decimal Current { get; set; }
    public decimal FeelsLike { get; set; }
    public decimal Minimum { get; set; }
    public decimal Maximum { get; set; }
    public string Forecast { get; set; }
    public string City { get; set; }
    public string Unit { get; set; }
    public string Provider { get; set; }
    public DateTime UTC { get; set; }
    public int IntervalMinutes { get; set; } = 30;
    public bool Result { get; set; }
    /// <summary>
    /// DateTime.MinValue marks a sunrise or sunset time that has not been set.
    /// </summary>
    public DateTime SunriseUtc { get; set; } = DateTime.MinValue;
    public DateTime SunsetUtc { get; set; } = DateTime.MinValue;
    public int TimezoneMinutes { get; set; }
    public decimal RainfallMM { get; set; }
    public string Icon { get; set; } = "";
  }

}
