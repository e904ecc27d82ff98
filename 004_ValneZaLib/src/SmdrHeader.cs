/*
 * Parses and builds the ASCII timestamp prefix of SMDR records, which ends at the first space: 15
 * bytes for Version1 (yyyyMMddHHmmss) or 22 for Version2, which adds milliseconds and a four-digit
 * sequence. Each constructor taking data funnels into Init, which sizes and types the header,
 * parses its fields and marks an illegal one Unknown. Next overwrites the fields to emit a fresh
 * Version2 header, and ParseBinary converts a packed binary header into the text form.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ValneZa.Lib
{
	public class SmdrHeader
	{
		public SmdrHeader()
		{
		}

		public SmdrHeader(byte[] aHeader, byte[] aData)
		{
			byte[] aTmp	= new byte[aHeader.Length + aData.Length];
			Array.Copy(aHeader, 0, aTmp, 0, aHeader.Length);
			Array.Copy(aData, 0, aTmp, aHeader.Length, aData.Length);
			Init(aTmp);
		}

		public SmdrHeader(byte[] aTmp)
		{
			Init(aTmp);
		}

		public SmdrHeader(string sTmp)
		{
			byte[] aTmp	= Encoding.ASCII.GetBytes(sTmp);
			Init(aTmp);
		}

		/// <summary>
		/// A null input leaves every field at its default, so the type stays Unknown; a missing
		/// space or an unrecognised length throws, while a bad date or sequence only downgrades the
		/// type.
		/// </summary>
		private void Init(byte[] aTmp)
		{
			if (aTmp == null) {return;}

			aRaw = aTmp;
			DetermineTypeAndLength(aTmp);

			if (type == Type.Unknown || nLength == 0)
			{
				throw new ExceptionBadSmdrHeader("Bad header");
			}

			StripHeader(aTmp);
			if (!IsLegal())
			{
				type = Type.Unknown;
			}
		}

		public bool IsLegal()
		{
			switch (type)
			{
				case Type.Version1:
					return IsDateTimeValid();

				case Type.Version2:
					if (!IsDateTimeValid()) {return false;}
					if (nSq < 0) {return false;}
					if (nSq > 9999) {return false;}
					return true;

				case Type.Version1Empty:
					return true;

				default:
					return false;
			}
		}

		private Type DetermineTypeAndLength(byte[] aTmp)
		{
			type	= Type.Unknown;
			if (aTmp == null) {return type;}

			// nLength includes the space: "20230715134501 " has its space at index 14, so the
			// length is 15, which is Version1.
			for (int ii = 0; ii < aTmp.Length; ii++)
			{
				if (aTmp[ii] == ' ') {nLength = ii + 1; break;}
			}

			switch (nLength)
			{
				// With no space, a record that has a byte at offset Header1Len is marked
				// Version1Empty, and nLength stays 0.
				case 0:
					for (int ii = 0; ii < aTmp.Length; ii++)
					{
						if (aTmp[ii] != ' ' && ii == SmdrHeader.Header1Len)
						{
							type = Type.Version1Empty;
						}
					}
					break;
				case Header1Len:
					type	= Type.Version1;
					break;
				case Header2Len:
					type	= Type.Version2;
					break;
			}
			return type;
		}

		/// <summary>
		/// Parse failures are swallowed and mark the header Unknown, so IsLegal then rejects it.
		/// </summary>
		private void StripHeader(byte[] aTmp)
		{
			try
			{
				aRawHeader	= new byte[nLength];
				sRawHeader	= Encoding.ASCII.GetString(aTmp, 0, nLength);
				Array.Copy(aTmp, aRawHeader, nLength);
				switch (type)
				{
					case Type.Version1:
						nYe		= Int32.Parse(sRawHeader.Substring( 0, 4));
						nMo		= Int32.Parse(sRawHeader.Substring( 4, 2));
						nDa		= Int32.Parse(sRawHeader.Substring( 6, 2));
						nHo		= Int32.Parse(sRawHeader.Substring( 8, 2));
						nMi		= Int32.Parse(sRawHeader.Substring(10, 2));
						nSe		= Int32.Parse(sRawHeader.Substring(12, 2));
						break;
					// Version2 reads milliseconds at offset 14 and the sequence at offset 17, so
					// "0042" becomes 42; Version1 leaves both at their default 0.
					case Type.Version2:
						nYe		= Int32.Parse(sRawHeader.Substring( 0, 4));
						nMo		= Int32.Parse(sRawHeader.Substring( 4, 2));
						nDa		= Int32.Parse(sRawHeader.Substring( 6, 2));
						nHo		= Int32.Parse(sRawHeader.Substring( 8, 2));
						nMi		= Int32.Parse(sRawHeader.Substring(10, 2));
						nSe		= Int32.Parse(sRawHeader.Substring(12, 2));
						nMs		= Int32.Parse(sRawHeader.Substring(14, 3));
						nSq		= Int32.Parse(sRawHeader.Substring(17, 4));
						break;
				}
			}
			catch (Exception)
			{
				type	= Type.Unknown;
			}
		}

		public Type HeaderType	{get {return type;}}
		public int Year			{get {return nYe;}}
		public int Month		{get {return nMo;}}
		public int Day			{get {return nDa;}}
		public int Hour			{get {return nHo;}}
		public int Minute		{get {return nMi;}}
		public int Second		{get {return nSe;}}
		public int Millisecond	{get {return nMs;}}
		public int Sequence		{get {return nSq;}}

		//
		// Format used for globaltek type SMDR files
		//
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Binary
		{
			public ushort nYear;		
			public byte nMonth;
			public byte nDay;
			public byte nHour;
			public byte nMinute;
			public byte nSecond;
			public ushort nSequence;
		}

		public int Length
		{
			get {return nLength;}
			set {nLength = value;}
		}

		private int GetNextSequence()
		{
			// The sequence wraps to stay within 1..9999: 9999 or any negative value restarts,
			// giving 1 next.
			if (nSq >= 9999 || nSq < 0) {nSq = 0;}
			nSq++;
			return nSq;
		}

		private string GetFourCharacterSequence(int nSqNumber)
		{
			return nSqNumber.ToString("0000");
		}

		public string Next()
		{
			DateTime	dt	= DateTime.Now;
			return Next(dt);
		}

		public string Next(DateTime dt)
		{
			// The type is forced to Version2, so only the Version2 branch below runs; nLength and
			// the raw buffers are not touched.
			type	= Type.Version2;
			nYe		= dt.Year;
			nMo		= dt.Month;
			nDa		= dt.Day;
			nHo		= dt.Hour;
			nMi		= dt.Minute;
			nSe		= dt.Second;
			nMs		= dt.Millisecond;
			nSq		= GetNextSequence();

			string	sMask		= "";
			string	sTimestamp	= "";
			switch (type)
			{
				case Type.Version1:
					sMask		= "yyyyMMddHHmmss ";
					sTimestamp	= dt.ToString(sMask);
					break;
				case Type.Version2:
					sMask		= "yyyyMMddHHmmssfffqqqq ";
					// The sequence digits are substituted before formatting and pass through
					// ToString as literals, giving for example "20230715134501123" + "0042" + " ",
					// which is 22 characters.
					sMask		= sMask.Replace("qqqq", GetFourCharacterSequence(nSq));
					sTimestamp	= dt.ToString(sMask);
					break;
			}

			return sTimestamp;
		}

		public DateTime GetDateTime()
		{
			try
			{
				// Fields that do not form a valid date, as in a default instance, give
				// DateTime.MinValue instead of throwing.
				return new DateTime(nYe, nMo, nDa, nHo, nMi, nSe, nMs);
			}

			catch
			{
			}
			return DateTime.MinValue;
		}

		public bool IsDateTimeValid()
		{
			bool	fRetVal		= false;
			try
			{
				new DateTime(nYe, nMo, nDa, nHo, nMi, nSe, nMs);
				fRetVal			= true;
			}

			catch
			{
				fRetVal			= false;
			}

			return fRetVal;
		}

		public byte[] GetData()
		{
			if (type == Type.Unknown || aRaw == null) {return null;}
			// GetUpperBound + 1 is the array length, so a 30-byte record with a 22-byte header
			// yields its last 8 bytes.
			int	c	= (aRaw.GetUpperBound(0) - nLength) + 1;
			if (c <= 0) {return null;}

			byte[] aTmp = new byte[c];
			Array.Copy(aRaw, nLength, aTmp, 0, c);
			return aTmp;
		}

		public byte[] RawHeader		{get {return aRawHeader;}}
		/// <summary>
		/// Trim drops the trailing space kept in the raw header.
		/// </summary>
		public string StringHeader	{get {return sRawHeader.Trim();}}

		public static SmdrHeader ParseBinary(byte[] abHeader)
		{
			Binary	header = new Binary();
			BinaryReader br = new BinaryReader(new MemoryStream(abHeader,false));

			// BinaryReader reads little-endian, so the layout is two year bytes, five single bytes
			// and two sequence bytes; input shorter than nine bytes throws.
			header.nYear	= br.ReadUInt16();
			header.nMonth	= br.ReadByte();
			header.nDay		= br.ReadByte();
			header.nHour	= br.ReadByte();
			header.nMinute	= br.ReadByte();
			header.nSecond	= br.ReadByte();
			header.nSequence= br.ReadUInt16();

			// The text built next fixes milliseconds at 000, so a Version2 header results; Length
			// is then set to the 9-byte Binary size instead of its 22 characters.
			br.Close();
			br.Dispose();
			br = null;

			/* yyyyMMddHHmmssfffqqqq */
			string s		= string.Format("{0,4:0000}{1,2:00}{2,2:00}{3,2:00}{4,2:00}{5,2:00}000{6,4:0000} "
										, header.nYear
										, header.nMonth
										, header.nDay
										, header.nHour
										, header.nMinute
										, header.nSecond
										, header.nSequence
										);

			// The header length of a Globaltek SMDR record is the size of Binary
			// All we need to do so  is set the length and have SMDR
			// reader it as if it's was a normal SMDR record - the
			// 22 char header
			return new SmdrHeader(Encoding.ASCII.GetBytes(s)) {Length = Marshal.SizeOf(typeof(Binary))};
		}

		public enum Type
		{
			Unknown,
			Version1,
			Version1Empty,
			Version2,
		}

		/// <summary>
		/// Each length includes the trailing space: 14 digits plus a space, and 21 digits plus a
		/// space.
		/// </summary>
		public const int Header1Len	= 15;
		public const int Header2Len	= 22;

		private Type    type;

		private int		nYe;
		private int		nMo;
		private int		nDa;
		private int		nHo;
		private int		nMi;
		private int		nSe;
		private int		nMs;
		private int		nSq;

		private int		nLength;

		private byte[]	aRaw;
		private byte[]	aRawHeader;
		private	string	sRawHeader	= "";
	}
}
