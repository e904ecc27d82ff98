/*
 * Groups numeric type and trigger codes and a name with a list of PlayerTrack entries, which
 * starts empty.
 */
namespace ValneZa.Configuration {
	public class PlayerOnDemand {
		#region -------- public properties ---------

		public int nType { get; set; }
		public int nTriggerType { get; set; }
		public int nTrigger { get; set; }

		public string sName { get; set; }

		public PlayerTrack[] tracks = new PlayerTrack[0];

		#endregion
	}
}
