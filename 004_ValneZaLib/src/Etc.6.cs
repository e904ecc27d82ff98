using System;
using System.Web;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
                        
namespace ValneZa.Lib
{
    public partial class Etc
    {
        /// <summary>
        /// An area is shown in brackets; without one the cleaned number is returned unsplit.
        /// </summary>
        public static string PbuPhoneNumber(object oArea, object oNumber)
        {
            string s = "";
            if (oArea != null)
            {
                if (oArea.ToString() != "")
                {
                    s += "(" + CleanPhoneNumber(oArea.ToString()) + ") ";
                }
            }
            if (oNumber != null)
            {
                if (oNumber.ToString() != "")
                {
                    string p = CleanPhoneNumber(oNumber.ToString());
                    if (oArea != null && oArea.ToString() != "")
                    {
                        if (p.Length > 4)
                        {
                            short sSplit = 4;
                            // The split is 3 when the raw area has 3 characters or the raw
                            // number has 7, and 4 otherwise; numbers of 4 or fewer digits stay
                            // unsplit.
                            if (oArea.ToString().Length == 3 || oNumber.ToString().Length == 7)
                            {
                                sSplit = 3;
                            }
                            s += p.Substring(0, sSplit);
                            s += " ";
                            s += p.Substring(sSplit, p.Length - sSplit);
                        }
                        else
                        {
                            s += p;
                        }
                    }
                    else
                    {
                        s = p;
                    }
                }
            }
            return s;
        }


        /// <summary>
        /// generates an address string as comma separated fields
        /// </summary>
        /// <param name="sAddress1">address line 1</param>
        /// <param name="sAddress2">address line 2</param>
        /// <param name="sSuburb">suburb</param>
        /// <param name="sState">state</param>
        /// <param name="sPostcode">postcode</param>
        /// <param name="sCountry">country</param>
        /// <returns>Full address as comma delimited fields or empty string if all fields are empty or null in the parameters</returns>
        public static string OneLineAddress(string sAddress1, string sAddress2, string sSuburb, string sState, string sPostcode, string sCountry)
        {
            StringBuilder sb = new StringBuilder(512);
            if (!string.IsNullOrEmpty(sAddress1))
            {
                sb.Append(sAddress1);
            }
            if (!string.IsNullOrEmpty(sAddress2))
            {
                if (sb.Length != 0)
                {
                    sb.Append(", ");
                }
                sb.Append(sAddress2);
            }
            // A comma goes after the street part only if locality fields follow, e.g. "1 Main St,
            // Springfield NSW 2000, Australia".
            if (sb.Length != 0)
            {
                if (!string.IsNullOrEmpty(sSuburb) || !string.IsNullOrEmpty(sState) || !string.IsNullOrEmpty(sPostcode))
                {
                    sb.Append(",");
                }
            }
            if (!string.IsNullOrEmpty(sSuburb))
            {
                if (sb.Length != 0)
                {
                    sb.Append(" ");
                }
                sb.Append(sSuburb);
            }
            if (!string.IsNullOrEmpty(sState))
            {
                if (sb.Length != 0)
                {
                    sb.Append(" ");
                }
                sb.Append(sState);
            }
            if (!string.IsNullOrEmpty(sPostcode))
            {
                if (sb.Length != 0)
                {
                    sb.Append(" ");
                }
                sb.Append(sPostcode);
            }
            if (!string.IsNullOrEmpty(sCountry))
            {
                if (sb.Length != 0)
                {
                    sb.Append(", ");
                }
                sb.Append(sCountry);
            }
            return sb.ToString();
        }


