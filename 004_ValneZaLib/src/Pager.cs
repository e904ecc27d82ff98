/*
 * Lists pager types; Name gives the display text indexed by Type value.
 */
using System;

namespace ValneZa.Lib
{
	public class Pager
	{
		public enum Type
		{
			None,
			Link,
			Hutchinson,
		}

		public string[] Name = new String[] {"None", "Link", "Hutchinson"};

		public Pager()
		{
		}
	}
}
