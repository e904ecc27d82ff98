using System;
using System.ComponentModel;

namespace ValneZa.MediaLib
{
	/// <summary>
	/// Base of everything placed on the album mapping plane: its name, its description and what
	/// kind of object it is.
	/// </summary>
	public class Object
	{
		public enum Type
		{
			None = 0,
			Track = 1,
			Window = 2,
			Variable = 3
		}

		private string sName = "";
		private string sDescription = "";
		private Object.Type type = Object.Type.None;

		[Category("Design")]
		[Description("Name")]
		public string Name
		{
			get { return sName; }
			set { sName = value; }
		}

		[Category("Design")]
		[Description("Description")]
		public string Description
		{
			get { return sDescription; }
			set { sDescription = value; }
		}

		[Browsable(false)]
		public Object.Type ObjectType
		{
			get { return type; }
			set { type = value; }
		}
	}
}
