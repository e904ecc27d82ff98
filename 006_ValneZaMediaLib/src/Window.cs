/*
 * Holds a window's position as trimmed strings, a background and transparency colour, and an
 * ordered list of Track objects added by AddTrack. The *Pixels methods pass the matching string
 * with a screen and album size to the shared border's ValueToPixels, width and left using the
 * width pair and height and top the height pair. IsCrawler inspects the tracks to report whether
 * the window carries a crawler control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;

namespace ValneZa.MediaLib
{
	/// <summary>
	/// A window is an object that sits within the album mapping plane. It can have its own background image
	/// </summary>
	public class Window : Object
	{
		public enum Type
		{
			None = 0
		}
		public enum PlayType
		{
			None = 0
		}

		private int nMewId = 0;
		private string sLeft = "0";
		private string sTop = "0";
		private string sWidth = "0";
		private string sHeight = "0";
		/// <summary>
		/// Public, and used for pixel conversion of all four position values, not only for drawing
		/// a border.
		/// </summary>
		public Border border = new Border();
		private Color colorBack = Color.Black;
		private bool bTransparent = false;
		private Color colorTransparent = Color.Black;

		/// <summary>
		/// Tracks keep insertion order; TrackList returns this same list, so it can be changed
		/// directly.
		/// </summary>
		private ArrayList alTracks = new ArrayList();
		public Window()
		{
			Name = "Window";
			Description = "Stack of videos that continually play, an album can contain multiple windows, for example, picture in picture";
			ObjectType = Object.Type.Window;
		}

		public void AddTrack(Track track)
		{
			alTracks.Add(track);
		}

		[Category("Position")]
		[Description("Left")]
		public string Left
		{
			// Setters trim, so " 10 " is stored as "10"; a null value throws.
			set {sLeft = value.Trim();}
			get {return sLeft;}
		}

		[Category("Position")]
		[Description("Top")]
		public string Top
		{
			set {sTop = value.Trim();}
			get {return sTop;}
		}

		[Category("Position")]
		[Description("Width")]
		public string Width
		{
			set {sWidth = value.Trim();}
			get {return sWidth;}
		}

		[Category("Position")]
		[Description("Height")]
		public string Height
		{
			set {sHeight = value.Trim();}
			get {return sHeight;}
		}

		[Category("Design")]
		[Description("Track collection")]
		[Browsable(false)]
		public ArrayList TrackList
		{
			get { return alTracks; }
		}

		[Category("Design")]
		[Description("Tracks")]
		[ReadOnly(true)]
		public int Tracks
		{
			get { return alTracks.Count; }
		}

		public int WidthPixels(int nWidthScreen, int nWidthAlbum)
		{
			return border.ValueToPixels(sWidth, nWidthScreen, nWidthAlbum);
		}
		public int HeightPixels(int nHeightScreen, int nHeightAlbum)
		{
			return border.ValueToPixels(sHeight, nHeightScreen, nHeightAlbum);
		}
		public int LeftPixels(int nWidthScreen, int nWidthAlbum)
		{
			return border.ValueToPixels(sLeft, nWidthScreen, nWidthAlbum);
		}
		public int TopPixels(int nHeightScreen, int nHeightAlbum)
		{
			return border.ValueToPixels(sTop, nHeightScreen, nHeightAlbum);
		}
		public Color BackColor
		{
			set{ colorBack = value; }
			get{ return colorBack; }
		}

		public int MewId
		{
			get { return nMewId; }
			set { nMewId = value; }
		}

		/// <summary>
		/// True as soon as any non-null track is ControlCrawlerNews or ControlCrawlerText; an empty
		/// list or no such track gives false.
		/// </summary>
		public bool IsCrawler()
		{
			for(int i=0; i<alTracks.Count; i++)
			{
				Track track = (Track)alTracks[i];
				if(track!=null)
				{
					Track.Type type = track.TrackType;
					if(type==Track.Type.ControlCrawlerNews||type==Track.Type.ControlCrawlerText)
						return true;
				}
			}
			return false;
		}

		public bool Transparent
		{
			get{ return bTransparent; }
			set { bTransparent = value; }
		}

		public Color TransparentColor
		{
			set{ colorTransparent = value; }
			get{ return colorTransparent; }
		}
	}
}
