/*
 * Works out the order of year, month and day in an SMDR record body by finding where the header's
 * own date appears in it. GetDateFormat parses the header, rejects ambiguous dates, then tries
 * ParseDelimiter with "/", "-", "." and finally none, keeping the first success. GetFormat turns
 * the found positions into a string such as "DMY"; "" means no order was settled.
 */
using System;
using System.Data;

namespace ValneZa.Lib
{
	public class SmdrDateFormat
	{
		public string GetDateFormat(string sSmdrWithHeader)
		{
			try
			{
				int nYe = -1;
				int nMo = -1;
				int nDa = -1;

				sSmdrWithHeader					= sSmdrWithHeader.Replace("\r", "");
				sSmdrWithHeader					= sSmdrWithHeader.Replace("\n", "");
				SmdrHeader		sh				= new SmdrHeader(sSmdrWithHeader);
				DateTime		dt				= sh.GetDateTime();
				// A header date such as 2023-05-05 is rejected, since the same digits would match
				// both day and month.
				if (IsIndeterminate(dt))
				{
					return "";
				}
				string			sRawNoHeader	= sSmdrWithHeader.Substring(sh.Length);
				if (sRawNoHeader.Length < 32)
				{
					return "";
				}

				bool			fFound;

				// Each call resets the positions to -1, so the values kept come from the first
				// call that succeeds.
				fFound	= ParseDelimiter(dt, sRawNoHeader, "/", out nYe, out nMo, out nDa);
				if (!fFound) {fFound = ParseDelimiter(dt, sRawNoHeader, "-", out nYe, out nMo, out nDa);}
				if (!fFound) {fFound = ParseDelimiter(dt, sRawNoHeader, ".", out nYe, out nMo, out nDa);}
				if (!fFound) {fFound = ParseDelimiter(dt, sRawNoHeader, "", out nYe, out nMo, out nDa);}

				int[]	an		=	new int[] {nYe, nMo, nDa};

				// Found positions spread over more than 10 characters give ""; with none found,
				// the spread is -2000 and GetFormat returns "" anyway.
				int		nMin	=	1000;
				int		nMax	=	-1000;
				for (int ii = 0; ii < an.Length; ii++)
				{
					if (an[ii] > -1)
					{
						nMin = Math.Min(nMin, an[ii]);
						nMax = Math.Max(nMax, an[ii]);
					}
				}
				if ((nMax - nMin) > 10) {return "";}

				return GetFormat(nYe, nMo, nDa);
			}
			catch (Exception)
			{
			}

			return "";
		}

