/*
 * Describes one playable item and decides whether it may play at the current local time. The full
 * constructor copies its settings, parses the comma-separated day list through ProcessDow and
 * derives Play from the media name and extension. IsMediaPlayableNow checks the date range, then
 * the day filter through IsDowPlayble, then the time-of-day window. SetSmartWorldClock replaces
 * the city list and rewrites sMedia.
 */
using System;
using System.IO;
using System.Drawing;

using ValneZa.Lib;
using ValneZa.MediaLib;

namespace ValneZa.Configuration {
	public class PlayerTrack {
		#region -------- public enums ---------

		public enum BackgroundMode {
			Auto = 0,
			None = 1
		}

		#endregion

		#region -------- fields ---------

		private int nDuration;
		/// <summary>
		/// Filled by ProcessDow from sDayType; while it is null, IsDowPlayble rejects every day.
		/// </summary>
		private ValneZa.Lib.DayType[] dow;

		public PlayerCity[] cities;
		public PlayerReminder[] reminders;
		public bool bWeather;

		private string sPlay = "";

		#endregion

		#region -------- constructor ---------

		/// <summary>
		/// Leaves every setting at its default, so dtMin is MinValue and IsMediaPlayableNow returns
		/// true.
		/// </summary>
		public PlayerTrack() {
		}

		public PlayerTrack(
			int nId,
			string sName,
			Track.Type type,
			string sThumbnail,
			string sExtension,
			string sMedia,
			int nDuration,
			string sOriginal,
			string sForeColor,
			string sBackColor,
			int nTweetDuration,
			int nTweetCount,
			DateTime dtMin,
			DateTime dtMax,
			TimeSpan tsMin,
			TimeSpan tsMax,
			string sDayType,
			string sTitle,
			string sSubTitle,
			int nSubType,
			int nInterval,
			PlayerTrack.BackgroundMode background = BackgroundMode.Auto
		) {
			this.nId = nId;
			this.sName = sName;
			this.type = type;
			this.sThumbnail = sThumbnail;
			this.sExtension = sExtension;
			this.sMedia = sMedia;
			this.nDuration = nDuration;
			this.sOriginal = sOriginal;
			this.sForeColor = sForeColor;
			this.sBackColor = sBackColor;
			this.nTweetDuration = nTweetDuration;
			this.nTweetCount = nTweetCount;

			this.sTitle = sTitle;
			this.sSubTitle = sSubTitle;

			this.nSubType = nSubType;
			this.nInterval = nInterval;
			this.background = background;

			this.dtMin = dtMin;
			this.dtMax = dtMax;
			this.tsMin = tsMin;
			this.tsMax = tsMax;

			this.sDayType = sDayType;
			// Must follow the sDayType assignment, because ProcessDow reads that field.
			this.ProcessDow();

			// Example: sMedia "media/clip.mp4" with sExtension ".jpg" gives "clip.jpg"; later
			// changes to sMedia do not update it.
			this.sPlay = Path.GetFileNameWithoutExtension(sMedia) + sExtension;
		}

		#endregion

		#region -------- public properties ---------

		public int nId { get; }
		public Track.Type type { get; set; }

		public string sName { get; } = "";
		public string sThumbnail { get; } = "";
		public string sExtension { get; } = "";
		public string sMedia { get; set; } = "";

		public string sOriginal { get; } = "";
		public string sForeColor { get; } = "";
		public string sBackColor { get; } = "";

		public int nTweetDuration { get; set; }
		public int nTweetCount { get; set; }

		public DateTime dtMin { get; set; } = DateTime.MinValue;
		public DateTime dtMax { get; set; } = DateTime.MinValue;

		public TimeSpan tsMin { get; set; } = TimeSpan.Zero;
		public TimeSpan tsMax { get; set; } = TimeSpan.Zero;

		private string sDayType = "";

		public string sTitle { get; set; } = "";
		public string sSubTitle { get; set; } = "";

		public string sLanguage { get; set; } = "";

		public int nSubType { get; set; }
		public int nInterval { get; set; }

		public bool bSubFolders { get; set; }

		public BackgroundMode background { get; set; }

		public string Play {
			get { return this.sPlay; }
			set { this.sPlay = value; }
		}

		/// <summary>
		/// Twitter and RSS controls report nTweetDuration times nTweetCount, so 10 and 5 give 50;
		/// the setter still writes nDuration, which those types never return.
		/// </summary>
		public int Duration {
			get {
				switch((int) this.type) {
					case (int) Track.Type.ControlTwitterFeed:
					case (int) Track.Type.ControlRSS:
						return (this.nTweetDuration * this.nTweetCount);
				}

				return this.nDuration;
			}
			set { this.nDuration = value; }
		}

		#endregion

		#region -------- public methods ---------

		/// <summary>
		/// Either range date left at MinValue skips all checks and allows play. Otherwise dates are
		/// compared by calendar day, inclusive at both ends, and any exception yields false.
		/// </summary>
		public bool IsMediaPlayableNow() {
			try {
				if((this.dtMin == DateTime.MinValue) || (this.dtMax == DateTime.MinValue)) {
					return true;
				}

				System.DateTime dtnow = System.DateTime.Now;
				if((dtnow.Date < this.dtMin.Date) || (dtnow.Date > this.dtMax.Date)) {
					return false;
				}

				if(!this.IsDowPlayble(dtnow.DayOfWeek)) {
					return false;
				}

				// The window includes tsMin and excludes tsMax, so equal bounds, such as both at
				// the default zero, never match.
				if(this.tsMin <= this.tsMax) {
					if((this.tsMin <= dtnow.TimeOfDay) && (dtnow.TimeOfDay < this.tsMax)) {
						return true;
					}
				} else {
					// A start later than the end wraps past midnight: 22:00 to 06:00 accepts 23:30
					// and 05:00 but rejects 12:00.
					if((dtnow.TimeOfDay >= this.tsMin) || (dtnow.TimeOfDay < this.tsMax)) {
						return true;
					}
				}
			} catch(Exception) {
			}
			return false;
		}

