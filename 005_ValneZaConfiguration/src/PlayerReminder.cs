/*
 * Pairs a reminder text with a kind from a four-value enum; a new instance has the kind None.
 */
namespace ValneZa.Configuration {
	public class PlayerReminder {
		#region -------- public enums ---------

		public enum Type {
			None,
			Birthday,
			Anniversary,
			Other
		}

		#endregion

		#region -------- public fields ---------

		public string sReminder = "";

		public PlayerReminder.Type type;

		#endregion
	}
}