        /// <summary>
        /// generates an address string with CRLFs as line breaks for each address field
        /// </summary>
        /// <param name="sAddress1">address line 1</param>
        /// <param name="sAddress2">address line 2</param>
        /// <param name="sSuburb">suburb</param>
        /// <param name="sState">state</param>
        /// <param name="sPostcode">postcode</param>
        /// <param name="sCountry">country</param>
        /// <returns>Full address as label with CRLFs</returns>
        public static string MultiLineAddress(string sAddress1, string sAddress2, string sSuburb, string sState, string sPostcode, string sCountry)
        {
            StringBuilder sb = new StringBuilder(512);
            if (sAddress1 != "")
            {
                sb.Append(sAddress1);
            }
            if (sAddress2 != "")
            {
                if (sb.Length != 0)
                {
                    sb.Append(CRLF);
                }
                sb.Append(sAddress2);
            }
            // Suburb, state and postcode share one line, separated by spaces.
            string s = "";
            if (sSuburb != "")
            {
                s += sSuburb;
            }
            if (sState != "")
            {
                if (s != "")
                {
                    s += " ";
                }
                s += sState;
            }
            if (sPostcode != "")
            {
                if (s != "")
                {
                    s += " ";
                }
                s += sPostcode;
            }
            if (s != "")
            {
                if (sb.Length != 0)
                {
                    sb.Append(CRLF);
                }
                sb.Append(s);
            }
            if (sCountry != "")
            {
                if (sb.Length != 0)
                {
                    sb.Append(CRLF);
                }
                sb.Append(sCountry);
            }
            return sb.ToString();
        }


