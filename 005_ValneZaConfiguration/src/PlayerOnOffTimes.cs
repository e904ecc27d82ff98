/*
 * Stores a weekly schedule as 48 half-hour slots per day and tells whether the local time now
 * falls in an on slot. Set spreads one slot's seven-bit day mask across the seven day arrays, and
 * IsOnNow reads today's array. Until a Set call succeeds, IsOnNow reports on.
 */
using System;

namespace ValneZa.Configuration {
	public class PlayerOnOffTimes {
		#region -------- private static fields ---------

		/// <summary>
		/// Bit weights of the day mask that Set takes, from Sunday 64 down to Saturday 1.
		/// </summary>
		private enum Day {
			Sun = 64,
			Mon = 32,
			Tue = 16,
			Wed = 8,
			Thu = 4,
			Fri = 2,
			Sat = 1
		}

		#endregion

		#region -------- private fields ---------

		private bool[] sun = new bool[48];
		private bool[] mon = new bool[48];
		private bool[] tue = new bool[48];
		private bool[] wed = new bool[48];
		private bool[] thu = new bool[48];
		private bool[] fri = new bool[48];
		private bool[] sat = new bool[48];

		private bool bOnOffTimesSet = false;
		#endregion

		#region -------- public methods ---------

		/// <summary>
		/// nInterval must be 0 to 47, and nValue 65 (64+1) turns the slot on for Sunday and
		/// Saturday only. An out-of-range slot throws and clears the flag, so IsOnNow reports on
		/// again.
		/// </summary>
		public void Set(int nInterval, int nValue) {
			try {
				this.sun[nInterval] = ((nValue & (int) Day.Sun) == (int) Day.Sun);
				this.mon[nInterval] = ((nValue & (int) Day.Mon) == (int) Day.Mon);
				this.tue[nInterval] = ((nValue & (int) Day.Tue) == (int) Day.Tue);
				this.wed[nInterval] = ((nValue & (int) Day.Wed) == (int) Day.Wed);
				this.thu[nInterval] = ((nValue & (int) Day.Thu) == (int) Day.Thu);
				this.fri[nInterval] = ((nValue & (int) Day.Fri) == (int) Day.Fri);
				this.sat[nInterval] = ((nValue & (int) Day.Sat) == (int) Day.Sat);
				
				this.bOnOffTimesSet = true;
			} catch(Exception) {
				this.bOnOffTimesSet = false;
			}
		}

		public bool IsOnNow() {
			try {
				if(!this.bOnOffTimesSet) {
					return true;
				}

				// DateTime.Now is read once, so the slot and the day come from the same instant.
				DateTime dtNow = DateTime.Now;
				// Example: 14:45 gives 14*2+1 = 29.
				int nInterval = (dtNow.Hour * 2) + ((dtNow.Minute >= 30) ? 1 : 0);
				switch(dtNow.DayOfWeek) {
					case DayOfWeek.Sunday:
						return this.sun[nInterval];
					case DayOfWeek.Monday:
						return this.mon[nInterval];
					case DayOfWeek.Tuesday:
						return this.tue[nInterval];
					case DayOfWeek.Wednesday:
						return this.wed[nInterval];
					case DayOfWeek.Thursday:
						return this.thu[nInterval];
					case DayOfWeek.Friday:
						return this.fri[nInterval];
					case DayOfWeek.Saturday:
						return this.sat[nInterval];
				}
			} catch(Exception) {
			}
			return true;
		}

		#endregion
	}
}