		/// <summary>
		/// Returns character positions, not values, of each part in the body, with -1 where a part
		/// is missing; with a delimiter, any two of the three count as success.
		/// </summary>
		private bool ParseDelimiter(DateTime dt, string sRawNoHeader, string sDelimiter, out int nYe, out int nMo, out int nDa)
		{
			nYe = -1;
			nMo = -1;
			nDa = -1;
			int				ss		= dt.Year - 2000;
			if (sDelimiter.Length > 0)
			{
				if (CountCharInString(sRawNoHeader, sDelimiter[0]) == 0) {return false;}

				// For example, with header date 2023-07-15 and body "15/07/2023", "/15" is absent,
				// so "15/" gives the day at p, "/07" the month at p+2 and "/2023" the year at p+5.
				nDa = sRawNoHeader.IndexOf(sDelimiter + dt.Day.ToString("00"));
				if (nDa == -1) {nDa = sRawNoHeader.IndexOf(dt.Day.ToString("00") + sDelimiter);}
				if (nDa == -1) {nDa = sRawNoHeader.IndexOf(sDelimiter + dt.Day.ToString("0"));}
				if (nDa == -1) {nDa = sRawNoHeader.IndexOf(dt.Day.ToString("0") + sDelimiter);}

				nMo = sRawNoHeader.IndexOf(sDelimiter + dt.Month.ToString("00"));
				if (nMo == -1) {nMo = sRawNoHeader.IndexOf(dt.Month.ToString("00") + sDelimiter);}
				if (nMo == -1) {nMo = sRawNoHeader.IndexOf(sDelimiter + dt.Month.ToString("0"));}
				if (nMo == -1) {nMo = sRawNoHeader.IndexOf(dt.Month.ToString("0") + sDelimiter);}
				if (nMo == -1) {nMo = sRawNoHeader.ToUpper().IndexOf(dt.ToString("MMM").ToUpper() + sDelimiter);}
				if (nMo == -1) {nMo = sRawNoHeader.ToUpper().IndexOf(sDelimiter + dt.ToString("MMM").ToUpper());}

				nYe = sRawNoHeader.IndexOf(sDelimiter + dt.Year.ToString());
				if (nYe == -1) {nYe = sRawNoHeader.IndexOf(dt.Year.ToString() + sDelimiter);}
				if (nYe == -1) {nYe = sRawNoHeader.IndexOf(sDelimiter + ss.ToString());}
				if (nYe == -1) {nYe = sRawNoHeader.IndexOf(ss.ToString() + sDelimiter);}

				int[]			an		= new int[] {nYe, nMo, nDa};
				int				nFound	= 0;
				for (int ii = 0; ii < an.Length; ii++)
				{
					if (an[ii] > -1) {nFound++;}
				}

				if (nFound > 1) {return true;}
				return false;
			}

			int	nIndex;

			// Packed layouts are matched between spaces, and positions are offsets into the match:
			// " yyyyMMdd " at i puts the year at i+1, the month at i+5 and the day at i+7.
			nIndex	= sRawNoHeader.IndexOf(dt.ToString(" yyyyMMdd "));
			if (nIndex > -1) {nYe = nIndex + 1; nMo = nIndex + 5; nDa = nIndex + 7; return true;}

			nIndex	= sRawNoHeader.IndexOf(dt.ToString(" yyMMdd "));
			if (nIndex > -1) {nYe = nIndex + 1; nMo = nIndex + 3; nDa = nIndex + 5; return true;}

			nIndex	= sRawNoHeader.IndexOf(dt.ToString(" yyyyddMM "));
			if (nIndex > -1) {nYe = nIndex + 1; nDa = nIndex + 5; nMo = nIndex + 7; return true;}

			nIndex	= sRawNoHeader.IndexOf(dt.ToString(" yyddMM "));
			if (nIndex > -1) {nYe = nIndex + 1; nDa = nIndex + 3; nMo = nIndex + 5; return true;}

			nIndex	= sRawNoHeader.IndexOf(dt.ToString(" ddMMyyyy "));
			if (nIndex > -1) {nDa = nIndex + 1; nMo = nIndex + 3; nYe = nIndex + 5; return true;}

			nIndex	= sRawNoHeader.IndexOf(dt.ToString(" ddMMyy "));
			if (nIndex > -1) {nDa = nIndex + 1; nMo = nIndex + 3; nYe = nIndex + 5; return true;}

			nIndex	= sRawNoHeader.IndexOf(dt.ToString(" MMddyyyy "));
			if (nIndex > -1) {nMo = nIndex + 1; nDa = nIndex + 3; nYe = nIndex + 5; return true;}

			nIndex	= sRawNoHeader.IndexOf(dt.ToString(" MMddyy "));
			if (nIndex > -1) {nMo = nIndex + 1; nDa = nIndex + 3; nYe = nIndex + 5; return true;}

			nIndex	= sRawNoHeader.IndexOf(dt.ToString("  MMddHH"));
			if (nIndex > -1) {nMo = nIndex + 1; nDa = nIndex + 3; return true;}

			return false;
		}

		private int CountCharInString(string sTest, char c)
		{
			int nCount	= 0;
			for (int ii = 0; ii < sTest.Length; ii++)
			{
				if (sTest[ii] == c) {nCount++;}
			}
			return nCount;
		}

		private string GetFormat(int nYe, int nMo, int nDa)
		{
			int[]	an	= new int[] {nYe, nMo, nDa};
			// Sorted positions give the reading order and each is mapped back to its part, so day
			// 5, month 7 and year 10 yield "DMY".
			Array.Sort(an);
			string	sRet	= "";
			for (int ii = 0; ii < an.Length; ii++)
			{
				if (an[ii] != - 1)
				{
					if (an[ii] == nYe) {sRet += "Y";}
					else if (an[ii] == nMo) {sRet += "M";}
					else if (an[ii] == nDa) {sRet += "D";}
				}
			}

			if (sRet.Length > 1)
			{
				return sRet;
			}
			return "";
		}

		private bool IsIndeterminate(DateTime dt)
		{
			// Equal parts make the order ambiguous; 2012-12-03 fails because 12 is both the
			// two-digit year and the month.
			if (dt.Day == dt.Month) {return true;}
			if (dt.Year == dt.Month) {return true;}
			if (dt.Year == dt.Day) {return true;}
			if (((dt.Year - 2000) == dt.Month) || ((dt.Year - 2000) == dt.Day)) {return true;}
			return false;
		}
	}
}
