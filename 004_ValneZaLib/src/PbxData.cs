using System;
using System.Web;

namespace ValneZa.Lib
{
	//
	// These are the base classes for PBX drivers
	//

	[Serializable]
	public class PbxData
	{
		/// <summary>
		/// Common base for PBX driver data; it is serialisable so derived data can be serialised
		/// too.
		/// </summary>
		public PbxData()
		{
		}
	}
}
