/*
 * Holds player classification enums; Version skips 1, so Windows equals 2 and None is 0.
 */
using System;

namespace ValneZa.Lib
{
	public class Player
	{
		public enum Type
		{
			None,
			Video,
			Music,
			Jukebox,
			Camera,
			LoyaltyTerminal,
			LoyaltyApp,
		}

		public enum Version
		{
			None,
			Windows = 2,
		}

		public enum SubType
		{
			Standard,
			Mitel,
		}

		public Player()
		{
		}

	}
}
