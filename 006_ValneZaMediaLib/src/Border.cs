using System;
using System.Globalization;

namespace ValneZa.MediaLib
{
	/// <summary>
	/// The edges of a window on the album mapping plane. Positions and sizes are held in album
	/// units and are scaled to the screen when the window is shown.
	/// </summary>
	public class Border
	{
		/// <summary>
		/// Scales a value in album units to screen pixels: nScreen pixels span nAlbum units.
		/// </summary>
		public int ValueToPixels(string sValue, int nScreen, int nAlbum)
		{
			double dValue = Double.Parse(sValue, CultureInfo.InvariantCulture);
			return (int)Math.Round(dValue * nScreen / nAlbum);
		}
	}
}
