/*
 * Formats phone numbers, byte sizes, counts, durations and percentages into display strings for
 * reports. Phone formatting filters its input through CleanPhoneNumber first. The duration
 * formatters take seconds, either as an object to parse or as a double, or take a TimeSpan; the
 * double overloads convert through TimeSpan.FromSeconds and delegate to the TimeSpan ones. The
 * object-based formatters return "" for null or empty input and turn errors into the Etc.Overflow
 * or Etc.NotAvailable placeholders, while the TimeSpan-based ones fall back to fixed zero strings.
 */
using System;
using System.Text;
                
namespace ValneZa.Lib
{
    public partial class Etc
    {
        /// <summary>
        /// removes all the non-phone numbers from a string
        /// </summary>
        /// <param name="sNumber">original string</param>
        /// <returns>filtered string</returns>
        public static string CleanPhoneNumber(string sNumber)
        {
            // NameLen is only the builder's starting capacity, so longer input still fits. A null
            // sNumber throws at the Length read below.
            var sb = new StringBuilder(NameLen);
            int l  = sNumber.Length;
            char c;
            for (int i = 0; i < l; i++)
            {
                c = sNumber[i];
                // Only digits and '+' survive, in their original order: "(02) 9876-5432" gives
                // "0298765432".
                switch (c)
                {
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                    case '+':
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
        
        
        
        public static string FormatPhone(string sArea, string sPhone)
        {
            string sPhoneNumber = "";

            // Both parts go through CleanPhoneNumber, so a null argument throws rather than being
            // treated as empty.
            sArea = CleanPhoneNumber(sArea);
            if (sArea != "")
            {
                sPhoneNumber += "(" + sArea + ")";
            }
            // The separating space is added only when an area code was written, so a bare number
            // has no leading space.
            if (sPhoneNumber != "")
            {
                sPhoneNumber += " ";
            }

            sPhone = CleanPhoneNumber(sPhone);
            if (sPhone != "")
            {
                // An eight-digit number is split in half: area "02" and "9876-5432" give "(02)
                // 9876 5432". A number of any other length is appended unsplit.
                if (sPhone.Length == 8)
                {
                    sPhoneNumber += sPhone.Substring(0, 4) + " " + sPhone.Substring(4, 4);
                }
                else
                {
                    sPhoneNumber += sPhone;
                }
            }
            return sPhoneNumber;
        }
        
        
        
        [Obsolete ("Use Strings.Truncate")]
        public static string TruncateString(object oValue, int nMaxLength, bool bElipse)
        {
            return Strings.Truncate(oValue, nMaxLength, bElipse);
        }
        
        
        // overload of TruncateString - use this version to avoid instantiating a new StringBuilder in each call
        [Obsolete ("Use Strings.Truncate")]
        public static string TruncateString(object oValue, int nMaxLength, bool bElipse, StringBuilder sb)
        {
            // The length test uses the trimmed text, but a value that fits is returned untrimmed.
            if (oValue.ToString().Trim().Length > nMaxLength)
            {
                // The caller's builder is cleared and reused, so its previous contents are lost
                // and the result must be read before the builder is passed to the next call.
                sb.Length          = 0;
                int nLen           = Math.Min(oValue.ToString().Trim().Length, nMaxLength);
                sb.Append(oValue.ToString().Trim(), 0, nLen);

                // Reaching here means the trimmed text was longer than nMaxLength, so the
                // untrimmed length always exceeds sb.Length and the ellipsis depends only on
                // bElipse: "  abcdefgh " with 5 gives "abcde...".
                if (oValue.ToString().Length > sb.Length && bElipse)
                {
                    sb.Append("...");
                }
                return sb.ToString();
            }
            return oValue.ToString();
        }
        
        
        public static string GetBytes(long nBytes)
        {
            string s = "";
            // Thresholds are strict and the division truncates: 1024 gives "1024 b", 1536 gives "1
            // kB", and 3 * 1024 * 1024 - 1 gives "2 MB".
            if (nBytes > 1024 * 1024 * 1024)
            {
                nBytes /= 1024*1024*1024;
                s = nBytes.ToString() + " GB";
            }
            else if (nBytes > 1024 * 1024)
            {
                nBytes /= 1024 * 1024;
                s = nBytes.ToString() + " MB";
            }
            else if (nBytes > 1024)
            {
                nBytes /= 1024;
                s = nBytes.ToString() + " kB";
            }
            else
            {
                s = nBytes.ToString() + " b";
            }
            return s;
        }
        
        
        

        public static string GetXofY(object x, object y)
        {
            string s = "";
            int xx = 0;
            int yy = 0;
            // Null or empty arguments count as 0. Non-numeric text makes int.Parse throw, and that
            // exception is not caught here.
            if (x != null)
            {
                if (x.ToString() != "")
                {
                    xx = int.Parse(x.ToString());
                }
            }
            if (y != null)
            {
                if (y.ToString() != "")
                {
                    yy = int.Parse(y.ToString());
                }
            }
            s = xx.ToString("#,0");
            // The total is shown only when it differs from the count: (1200, 1500) gives
            // "1,200/1,500" and (1500, 1500) gives "1,500", using the culture's group separator.
            if (xx != yy)
            {
                s  += "/" + yy.ToString("#,0");
            }
            return s;
        }
        
        
        
        public static string FormatTimeSpan(object o, bool bShort)
        {
            string s = "";
            try
            {
                if (o != null)
                {
                    if (o.ToString() != "")
                    {
                        // decimal.Round uses banker's rounding, so 2.5 seconds becomes 2 and 3.5
                        // becomes 4. A value beyond int range makes the cast throw
                        // OverflowException, which is reported as Etc.Overflow.
                        decimal d = decimal.Round(decimal.Parse(o.ToString()), 0);
                        TimeSpan t = new TimeSpan(0, 0, 0, (int)d, 0);
                        // TimeSpan.ToString gives [-][d.]hh:mm:ss, so every result is at least
                        // eight characters long and none of the Substring calls below can run past
                        // the end.
                        s = t.ToString();
                        // Longer prefixes are tested first so that the most zeros are removed.
                        // With bShort, 5 gives "5", 45 gives "45" and -5 gives "-5".
                        if (bShort && (s.Substring(0, 7) == "00:00:0"))
                        {
                            s = s.Substring(7);
                        }
                        else if (bShort && (s.Substring(0, 8) == "-00:00:0"))
                        {
                            s = "-" + s.Substring(8);
                        }
                        else if (bShort && (s.Substring(0, 6) == "00:00:"))
                        {
                            s = s.Substring(6);
                        }
                        else if (bShort && (s.Substring(0, 7) == "-00:00:"))
                        {
                            s = "-" + s.Substring(7);
                        }
                        else if (s.Substring(0, 3) == "00:")
                        {
                            s = s.Substring(3);
                        }
                        else if (s.Substring(0, 4) == "-00:")
                        {
                            s = "-" + s.Substring(4);
                        }
                    }
                }
            }
            catch (OverflowException)
            {
                return Etc.Overflow();
            }
            catch
            {
                return Etc.NotAvailable();
            }
            return s;
        }
        
        
        
        public static string FormatTimeSpanLong(object o)
        {
            string s = "";
            try
            {
                if (o != null)
                {
                    if (o.ToString() != "")
                    {
                        decimal d = decimal.Round(decimal.Parse(o.ToString()), 0);
                        TimeSpan t = new TimeSpan(0, 0, 0, (int)d, 0);
                        // Unlike FormatTimeSpan, this keeps the leading zero fields: 65 gives
                        // "00:01:05".
                        s = t.ToString();
                    }
                }
            }
            catch (OverflowException)
            {
                return Etc.Overflow();
            }
            catch
            {
                return Etc.NotAvailable();
            }
            return s;
        }
        
        
        
                public static string FormatDurationHours(object o, bool bDecimal)
                {
                    string s = "";
                    try
                    {
                        // Input must be a whole number of seconds. Null input, or text such as
                        // "1.5" that Int32.Parse rejects, yields Etc.NotAvailable, and a value
                        // beyond int range yields Etc.Overflow.
                        int nSeconds  = Int32.Parse(o.ToString());
                        TimeSpan t   = new TimeSpan(0, 0, nSeconds);
                        if (bDecimal)
                        {
                            // 5400 seconds gives "1.50" here and "1.5" from the unformatted branch
                            // below.
                            s = t.TotalHours.ToString("0.00");
                        }
                        else
                        {
                            s = t.TotalHours.ToString();
                        }
                    }
                    catch (OverflowException)
                    {
                        return Etc.Overflow();
                    }
                    catch
                    {
                        return Etc.NotAvailable();
                    }
                    return s;
                }



        public static string FormatDuration(object o)
        {
            // Passing false means only a zero hour field is stripped, so 65 seconds gives "01:05"
            // and the minutes field is always kept.
            return FormatTimeSpan(o, false);
        }



        public static string FormatRing(object o)
        {
            return FormatTimeSpan(o, false);
        }





        public static string FormatDurationHMS(TimeSpan ts, bool bOptionalHours = false) // e.g. hh:mm:ss
        {
            try
            {
                // Days fold into the hour count, so 1 day 2 hours shows as 26. The hour field is
                // left out when that count is zero: 125 seconds gives "02:05" and 3725 gives
                // "01:02:05".
                long nHours = (ts.Days * 24) + ts.Hours;
                if(nHours == 0)
                {
                    return ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                }
                return nHours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
            catch
            {
            }
            return "00:00:00";
        }
        
        



        public static string FormatDurationHMSms(TimeSpan ts, bool bOptionalHours = false) // e.g. hh:mm:ss.mmm
        {
            try
            {
                long nHours = (ts.Days * 24) + ts.Hours;
                if(nHours == 0)
                {
                    // 1.5 seconds gives "00:01.500".
                    return ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00") + "." + ts.Milliseconds.ToString("000");
                }
                return nHours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00") + "." + ts.Milliseconds.ToString("000");
            }
            catch
            {
            }
            return "00:00:00";
        }




        public static string FormatDurationMS(TimeSpan ts)       // e.g. mm:ss
        {
            try
            {
                // Hours and days are ignored, so 3725 seconds gives "02:05".
                return ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
            catch
            {
            }
            return "00:00";
        }
        
        
        
        
        
        
        
        public static string FormatDurationHM(double dTotalSeconds)
        {
            // A TimeSpan.FromSeconds failure, such as for NaN or an out-of-range value, is raised
            // here before the TimeSpan overload's try block is reached. The same holds for the
            // other double overloads below except FormatDurationM.
            return FormatDurationHM(TimeSpan.FromSeconds(dTotalSeconds));
        }
        



        public static string FormatDurationHM(TimeSpan ts)       // e.g. hh:mm
        {
            try
            {
                long nHours = (ts.Days * 24) + ts.Hours;
                // Days fold into hours and seconds are dropped: 90061 seconds gives "25:01".
                return nHours.ToString("00") + ":" + ts.Minutes.ToString("00");
            }
            catch
            {
            }
            return "00:00";
        }





        public static string FormatDurationHMS(double dTotalSeconds, bool bOptionalHours = false)       // e.g. hh:mm:ss
        {
            return FormatDurationHMS(TimeSpan.FromSeconds(dTotalSeconds), bOptionalHours);
        }
        
        
        
        
        public static string FormatDurationMS(double dTotalSeconds)       // e.g. mm:ss
        {
            return FormatDurationMS(TimeSpan.FromSeconds(dTotalSeconds));
        }






        public static string FormatDurationDHMS(double dTotalSeconds)
        {
            return FormatDurationDHMS(TimeSpan.FromSeconds(dTotalSeconds));
        }
        

        public static string FormatDurationDHMS2(double dTotalSeconds)
        {
            // The double overload always pads seconds to two digits.
            return FormatDurationDHMS2(TimeSpan.FromSeconds(dTotalSeconds), true);
        }
        


        public static string FormatDurationDHMS(TimeSpan ts)     // e.g. d.hh:mm:ss
        {
            try
            {
                // The day count is always shown, even when it is zero: 59 seconds gives
                // "0.00:00:59" and 90061 gives "1.01:01:01".
                return ts.Days.ToString() + "." + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
            catch
            {
            }
            return "0.00:00:00";
        }
        


        public static string FormatDurationDHMS2(TimeSpan ts, bool bLeadingZero = true)           // e.g. d.hh:mm:ss, hh:mm:ss, mm:ss
        {
            try
            {
                // The format widens with the span's size: 45 gives "45", 125 gives "02:05", 3725
                // gives "01:02:05" and 90061 gives "1.01:01:01". Without bLeadingZero, 5 seconds
                // gives "5".
                if (ts.TotalSeconds < 60)
                {
                    return bLeadingZero ? ts.Seconds.ToString("00") : ts.Seconds.ToString("0");
                }
                if (ts.TotalMinutes < 60)
                {
                    return ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                }
                if (ts.TotalHours < 24)
                {
                    return ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                }
                return ts.Days.ToString() + "." + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
            catch
            {
            }
            return "0.00:00:00";
        }




        public static string FormatDurationDHM(double dTotalSeconds)
        {
            return FormatDurationDHM(TimeSpan.FromSeconds(dTotalSeconds));
        }




        public static string FormatDurationDHM(TimeSpan ts)     // e.g. d.hh:mm
        {
            try
            {
                // 90061 seconds gives "1.01:01"; the seconds are dropped without rounding.
                return ts.Days.ToString() + "." + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00");
            }
            catch
            {
            }
            return "0.00:00";
        }


        public static string FormatDurationM(double dTotalSeconds)
        {
            try
            {
                // Unlike the other double overloads, a TimeSpan.FromSeconds failure here is caught
                // and gives "0".
                return FormatDurationM(TimeSpan.FromSeconds(dTotalSeconds));
            }
            catch
            {
            }
            return "0";
        }


        public static string FormatDurationH(decimal nTotalHours)
        {
            try
            {
                // Formats a count of hours with group separators and no decimals: 1234.4 gives
                // "1,234".
                return nTotalHours.ToString("#,0");
            }
            catch
            {
            }
            return "0";
        }





        public static string FormatDurationM(TimeSpan ts)     // e.g. ###
        {
            try
            {
                // Total minutes are rounded to a whole number: 100 seconds, about 1.67 minutes,
                // gives "2".
                return ts.TotalMinutes.ToString("0.");
            }
            catch
            {
            }
            return "0";
        }
        
        
        
        
#region Misc
        
        public static string FormatPercent(decimal dPercent)
        {
            // The cast truncates toward zero: 0.456 gives "45%" and 0.999 gives "99%".
            return ((int)(dPercent * 100)).ToString("d")+ "%";
        }
        
        
        public static string FormatDecimalPercent(decimal dPercent)
        {
            // The "F" format uses the culture's default number of decimals; for example, 0.456
            // gives "45.60%" where that default is two.
            return (dPercent * 100).ToString("F") + "%";
        }
#endregion        
        
    }            
}
