/*
 * Holds one city's name, identifier and weather readings; SetSmartWorldClock in PlayerTrack
 * creates these and fills only the name and identifier.
 */
using System;

namespace ValneZa.Configuration {
    public class PlayerCity {

		#region -------- public properties ---------

		public string sName { get; set; } = "";
		public string sGuid { get; set; } = "";

		public string sForecast { get; set; } = "";
		public string sIcon { get; set; } = "";

		public System.DateTime dtSunriseUtc { get; set; } = DateTime.MinValue;
		public System.DateTime dtSunsetUtc { get; set; } = DateTime.MinValue;

		public int nTimezoneMinutes { get; set; }

		/// <summary>
		/// Null means no reading has been assigned.
		/// </summary>
		public decimal? dTemperatureCelsius { get; set; }
		public decimal? dRainfallMm { get; set; }
		public decimal? dSnowfallMm { get; set; }

		#endregion
	}
}
