namespace ValneZa.Lib
{
	public partial class Weather
	{
		/// <summary>
		/// OpenWeather condition id of a reading; Unknown until a provider sets it.
		/// </summary>
		public enum OpenWeatherId
		{
			Unknown = 0,
		}
	}
}
