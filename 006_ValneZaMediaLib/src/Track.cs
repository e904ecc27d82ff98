/*
 * Describes one playable media item: its source, type, timing, transition, volume levels and a
 * list of named Property values read back by case-insensitive name. Two static helpers map a file
 * name or URL to a Track.Type by extension, each with its own extension set and URL rule. Extract
 * turns a media name into a local path, and for .moh files writes a decrypted copy beside the
 * source through Decrypt, reusing that copy on later calls.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Collections;

namespace ValneZa.MediaLib
{
	public class Track : Object
	{
		public enum Type
		{
			None = 0,
			DirectXVideo = 1,
			Flash = 2,
			Image = 5,
			WebImage = 6,
			Audio = 7,
			/// <summary>
			/// Shares the value 7 with Audio, so the two names compare equal and an Audio result is
			/// also DirectXAudio.
			/// </summary>
			DirectXAudio = 7,
			Silence = 8,
			SilenceRange = 9,
			AudioGenre = 10,
			FlashVideo = 11,
			Classified = 12,
			Subtitle = 13,
			Overlay = 14,
			AdvertisementBanner = 15,
			AlarmAudio = 16,

			Text = 17,
			PDF = 18,
			Vector = 19,	// Scalable vector graphics

			OnDemandPlayLoop = 100,

			ControlClock = 10000,
			/// <summary>
			/// Reuses 10000 from ControlClock, so a track of either type holds the same value.
			/// </summary>
			ControlTime = 10000,
			ControlTemperature = 10001,
			ControlCrawlerNews = 10002,
			ControlScreensaver = 10003,
			ControlCrawlerText = 10004,
			ControlBrowser = 10005,
			ControlCustom = 10006,
			ControlCrossrate = 10007,
			ControlWeather = 10008,
			ControlBulletin = 10009,
			ControlQRCode = 10010,
			ControlStockPrices = 10011,
			ControlFXRates = 10012,
			ControlClassifiedSource = 10013,
			ControlTwitterFeed = 10014,
			ControlUVIndex = 10015,
			Album = 10016,
			ControlMCB = 10017,
			ControlCPP = 10018,
			ControlChannel = 10019,
			ControlAdvert = 10020,
			ControlQueue = 10021,
			ControlVoD = 10022,
			ControlImageMap = 10023,
			ControlRSS = 10024,
			ControlFolder = 10025,
			ControlCAStats = 10026,
			ControlDateTime = 10027,
			ControlUnixTime = 10028,
			ControlFortune = 10029,
			ControlQuoteOfTheDay = 10030,
			ControlDate = 10031,
			ControlTickerDateTime = 10032,
			ControlTickerInfo = 10033,
			ControlTicTacToe = 10034,
			ControlRating = 10035,
			ControlWorldTime = 10036,
			ControlReminder = 10037,
			Play_mp4_qr_smart_mod4 = 10038,
		}

		public enum DisplayType
		{
			None = 0,
			BestFit = 1,
			ZoomToFit = 2
		}

		public enum Codec
		{
			None = 0,
			MP3 = 1,
			uLaw8bit8kHz = 2
		}

		public enum TransitionEffect
		{
			// https://msdn.microsoft.com/en-us/library/windows/desktop/ms698969(v=vs.85).aspx
			Random = -1,
			None = 0,
			SlidingHorizontalBlinds = 1,
			SlidingVerticalBlinds = 2,
			Circular = 3,
			DivisionH_In = 4,
			DivisionH_Out = 5,
			DivisionV_In = 6,
			DivisionV_Out = 7,
			SlideIn_Division_Side = 8,
			SlideIn_Division_TopBottom = 9,
			SlideIn_FromLeft = 10,
			SlideIn_FromRight = 11,
			SlideIn_BottomRight = 12,
			SlideIn_BottomLeft = 13,
			SlideIn_TopRight = 14,
			SlideIn_TopLeft = 15,
			SlideIn_Top = 16,
			SlideIn_Bottom = 17,
			BlindsH_Down = 18,
			BlindsH_Up = 19,
			BlindsV_Right = 20,
			BlindsV_Left = 21,
			Radial_One = 22,
			Radial_Two = 23,
			Radial_Three = 24,
			Radial_Four = 25,
			Radial_Eight = 26,
			Symmetrical = 27,

			/// <summary>
			/// First and Last alias the lowest and highest concrete effects (1 and 27), giving
			/// their inclusive range; Random (-1) and None (0) lie outside it.
			/// </summary>
			First = 1,
			Last = 27
		}

		public enum Subset
		{
			All = 0,
			ValneZa = 1,
			Industry = 2,
			Company = 3
		}

		public enum Bulletin
		{
			None = 0,
			Custom = 1,
			News = 2,
			Sport = 3,
			Business = 4,
			Horoscope = 5
		}

		/// <summary>
		/// new Track.Type() is the zero value, None, so a fresh track has no type until one is set.
		/// </summary>
		private Track.Type type = new Track.Type();
		/// <summary>
		/// Holds Property objects; PropertyList hands out this same list, so entries added through
		/// it are seen by GetProperty too.
		/// </summary>
		private ArrayList alProperty = new ArrayList();
		private string sMedia = "";
		private long dLoopDuration = 0;
		private long dPlayStart = 0;
		private long dPlayDuration = 0;
		private AspectRatio aspect = new AspectRatio();
		private TransitionEffect teEffect = TransitionEffect.None;
		private string sExtension = "";
		/// <summary>
		/// All three volume settings start at 100.
		/// </summary>
		private int nVolumeHi = 100;
		private int nVolumeLo = 100;
		private int nVolumeRamp = 100;
		private int nMekId = 0;
		
		public Track()
		{
			Name = "Track";
			Description = "A single piece of media that plays";
			ObjectType = Object.Type.Track;
		}

		[Category("Media")]
		[Description("Media source file")]
		public string Media
		{
			get { return sMedia; }
			set { sMedia = value; }
		}

		[Category("Media")]
		[Description("Track type")]
		[ReadOnly(true)]
		public Track.Type TrackType
		{
			get { return type; }
			set { type = value; }
		}

		[Category("Media")]
		[Description("Track aspect ratio")]
		public AspectRatio TrackAspectRatio
		{
			get { return aspect; }
			set { aspect = value; }
		}

		[Category("Design")]
		[Description("Duration to loop the track")]
		public long LoopDuration
		{
			get { return dLoopDuration; }
			set { dLoopDuration = value; }
		}

		[Category("Design")]
		[Description("Start track at offset")]
		public long PlayStart
		{
			get { return dPlayStart; }
			set { dPlayStart = value; }
		}

		public long PlayDuration
		{
			get { return dPlayDuration; }
			set { dPlayDuration = value; }
		}

		[Category("Design")]
		[Description("Property collection")]
		[Browsable(false)]
		public ArrayList PropertyList
		{
			get { return alProperty; }
		}

		[Category("Design")]
		[Description("Properties")]
		[ReadOnly(true)]
		public int Properties
		{
			get { return alProperty.Count; }
		}

		/// <summary>
		/// Appends without checking for an existing name; with duplicates GetProperty returns the
		/// one added first.
		/// </summary>
		public void AddProperty(Property variable)
		{
			alProperty.Add(variable);
		}

		public TransitionEffect TransEffect
		{
			set { teEffect = value; }
			get { return teEffect; }
		}

		public string Extension
		{
			set { sExtension = value; }
			get { return sExtension; }
		}

		public int VolumeHi
		{
			set { nVolumeHi = value; }
			get { return nVolumeHi; }
		}

		public int VolumeLo
		{
			set { nVolumeLo = value; }
			get { return nVolumeLo; }
		}

		public int VolumeRamp
		{
			set { nVolumeRamp = value; }
			get { return nVolumeRamp; }
		}
		
		public static Track.Type GetTypeFromFileName(string sPath)
		{
			// Is file a URL
			sPath = sPath.ToLower();
			string sExt = Path.GetExtension(sPath);
			bool isUrl = false;
			if(sPath.StartsWith("http://") || sPath.StartsWith("https://"))
			{
				isUrl = true;
			}

			bool isPicture = false;
			// Audio and video extensions return at once whether or not the path is a URL; picture
			// extensions only set a flag because their result depends on isUrl.
			switch(sExt)
			{
				case ".bmp":
				case ".jpg":
				case ".gif":
				case ".png":
				case ".jpeg":
				case ".tiff":
					isPicture = true;
					break;
				case ".mp3":
				case ".wav":
				return Type.Audio;
				case ".wmv":
				case ".mp4":
				case ".mpg":
				case ".avi":
				case ".mov":
				case ".m4v":
				case ".wm":
				return Type.DirectXVideo;
			}
			if(isPicture)
			{
				if(isUrl)
					return Type.WebImage;
				else
					return Type.Image;
			}

			if(isUrl)
				return Type.ControlBrowser;

			switch(sExt)
			{
				case ".swf":
					return Track.Type.Flash;
				case ".flv":
				case ".f4v":
					return Track.Type.FlashVideo;
				default:
					return Track.Type.None;
			}
		}

		/// <summary>
		/// Compares names case-insensitively and returns the first match's value trimmed; a missing
		/// name gives "", which callers cannot tell apart from an empty value. Null entries are
		/// skipped.
		/// </summary>
		public string GetProperty(string sName)
		{
			if(alProperty==null)
				return "";

			for(int i=0; i<alProperty.Count; i++)
			{
				Property prop = (Property)alProperty[i];
				if(prop!=null)
				{
					if(prop.Name.ToLower()==sName.ToLower())
						return prop.Value.Trim();
				}
			}
			return "";
		}


		/// <summary>
		/// Returns 0 when the property is missing or empty or Int32.Parse rejects it: "42" gives
		/// 42, while "4.2" or "3000000000" (overflow) are caught and give 0.
		/// </summary>
		public int GetPropertyInt32(string sName)
		{
			int n = 0;

			string sValue = GetProperty(sName);
			try
			{
				if(sValue!="")
					n = Int32.Parse(sValue);
			}
			catch(Exception){}
			return n;
		}


		// Extract (decrypt)
		public string Extract(string sComSerial, string sComKey, string sMediaPath, string sMedia, string sExtension)
		{
			if(sMedia==null||sMedia=="")
				return "";
			string sExtracted = "";
			// The combined path is lowercased, so the returned path is lowercase and ".MOH" is
			// recognised as ".moh".
			string sFullPath = FullPath(sMediaPath, sMedia).ToLower();
			if(Path.GetExtension(sFullPath)!=".moh")	// No need to decrypt
				return sFullPath;
			// Example: "c:\media\clip.moh" with sExtension ".mp4" becomes "c:\media\clip.mp4";
			// string.Replace swaps every ".moh" in the path, not just the extension.
			sExtracted = sFullPath.Replace(".moh", sExtension);
			if(File.Exists(sExtracted))					// Already decrypted
				return sExtracted;
			// Decrypt returns without writing when the .moh source is missing, yet the derived
			// path is still returned.
			Decrypt(sComSerial, sComKey, sFullPath, sExtracted);
			return sExtracted;
		}

		private string FullPath(string sMediaPath, string sFile)
		{
			return System.IO.Path.Combine(sMediaPath, sFile);
		}

		/// <summary>
		/// Reads the whole input file into one buffer sized to the file, decrypts it in memory with
		/// CryptMoh using the serial and key, and writes the result to a new file.
		/// </summary>
		private void Decrypt(string sComSerial, string sComKey, string sInputFile, string sOutputFile)
		{
			ValneZa.Lib.CryptMoh crypter = new ValneZa.Lib.CryptMoh();
			byte[] outBuf = null; 
			if(!File.Exists(sInputFile))
				return;
			// Read in the encrypted file
			// Both files are closed even when decrypting or writing throws.
			using FileStream fs = new FileStream(sInputFile, FileMode.Open, FileAccess.Read);
			if(fs!=null)
			{
				BinaryReader br = new BinaryReader(fs);
				if(br!=null)
				{
					byte[] inBuf = new byte[fs.Length];// Get a memory buffer to act as the input buffer for the decrypter
					if(inBuf!=null)
					{
						br.Read(inBuf, 0, inBuf.Length);
						crypter.ComSerial = sComSerial; // Prime the decrypter with the serial number
						// outBuf is filled through ref by the decrypter and then written out in
						// full.
						crypter.Decrypt(sComKey, inBuf, ref outBuf, false);
						// Write out the decrypted file
						using FileStream fo = new FileStream(sOutputFile, FileMode.CreateNew, FileAccess.Write);
						// FileMode.CreateNew throws if the output already exists; Extract calls
						// here only after finding that it does not.
						if(fo!=null)
						{
							BinaryWriter bo = new BinaryWriter(fo);
							if(bo!=null)
							{	
								bo.Write(outBuf, 0, outBuf.Length);
								bo.Close();
								bo = null;
							}
							fo.Close();
							fo.Dispose();
						}
					}
					br.Close();
					br = null;
				}
				fs.Close();
				fs.Dispose();
			}
			outBuf = null;
		}

		public int MekId
		{
			get { return nMekId; }
			set { nMekId = value; }
		}

		public static Track.Type GetTypeFromFileName2(string sMedia, ValneZa.Lib.LogDelegate logDelegate)
		{
			try
			{
				// are we dealing with a URL?
				if(sMedia.StartsWith("http://") || sMedia.StartsWith("https://"))
				{
					return Track.Type.WebImage;
				}

				// what about a local file?
				string sExt = Path.GetExtension(sMedia).ToLower();

				// Also maps .txt, .pdf, .htm/.html and .svg, which the other helper does not;
				// .tiff is not listed here and gives None.
				switch(sExt)
				{
					case ".bmp":
					case ".gif":
					case ".jpg":
					case ".png":
					case ".jpeg":
					return Track.Type.Image;
					case ".mp3":
					case ".m4a":
					case ".wav":
					return Track.Type.Audio;
					case ".wma":
					case ".wmv":
					case ".mp4":
					case ".m4v":
					case ".avi":
					case ".3g2":
					case ".3gp":
					case ".mov":
					case ".mkv":
					case ".3gp2":
					case ".3gpp":
					case ".mp4v":
					return Track.Type.DirectXVideo;
					case ".txt":
					return Track.Type.Text;
					case ".pdf":
					return Track.Type.PDF;
					case ".htm":
					case ".html":
					return Track.Type.WebImage;
					case ".svg":
					return Track.Type.Vector;
				}
			}
			catch(System.Exception e)
			{
				if(logDelegate!=null)
					logDelegate(e.ToString(), System.Diagnostics.EventLogEntryType.Error);
			}

			return Track.Type.None;
		}

	}
}