		/// <summary>
		/// True when any entry covers the day: EveryDay always, Weekday for Monday to Friday,
		/// Weekend for Saturday and Sunday, and any other entry only when it equals the day.
		/// </summary>
		private bool IsDowPlayble(System.DayOfWeek dowNow) {
			try {
				if(this.dow == null) {
					return false;
				}

				// The cast keeps the numeric value, so a single-day entry matches only when its
				// DayType number equals the DayOfWeek number, Sunday 0 to Saturday 6.
				ValneZa.Lib.DayType dtNow = (ValneZa.Lib.DayType) dowNow;
				for(int i = 0; i < this.dow.Length; i++) {
					switch(this.dow[i]) {
						case DayType.EveryDay:
							return true;
						case DayType.Weekday:
							if((dtNow != DayType.Saturday) && (dtNow != DayType.Sunday)) {
								return true;
							}
							break;
						case DayType.Weekend:
							if((dtNow == DayType.Saturday) || (dtNow == DayType.Sunday)) {
								return true;
							}
							break;
						default:
							if(this.dow[i] == dtNow) {
								return true;
							}
							break;
					}
				}
			} catch(Exception) {
			}
			return false;
		}

		/// <summary>
		/// Turns a list such as "1,3" into one DayType per comma-separated item; an item that is
		/// not an integer stays at the enum's zero value.
		/// </summary>
		private void ProcessDow() {
			try {
				// An empty list leaves dow null, so IsDowPlayble rejects every day for a track
				// with a date range.
				if(this.sDayType == "") {
					return;
				}
				this.dow = null;

				string[] s = this.sDayType.Split(new char[] { ',' });
				if((s != null) && (s.Length > 0)) {
					this.dow = new ValneZa.Lib.DayType[s.Length];
					for(int i = 0; i < s.Length; i++) {
						int n = 0;
						if(int.TryParse(s[i], out n)) {
							this.dow[i] = (ValneZa.Lib.DayType) n;
						}
					}
				}
			} catch(Exception) {
			}
		}

		/// <summary>
		/// Parsed by ColorTranslator.FromHtml on each read; an empty string gives Color.Empty.
		/// </summary>
		public Color Foreground {
			get { return System.Drawing.ColorTranslator.FromHtml(this.sForeColor); }
		}

		public Color Background {
			get { return System.Drawing.ColorTranslator.FromHtml(this.sBackColor); }
		}

		/// <summary>
		/// Rebuilds cities from up to five name and identifier pairs, skipping any pair with a null
		/// or empty part. It rewrites sMedia as the kept identifiers joined by ", ", so setting
		/// only pairs 1 and 3 gives two cities and "g1, g3". Play is not changed.
		/// </summary>
		public void SetSmartWorldClock(string sName1, string sName2, string sName3, string sName4, string sName5, string sGuid1, string sGuid2, string sGuid3, string sGuid4, string sGuid5, bool bWeather) {
			this.bWeather = bWeather;

			// Cleared first so that the separator check below puts ", " only between identifiers.
			this.sMedia = "";
			this.cities = new PlayerCity[0];
			if(!string.IsNullOrEmpty(sName1) && !string.IsNullOrEmpty(sGuid1)) {
				int n = this.cities.Length;
				Array.Resize<PlayerCity>(ref this.cities, n + 1);
				this.cities[n] = new PlayerCity();
				this.cities[n].sName = sName1;
				this.cities[n].sGuid = sGuid1;
				if(this.sMedia != "") {
					this.sMedia += ", ";
				}
				this.sMedia += sGuid1;
			}
			if(!string.IsNullOrEmpty(sName2) && !string.IsNullOrEmpty(sGuid2)) {
				int n = this.cities.Length;
				Array.Resize<PlayerCity>(ref this.cities, n + 1);
				this.cities[n] = new PlayerCity();
				this.cities[n].sName = sName2;
				this.cities[n].sGuid = sGuid2;
				if(this.sMedia != "") {
					this.sMedia += ", ";
				}
				this.sMedia += sGuid2;
			}
			if(!string.IsNullOrEmpty(sName3) && !string.IsNullOrEmpty(sGuid3)) {
				int n = this.cities.Length;
				Array.Resize<PlayerCity>(ref this.cities, n + 1);
				this.cities[n] = new PlayerCity();
				this.cities[n].sName = sName3;
				this.cities[n].sGuid = sGuid3;
				if(this.sMedia != "") {
					this.sMedia += ", ";
				}
				this.sMedia += sGuid3;
			}

			if(!string.IsNullOrEmpty(sName4) && !string.IsNullOrEmpty(sGuid4)) {
				int n = this.cities.Length;
				Array.Resize<PlayerCity>(ref this.cities, n + 1);
				this.cities[n] = new PlayerCity();
				this.cities[n].sName = sName4;
				this.cities[n].sGuid = sGuid4;
				if(this.sMedia != "") {
					this.sMedia += ", ";
				}
				this.sMedia += sGuid4;
			}

			if(!string.IsNullOrEmpty(sName5) && !string.IsNullOrEmpty(sGuid5)) {
				int n = this.cities.Length;
				Array.Resize<PlayerCity>(ref this.cities, n + 1);
				this.cities[n] = new PlayerCity();
				this.cities[n].sName = sName5;
				this.cities[n].sGuid = sGuid5;
				if(this.sMedia != "") {
					this.sMedia += ", ";
				}
				this.sMedia += sGuid5;
			}
		}

		#endregion
	}
}