        /// <summary>
        /// retrieves the Local IP address of the most eligible IPv4 NIC on the Windows machine
        /// </summary>
        /// <returns>The IP address as a string</returns>
        public static string LocalIpAddress()
        {
            try
            {
                string s;
                // Connecting a UDP socket sends no packets; it only makes the OS pick the outbound
                // interface, whose local address is read back. With no route this throws and "" is
                // returned.
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    socket.Connect("8.8.8.8", 65530);
                    s = (socket.LocalEndPoint as IPEndPoint).Address.ToString();
                }
                return s;
            }
            catch (Exception)
            {
            }
            return "";
        }
        
        
        /// <returns>The default gateway address as a string</returns>
        public static string GetDefaultGateway()
        {
            string sRVal = "";
            try
            {
                // This returns the first gateway of the first interface that lists any, in OS
                // enumeration order, regardless of whether the interface is up.
                foreach(NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    GatewayIPAddressInformationCollection col = ni.GetIPProperties().GatewayAddresses;
                    if(col.Count > 0)
                    {
                        foreach(GatewayIPAddressInformation g in col)
                        {
                            sRVal = g.Address.ToString();
                            break;
                        }
                    }
                    if(sRVal != "")
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return sRVal;
        }
        
        
        /// <returns>The first DNS address found on any network interface that is up</returns>
        public static string GetDnsAddress()
        {
            string sDNS1 = "";
            string sDNS2 = "";
            GetDnsAddress(out sDNS1, out sDNS2);
            return sDNS1;
        }
        
        
        /// <returns>First two DNS addresses found on any network interface that is up, in two out params</returns>
        public static void GetDnsAddress(out string sDNS1, out string sDNS2)
        {
            sDNS1 = "";
            sDNS2 = "";
            try
            {
                foreach(NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if(ni.OperationalStatus == OperationalStatus.Up)
                    {
                        foreach(IPAddress ip in ni.GetIPProperties().DnsAddresses)
                        {
                            // if it's IPv4 and we don't already have a DNS element then add it 
                            if(ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                if(sDNS1 == "")
                                {
                                    sDNS1 = ip.ToString();
                                }
                                else if(sDNS2 == "")
                                {
                                    sDNS2 = ip.ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <returns>The IPv6 of the first AdapterConfiguration Management object with a IPv6 address found</returns>
        public static string LocalIpAddressV6()
        {
            string sRVal = "";
            try
            {
                ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection mocIPs = objMC.GetInstances();
                foreach (ManagementObject mo in mocIPs)
                {
                    if (mo["IPAddress"] != null)
                    {
                        // The WMI IPAddress property is a string array holding IPv4 and IPv6
                        // entries; the first one that parses as IPv6 wins.
                        for (int i = 0; i < ((string[])mo["IPAddress"]).Length; i++)
                        {
                            IPAddress objIPAddress;
                            if (IPAddress.TryParse(((string[])mo["IPAddress"])[i], out objIPAddress) && objIPAddress.AddressFamily == AddressFamily.InterNetworkV6)
                            {
                                sRVal = ((string[])mo["IPAddress"])[i];
                                break;
                            }
                        }
                    }
                    if (sRVal != "")
                    {
                        break;
                    }
                }
                return sRVal;
            }
            catch (Exception)
            {
            }
            return "";
        }




        /// <summary>
        /// converts a two-character hexadecimal string to a single hexadecimal byte
        /// </summary>
        /// <param name="s">two character hexadecimal string</param>
        /// <returns>hexadecimal byte if successful or zero if unsuccessful</returns>
        public static byte TwoCharToByte(string s)
        {
            byte b = 0;
            try
            {
                // Any length other than 2 gives 0; invalid hex characters count as 0 without an
                // error, e.g. "G1" gives 1.
                if (s.Length != 2)
                {
                    return 0;
                }
                s = s.ToUpper();
                char c;
                int i = 0;
                c = s[0];
                if (c >= '0' && c <= '9')
                {
                    i = c - '0';
                }
                else if (c >= 'A' && c <= 'F')
                {
                    i = 10 + (c - 'A');
                }
                // The high nibble times 16 (ShortLen); "A5" gives 10*16 + 5 = 165.
                b = (byte)(i * ShortLen);
                c = s[1];
                if (c >= '0' && c <= '9')
                {
                    i = c - '0';
                }
                else if (c >= 'A' && c <= 'F')
                {
                    i = 10 + (c - 'A');
                }
                b += (byte)i;
            }
            catch (Exception e)
            {
                ExceptionReport.Report(e.ToString());
            }
            return b;
        }



        /// <param name="nYear">the year the source was first released</param>
        /// <returns>a string containing the year or year-year showing the copyright period for the source from the first release year to the current year,
        ///          or the original release year only if the first release year is after the current year</returns>
        public static string CopyrightYears(int nYear)
        {
            DateTime dtNow = DateTime.Now;
            // A start year that is in the future or equal to the current year shows alone, e.g.
            // 2020 gives "2020-" followed by the current year only when earlier.
            if (nYear >= dtNow.Year)
            {
                return nYear.ToString();
            }
            return nYear.ToString() + "-" + dtNow.Year.ToString();
        }






        /// <param name="nYear">the year the source was first released</param>
        /// <param name="bSimple">if true prints (c) otherwise the copyright prints a proper copyright symbol ©</param>
        /// <returns>a string containing the company copyright from the year of release to now</returns>
        public static string Copyright(int nYear, bool bSimple)
        {
            return "Copyright " + ((bSimple) ? "(c)" : "©") + " Example Software Co " + CopyrightYears(nYear);
        }






        /// <param name="nYear">the year the source was first released</param>
        /// <returns>a string containing HTML copyright text showing the copyright period for the source from the first release year to the current year,
        ///          or the original release year only if the first release year is after the current year</returns>
        public static string CopyrightHtml(int nYear)
        {
            return "Copyright &copy; Example Software Co " + CopyrightYears(nYear);
        }






        /// <param name="nYear">the year the source was first released</param>
        /// <returns>a string containing the company copyright user-friendly text showing the copyright period for the source from the first release year to the current year,
        ///          or the original release year only if the first release year is after the current year</returns>
        public static string Copyright(int nYear)
        {
            return Copyright(nYear, false);
        }



        /// <param name="nYear">the year the source was first released</param>
        /// <returns>a string containing Html copyright user-friendly text showing the copyright period for the source from the first release year to the current year,
        ///          or the original release year only if the first release year is after the current year. The copyright symbol is showed as ascii
        /// </returns>
        public static string CopyrightNameless(int nYear)
        {
            return "Copyright &copy; " + CopyrightYears(nYear);
        }





        // AppName
        /// <summary>
        /// returns the name of the current running app with no slashes or path info or file extension
        /// </summary>
        /// <returns></returns>
        public static string AppName()
        {
            string sApp = "";
            try
            {
                // The path of the running executable, without the command line's arguments.
                sApp = Environment.ProcessPath;
                sApp = sApp.Replace("\"", "");
                sApp = sApp.Trim();
                // Without ".exe" in the command line, the suffix is appended so that
                // GetFileNameWithoutExtension strips the suffix and not some other dotted part.
                if (sApp.ToLower().IndexOf(".exe") == -1)
                {
                    sApp += ".exe";
                }
                sApp = Path.GetFileNameWithoutExtension(sApp);
            }
            catch
            {
            }
            return sApp;
        }


        // AppVersion
        /// <summary>
        /// reads the version information of the current running exe
        /// </summary>
        /// <returns>version string of exe</returns>
        [Obsolete ("use System.Windows.Forms.Application.ProductVersion")]
        public static string AppVersion()
        {
            string sApp = Environment.ProcessPath;
            sApp = sApp.Replace("\"", "");
            sApp = sApp.Trim();
            if (sApp.ToLower().IndexOf(".exe") == -1)
            {
                sApp += ".exe";
            }
            return AppVersion(sApp);
        }


        // AppVersion
        /// <summary>
        /// reads the version information of the passed filename (can be full or partial path to file) and sanitizes the result to pure number and dot format if bClean is true
        /// </summary>
        ///  /// <param name="sApp">full or partial path to file</param>
        ///  /// <param name="bClean">true means sanitize the version string to pure numbers and dots only</param>
        /// <returns>version string of file</returns>
        public static string AppVersion(string sApp, bool bClean)
        {
            string sVer = AppVersion(sApp);
            if (bClean)
            {
                sVer = FixVersion(sVer);
            }
            return sVer;
        }
        
        
        
        
        // AppVersion
        /// <summary>
        /// reads the version information of the passed filename (can be full or partial path to file)
        /// </summary>
        /// <param name="sApp">full or partial path to file</param>
        /// <returns>version string of exe</returns>
        public static string AppVersion(string sApp)
        {
            string sVersion = "";
            try
            {
                if (sApp == "")
                {
                    return "";
                }
                // A missing file gives "" rather than an exception.
                if (!File.Exists(sApp))
                {
                    return "";
                }
                FileVersionInfo fv = FileVersionInfo.GetVersionInfo(sApp);
                // If the file has no Windows version resource, the binary is scanned for an
                // embedded version marker instead.
                if (fv.FileVersion != null)
                {
                    sVersion = fv.FileVersion;
                }
                else
                {
                    // is a Linux ARM binary from dotnetcore - the AssemblyVersionAttribute is embedded in a weird fashion
                    sVersion = GetLinuxBinVersion(sApp);
                }
            }
            catch (Exception)
            {
            }
            return sVersion;
        }
        
        
        // FixVersion
        /// <summary>
        /// remove letters and weird characters from a appversion string
        /// </summary>
        /// <param name="sVersion">original messy string</param>
        /// <returns>clean simple string</returns>
        public static string FixVersion(string sVersion)
        {
            string sCleanVersion = "";
            try
            {
                int nLen = sVersion.Length;
                for (int i = 0; i < nLen; i++)
                {
                    char c = sVersion[i];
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
                        case '.':
                            sCleanVersion += c;
                            break;
                        // Copying stops at the first character that is not a digit or a dot, e.g.
                        // "1.2.3 beta" gives "1.2.3".
                        default:
                            i = nLen;
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (sCleanVersion == "")
            {
                sCleanVersion = "0.0.0.0";
            }
            // regardless of whatever the result of the above block is, pad the string with a bunch of dot zeroes to guarantee at least four elements
            while (CountDotsInVersion(sCleanVersion) < 3)
            {
                sCleanVersion += ".0";
            }
            return sCleanVersion;
        }


        private static int CountDotsInVersion(string sVersion)
        {
            int nDots = 0;
            try
            {
                int nLen = sVersion.Length;
                for (int i = 0; i < nLen; i++)
                {
                    if (sVersion[i] == '.')
                    {
                        nDots++;
                    }
                }
            }
            catch
            {
            }
            return nDots;
        }


        public static int CompareAppVersion(string sVer1, string sVer2)
        {
            try
            {
                // An unparsable version makes the method return 0, the same as equal versions.
                Version v1 = new Version(sVer1);
                Version v2 = new Version(sVer2);
                if (v1 > v2)
                {
                    return 1;
                }
                else if (v1 < v2)
                {
                    return -1;
                }
            }
            catch { }
            return 0;
        }


        // GetGuid
        /// <summary>
        /// generates a Guid using concatenation of some random and non-random info
        /// </summary>
        /// <param name="bMac">MAC address in bytes to use - null means get MAC of machine</param>
        /// <returns>Guid made up of concatenation of random stuff formatted to look like a normal Guid</returns>
        public static string GetGuid(byte[] bMac)
        {
            string sGuid = "";
            try
            {
                Guid g = Guid.NewGuid();
                byte[] bGuid = new byte[ShortLen];
                // The NewGuid bytes supply the randomness; byte 7 and the last six bytes are then
                // overwritten.
                Array.Copy(g.ToByteArray(), bGuid, ShortLen);
                // get random byte for element 7 so it all looks like a real guid
                Random r = new Random();
                // Byte 7 is forced into 16..31, so its high nibble is 1, the version digit that
                // Guid.ToString shows in the third group.
                bGuid[7] = (byte)(ShortLen + r.Next(0, ShortLen));
                if (bMac == null)
                {
                    PrimaryAdapterInfo pai = new PrimaryAdapterInfo();
                    bMac = pai.Get().MacAddressBytes();
                }
                // The last six bytes take the MAC, so ids from one machine share their final
                // group; a MAC shorter than 6 bytes throws and "" is returned.
                Array.Copy(bMac, 0, bGuid, 10, 6);
                Guid gg = new Guid(bGuid);
                sGuid = gg.ToString();
            }
            catch
            {
            }
            return sGuid;
        }


        // GetSecondsToHour
        /// <summary>
        /// calculates the time to next whole hour
        /// </summary>
        /// <returns>time to next hour (minutes are converted to seconds)</returns>
        public static int GetSecondsToHour()
        {
            DateTime dt     = DateTime.Now;
            int nSeconds    = (60 - dt.Minute) * 60 - dt.Second;
            return nSeconds;
        }


        // GetMillisecondsToHour
        /// <summary>
        /// calculates the time to next whole hour as milliseconds
        /// </summary>
        /// <returns>milliseconds time to next hour</returns>
        public static int GetMillisecondsToHour()
        {
            return GetSecondsToHour() * 1000;
        }


        // GetExecutableDirectory
        /// <summary>
        /// returns the directory the currently running process resides in (no filename or extension - just directory)
        /// </summary>
        /// <returns>directory of current process</returns>
        public static string GetExecutableDirectory()
        {
            string sPath = "";
            try
            {
                // The first command line argument is the running program, without its arguments.
                sPath = Environment.GetCommandLineArgs()[0];
                sPath = Path.GetDirectoryName(sPath);
            }
            catch
            {
            }
            return sPath;
        }


        // ArrayToStringStripZeros
        /// <summary>
        /// converts a byte array to a string stripping all null zero chars
        /// </summary>
        /// <param name="aRaw">array to convert</param>
        /// <returns>string representation of the byte array sans all null zero chars</returns>
        public static string ArrayToStringStripZeros(byte[] aRaw)
        {
            try
            {
                if (aRaw == null)
                {
                    return "";
                }
                // The bytes are decoded as ASCII, so bytes above 127 become '?'.
                string sText = System.Text.Encoding.ASCII.GetString(aRaw);
                if (sText.Contains("\0"))
                {
                    sText = sText.Replace("\0", "");
                }
                return sText;
            }
            catch (Exception)
            {
            }
            return "";
        }


        // ArrayToString
        /// <summary>
        /// converts a byte array to a string stripping all null zero chars on the left side
        /// </summary>
        /// <param name="aRaw">array to convert</param>
        /// <returns>string representation of the byte array sans all null zero chars on left side</returns>
        public static string ArrayToString(byte[] aRaw)
        {
            return ArrayToString(aRaw, aRaw.Length, '\0');
        }


        // ArrayToString
        /// <summary>
        /// converts a byte array to a string stripping the given char from the left side until a character encounted 
        /// is graeter than the given char
        /// </summary>
        /// <param name="aRaw">array to convert</param>
        /// <param name="cTrimLeft">char to search until something greater than this char is encountered</param>
        /// <returns>string representation of the byte array sans all chars from left side OR from given char to right of given char</returns>
        public static string ArrayToString(byte[] aRaw, char cTrimLeft)
        {
            return ArrayToString(aRaw, aRaw.Length, cTrimLeft);
        }


        // ArrayToString
        /// <summary>
        /// converts a byte array to a string stripping the given char from the left side until a character encounted 
        /// is graeter than the left side character
        /// </summary>
        /// <param name="aRaw">array to convert</param>
        /// <param name="nLength">the number of bytes from the start of the buffer to convert</param>
        /// <param name="cTrimLeft">char to search until something greater than this char is encountered</param>
        /// <returns>string representation of the byte array sans all chars from left side OR from given char to right of given char</returns>
        public static string ArrayToString(byte[] aRaw, int nLength, char cTrimLeft)
        {
            try
            {
                if ((aRaw == null) || nLength == 0)
                {
                    return "";
                }
                int i;
                for (i = 0; i < nLength; i++)
                {
                    // Leading bytes at or below cTrimLeft are skipped; with the default '\0' no
                    // byte is below it, so only NUL bytes are dropped. nLength beyond the array
                    // makes the method return "".
                    if (aRaw[i] > cTrimLeft)
                    {
                        break;
                    }
                }
                return System.Text.Encoding.ASCII.GetString(aRaw, i, nLength - i);
            }
            catch (Exception)
            {
            }
            return "";
        }


        // FromStringToString
        /// <summary>
        /// returns the string in sRaw bounded by sFrom and sTo
        /// </summary>
        /// <param name="sRaw">string to be processed</param>
        /// <param name="sFrom">the left side string to look for</param>
        /// <param name="sTo">the right side string to look for</param>
        public static string FromStringToString(string sRaw, string sFrom, string sTo)
        {
            string sOut = "";
            try
            {
                int nStart = sRaw.IndexOf(sFrom);
                if (nStart != -1)
                {
                    int nFromLen = sFrom.Length;
                    // The end marker is searched after the start marker; if it is missing, the
                    // rest of the string is returned, trimmed.
                    int nEnd = sRaw.IndexOf(sTo, nStart + nFromLen);
                    if (nEnd != -1)
                    {
                        int nLen = nEnd - (nStart + nFromLen);
                        sOut = sRaw.Substring(nStart + nFromLen, nLen).Trim();
                    }
                    else
                    {
                        sOut = sRaw.Substring(nStart + nFromLen).Trim();
                    }
                }
            }
            catch
            {
            }
            return sOut;
        }
        
        
        
        
        /// <summary>
        /// returns a string in sentence case i.e. converts [ABCDEF] into [Abcdef]
        /// </summary>
        public static string SentenceCase(string sIn)
        {
            // An empty string stays empty; a null one throws.
            string sOut = "";
            if (sIn.Length > 0)
            {
                sOut = sIn[0].ToString().ToUpper();
            }
            if (sIn.Length > 1)
            {
                sOut += sIn.Substring(1).ToLower();
            }
            return sOut;
        }


        // GetLinuxBinVersion
        /// <summary>
        /// locates the version information in a Linux binary and returns a string if found or "0.0.0.0" if not found
        /// </summary>
        public static string GetLinuxBinVersion(string sApp)
        {
            Blob b = new Blob();
            byte[] bBinary = null;
            int nPos = 0;
            string sMatch = "0.0.0.0";
            string s = "";
            bBinary = b.GetBinaryFile(sApp);
            if(bBinary == null)
            {
                return sMatch;
            }
            // This is a byte-by-byte scan for the marker shown in the nested checks followed by
            // '['; the text up to ']' becomes the version. A later match overwrites an earlier
            // one, so the last match wins.
            while(nPos < bBinary.Length)
            {
                byte bOut = bBinary[nPos++];
                if(bOut == 'T')
                {
                    if(nPos < bBinary.Length)
                    {
                        bOut = bBinary[nPos++];
                        if (bOut == 'I')
                        {
                            if (nPos < bBinary.Length)
                            {
                                bOut = bBinary[nPos++];
                                if (bOut == 'M')
                                {
                                    if (nPos < bBinary.Length)
                                    {
                                        bOut = bBinary[nPos++];
                                        if (bOut == '4')
                                        {
                                            if (nPos < bBinary.Length)
                                            {
                                                bOut = bBinary[nPos++];
                                                if (bOut == 'B')
                                                {
                                                    if (nPos < bBinary.Length)
                                                    {
                                                        bOut = bBinary[nPos++];
                                                        if (bOut == 'I')
                                                        {
                                                            if (nPos < bBinary.Length)
                                                            {
                                                                bOut = bBinary[nPos++];
                                                                if (bOut == 'Z')
                                                                {
                                                                    if (nPos < bBinary.Length)
                                                                    {
                                                                        bOut = bBinary[nPos++];
                                                                        if (bOut == 'V')
                                                                        {
                                                                            if (nPos < bBinary.Length)
                                                                            {
                                                                                bOut = bBinary[nPos++];
                                                                                if (bOut == 'E')
                                                                                {
                                                                                    if (nPos < bBinary.Length)
                                                                                    {
                                                                                        bOut = bBinary[nPos++];
                                                                                        if (bOut == 'R')
                                                                                        {
                                                                                            if (nPos < bBinary.Length)
                                                                                            {
                                                                                                bOut = bBinary[nPos++];
                                                                                                if (bOut == 'S')
                                                                                                {
                                                                                                    if (nPos < bBinary.Length)
                                                                                                    {
                                                                                                        bOut = bBinary[nPos++];
                                                                                                        if (bOut == 'I')
                                                                                                        {
                                                                                                            if (nPos < bBinary.Length)
                                                                                                            {
                                                                                                                bOut = bBinary[nPos++];
                                                                                                                if (bOut == 'O')
                                                                                                                {
                                                                                                                    if (nPos < bBinary.Length)
                                                                                                                    {
                                                                                                                        bOut = bBinary[nPos++];
                                                                                                                        if (bOut == 'N')
                                                                                                                        {
                                                                                                                            if (nPos < bBinary.Length)
                                                                                                                            {
                                                                                                                                bOut = bBinary[nPos++];
                                                                                                                                if (bOut == '[')
                                                                                                                                {
                                                                                                                                    if (nPos < bBinary.Length)
                                                                                                                                    {
                                                                                                                                        s = "";
                                                                                                                                        bOut = bBinary[nPos++];
                                                                                                                                        // If the data ends before ']', the text collected so
                                                                                                                                        // far is still used.
                                                                                                                                        while (bOut != ']')
                                                                                                                                        {
                                                                                                                                            if (nPos < bBinary.Length)
                                                                                                                                            {
                                                                                                                                                s += ((char)bOut).ToString();
                                                                                                                                                bOut = bBinary[nPos++];
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                break;
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                        sMatch = s;
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            bBinary = null;
            return sMatch;
        }
        
        
        
        // MacAddress
        /// <summary>
        /// returns the MAC address found on the primary NIC
        /// </summary>
        /// <returns>MAC address in form AB:CD:EF:01:23:45 or blank if not found</returns>
        public static string MacAddress()
        {
            string sMac = "";
            try
            {
                PrimaryAdapterInfo pai = new PrimaryAdapterInfo();
                sMac = pai.Get().MacAddress;
            }
            catch
            {
            }
            return sMac;
        }
        
        
        
        // GetGuid
        /// <summary>
        /// generates a Guid unique to this machine using concatenation of some random and non-random info
        /// </summary>
        /// <returns>Guid made up of concatenation of random stuff formatted to look like a normal Guid</returns>
        public static string GetGuid()
        {
            PrimaryAdapterInfo pai = new PrimaryAdapterInfo();
            return GetGuid(pai.Get().MacAddressBytes());
        }
        
        
        public static string FaxAtDomain()
        {
            return "@efaxsend.com";
        }

        /// <summary>
        /// looksey to determine if running on HTTP server
        /// </summary>
        public static bool IsRunningOnWebsite()
        {
            // looksey to determine if running on HTTP server
            bool bIsWebsite = true;
            // The answer is taken from the command line only: any text other than "report" or
            // "invoice" without "framework" counts as the website.
            if (Environment.CommandLine.ToLower().Contains("report")
            || Environment.CommandLine.ToLower().Contains("invoice"))
            {
                if (!Environment.CommandLine.ToLower().Contains("framework"))
                {
                    bIsWebsite = false;
                }
            }
            return bIsWebsite;
        }



        /// <summary>
        /// partitions a struct arraylist into sub-arraylists of nSubarraySize elements in each  sub-arraylist
        /// it returns an arraylist containing partitioned subarraylists according to nSubarraySize        
        /// </summary>
        public static ArrayList PartitionArrayList(ArrayList alInput, int nSubarraySize)
        {
            ArrayList alOut = new ArrayList();

            // A size of 0 returns null instead of an empty list; a negative size loops forever.
            if (nSubarraySize == 0)
            {
                return null;
            }

            for (int i = 0; i < alInput.Count; i += nSubarraySize)
            {
                ArrayList alSub = new ArrayList();

                int nThisSubLen = nSubarraySize;
                // The last group holds the rest, e.g. 10 items in groups of 4 give 4, 4, 2.
                if ((i + nSubarraySize) > alInput.Count)
                {
                    nThisSubLen = alInput.Count - i;
                }

                for (int j = i; j < i + nThisSubLen; j++)
                {
                    alSub.Add(alInput[j]);
                }
                alOut.Add(alSub);
            }
            return alOut;
        }
        

        /// <summary>
        /// returns a string to represent a net addapter's IP allocation mode i.e. DHCP or Static
        /// </summary>
        public static string GetLocalIpAllocationMode()
        {
            string s = "";
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_NetworkAdapterConfiguration");
                Dictionary<string, string> nameValuePairs = new Dictionary<string, string>();

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // Adapters without a default gateway are skipped, as PrimaryAdapterInfo.Get
                    // does, so virtual and disabled adapters are passed over.
                    if (queryObj["DefaultIPGateway"] == null)
                    {
                        continue;
                    }
                    foreach (PropertyData data in queryObj.Properties )
                    {
                        if (data.Name != null && data.Value != null)
                        {
                            // Only the first such adapter's value is kept for each property name;
                            // if no adapter reports it, "" is returned.
                            if (!nameValuePairs.ContainsKey(data.Name))
                            {
                                nameValuePairs.Add(data.Name, data.Value.ToString());
                            }
                        }
                    }
                }
                
                s = (nameValuePairs["DHCPEnabled"].ToLower() == "true") ? "DHCP" : "Static";
            }
            catch (Exception)
            {
            }
            return s;
        }

 
        #region EstCost
        public static string FormatEstCost(object oEstCost)
        {
            try
            {
                if (oEstCost != null)
                {
                    if (oEstCost.ToString() != "")
                    {
                        return FormatEstCost(decimal.Parse(oEstCost.ToString()), "");
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }






        /// <summary>
        /// formats an estimated cost value in  millicents to cents with two decimal places
        /// </summary>
        /// <param name="dEstCost">estimated cost in milli or '000s of dollars</param>
        /// <returns>formatted cost</returns>
        public static string FormatEstCost(decimal dEstCost, string sFormat = "")
        {
            return FormatEstCostUnits(EstCostUnits(dEstCost), sFormat);
        }






        /// <param name="d">the cost in dollars</param>
        /// <returns>formatted dollars</returns>
        public static string FormatEstCostUnits(decimal d, string sFormat = "")
        {
            string s = "";
            try
            {
                // The value is rounded to cents before formatting; an invalid format string
                // returns "n/a".
                d = decimal.Round(d, 2);
                if (sFormat == "")
                {
                    sFormat = "#,0.00";
                }
                s = d.ToString(sFormat);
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
        
        
        
        
        
        public static string FormatEstCostUnitsNoCurrency(decimal d)
        {
            string s = "";
            try
            {
                d = decimal.Round(d, 2);
                s = d.ToString("#,0.00");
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
        
        
        
        
        static decimal EstCostUnits(decimal dEstCost)
        {
            // The stored cost is in thousandths of a dollar, e.g. 12345 becomes 12.345 and shows
            // as "12.35".
            return dEstCost / 1000;
        }
        #endregion
    }
}
