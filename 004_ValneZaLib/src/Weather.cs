using System;

namespace ValneZa.Lib
{
	public partial class Weather
	{
		/// <summary>
		/// Sentinel for a missing temperature; 999 C lies outside any real reading, so callers
		/// compare against this constant rather than zero.
		/// </summary>
		public const double UnknownTemperature = 999.0;			//! Value in C.
		public const int UnknownRelativeHumidity = 999;			//! Percent.
		/// <summary>
		/// Zero is used as the "no reading" marker for pressure, so a genuine zero value cannot be
		/// told apart from unknown.
		/// </summary>
		public const int UnknownAirPressure = 0;				//! hPa.

		/// <summary>
		/// Summary classification of raw conditions text; Unknown stays first so a
		/// default-initialised value means unclassified.
		/// </summary>
		public enum Type
		{
			Unknown,
			ChanceOfRain,
			ChanceOfSnow,
			ChanceOfStorm,
			ChanceOfTStorm,
			Clear,
			Cloudy,
			Dust,
			Flurries,
			Fog,
			FreezingDrizzle,
			Haze,
			Hail,
			Icy,
			LightRain,
			LightSnow,
			Mist,
			MostlyCloudy,
			MostlySunny,
			Overcast,
			PartlyCloudy,
			PartlySunny,
			Rain,
			RainAndSnow,
			ScatteredShowers,
			ScatteredThunderstorms,
			Showers,
			Sleet,
			Smoke,
			Snow,
			SnowShowers,
			Storm,
			Sunny,
			Thunderstorm,
			Drizzle,
			Hot,
			Fair,
			Tornado,
			Thundershowers,
			TropicalStorm,
			Hurricane,
			Windy,
			Cold
		}

		/// <summary>
		/// Value type holding one query's results; a default instance has bOk false and zero or
		/// null in every other field.
		/// </summary>
		public struct Conditions
		{
			public bool bOk;						//! Was returned data OK?
			public int nWecId;						//! Database ID.
			public string sProvider;				//! Web site provider.
			public decimal dLatitude;				//! Latitude of location.
			public decimal dLongitude;				//! Longitude of location.
			public string sTimezoneName;			//! Timezone name of location.
			public int nTimezoneMinutes;			//! Timezone offset of location in minutes.

			public string sDay;						//! Day.
			public double dCurrentC;				//! Current temperature in Celcius.
			public double dCurrentCFeels;			//! Current "feels like" temperature in Celcius.
			public double dMinC;					//! Min temp. this day.
			public double dMaxC;					//! Max temp. this day.
			public string sConditions;				//! Raw conditions string returned from web site.
			public string sConditionsEl;			//! Raw conditions string returned from web site - El.
			public string sConditionsFr;			//! Raw conditions string returned from web site - fr - french.
			public string sConditionsIt;			//! Raw conditions string returned from web site - it - italian.
			public Type nType;						//! Summary of above.
			public string sOther;					//! Raw conditions string that do not fit into nType.
			public double dRainfallMM;				//! mm (3 hourhs).
			public double dSnowfallMM;				//! mm (3 hourhs).
			/// <summary>
			/// Example: 10 knots is about 5.14 metres per second.
			/// </summary>
			public int nWindKnots;					//! Wind in knots. 1 knot= 0.5144444444444444. 
			public string sWindDir;					//! Approximate compass ordinate.
			public int nRHPercent;					//! 0..100 Relative Humidity percent (%)
			public double dAirPressurehPa;			//! hPa = mbar. Air pressure.

			public DateTime UTC;					//! Universal Coordinated Time when query ran.
			public OpenWeatherId openWeatherId;
			public string sOpenWeatherIcon;
			public double dUV;						//! UV index.
			public double dWindMetersSec;   //! Wind Speed - meter sec. 1 knot= 0.5144444444444444.
			public DateTime dtSunriseUtc;
			public DateTime dtSunsetUtc;
		}
	}
}
