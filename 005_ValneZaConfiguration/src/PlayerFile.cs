/*
 * Describes one file by a name, timestamp and size fixed at construction, plus settable download
 * flags and a play string that start false and empty.
 */
using System;

namespace ValneZa.Configuration {
	public class PlayerFile {

		#region -------- constructor ---------

		public PlayerFile(string sFile, DateTime dt, int nSize) {
			this.sFile = sFile;
			this.dt = dt;
			this.nSize = nSize;
		}

		#endregion

		#region -------- public properties ---------

		public string sFile { get; } = "";
		public DateTime dt { get; } = DateTime.MinValue;
		public int nSize { get; }

		public bool bDownloaded { get; set; }
		public bool bDownloading { get; set; }

		public string sPlay { get; set; } = "";

		#endregion
	}
}
