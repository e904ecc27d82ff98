/*
 * Holds one named string value with an integer id, stored in a Track's property list and found
 * there by case-insensitive name; the Prop* constants are fixed name strings.
 */
using System;

namespace ValneZa.MediaLib
{
	public class Property : Object
	{
		public const string PropCrossrate = "Crossrate";
		public const string PropRss = "RSS";
		public const string PropUrl = "URL";
		public const string PropText = "Text";
		public const string PropForeColor = "ForeColor";
		public const string PropBackColor = "BackColor";
		public const string PropTransColor = "TransColor";

		private string sValue = "";
		private int nMkpId = 0;
		
		public Property()
		{
			Name = "Variable";
			Description = "A value that affects the manner in which a track is played";
			ObjectType = Object.Type.Variable;
		}

		public Property(string sName, string sValue)
		{
			Name = sName;
			this.sValue = sValue;
			ObjectType = Object.Type.Variable;
		}

		/// <summary>
		/// Stored as given; Track.GetProperty trims it only when reading, so surrounding spaces
		/// stay in the object.
		/// </summary>
		public string Value
		{
			get { return sValue; }
			set { sValue = value; }
		}

		public int MkpId
		{
			get { return nMkpId; }
			set { nMkpId = value; }
		}

	}
}
