/*
 * Formats DateTime values with the current thread culture's patterns, read fresh on each call.
 * GetShortDateTime joins the date part and the time part with a single space.
 */
using System;
using System.Globalization;

namespace ValneZa.Lib
{
	public class Regional
	{
		public string GetShortDateTime(DateTime dt)
		{
			return GetShortDate(dt) + " " + GetShortTime(dt);
		}

		public string GetShortDate(DateTime dt)
		{
			DateTimeFormatInfo format = System.Globalization.DateTimeFormatInfo.CurrentInfo;
			return dt.ToString(format.ShortDatePattern);
		}
		public string GetShortTime(DateTime dt)
		{
			DateTimeFormatInfo format = System.Globalization.DateTimeFormatInfo.CurrentInfo;
			return dt.ToString(format.LongTimePattern);
		}
	}
}
