/*
 * Performs simple network calls: checking that a URL returns a body, reading the time from a
 * daytime server on TCP port 13, and downloading a page as text, plus text helpers that shorten a
 * feed URL to a name and strip markup from feed text. Each network method catches its own
 * exceptions and reports failure as false or an empty string; the class keeps no instance state.
 */
using System;
using System.Net;
using System.IO;

namespace ValneZa.Lib
{
	public class Web
	{
		/// <summary>
		/// The other URL constants are built from Main at compile time, and WelmeNexHomePage equals
		/// it.
		/// </summary>
		public const string Main = "http://vendor.example/";
		public const string DesktopHelp = Main + "help/desktop";
		public const string MohUserHelp = Main + "help/mohuser";
		public const string WelmeNexHomePage = Web.Main;

		/// <summary>
		/// Passes a null Proxy, so the request uses default credentials instead of a proxy.
		/// </summary>
		public bool GetPageOk(string sName)
		{
			return GetPageOk(sName, (Proxy)null);
		}

		/// <summary>
		/// A new Proxy is always created here, even for a null or empty sProxy, so this path never
		/// takes the default-credentials branch.
		/// </summary>
		public bool GetPageOk(string sAddress, string sProxy)
		{
			Proxy proxy= new Proxy();
			proxy.Address= sProxy;
			return GetPageOk(sAddress, proxy);
		}

		public bool GetPageOk(string sName, Proxy proxy)
		{
			bool bOk= false;

			try
			{
				HttpWebRequest hwrRequest= (HttpWebRequest)HttpWebRequest.Create(sName);

				// MaximumResponseHeadersLength counts kilobytes, so headers over 4 KB throw and
				// give false; more than four redirects fail the same way.
				hwrRequest.MaximumAutomaticRedirections= 4;
				hwrRequest.MaximumResponseHeadersLength= 4;

				if(proxy != null)
				{
					hwrRequest.Proxy= proxy.GetProxy();
				}
				else
				{
					hwrRequest.Credentials= CredentialCache.DefaultCredentials;
				}

				using HttpWebResponse resp= (HttpWebResponse)hwrRequest.GetResponse();
				using StreamReader readStream= new StreamReader(resp.GetResponseStream(), System.Text.Encoding.UTF8);

				// Only the first Read is checked, and true needs 16 chars from it, so a body
				// shorter than 16 chars gives false; an HTTP error status throws from GetResponse
				// and also gives false.
				int nChars= 16;
				char[] comment= new char[nChars];

				if(readStream.Read(comment, 0, nChars) == nChars)
				{
					bOk= true;					//! anything.
				}

				comment= null;
				readStream.Close();
				resp.Close();
			}
			catch(System.Exception)
			{
				bOk= false;
			}

			return bOk;
		}

		public bool GetNetTime(bool bConvertToLocal, out DateTime dt,
			out string sAddress)
		{
			// sAddress is set only on success; on failure dt stays MinValue.
			dt = DateTime.MinValue;
			sAddress = "";

			try
			{
				string[] urls = {

				"time.windows.com",
				"time.nist.gov",
				"time-nw.nist.gov",
				"time-a.nist.gov",
				"time-b.nist.gov"
								};

				// nUpper is 4 + 1 = 5 and Next(0, 5) returns 0 to 4, so any host can be picked,
				// but only that one host is tried.
				System.Random r = new System.Random((int)DateTime.Now.Ticks);

				int nUpper = urls.GetUpperBound(0) + 1;
				int nOffset = r.Next(0, nUpper);


				string sName = urls[nOffset];
				using System.Net.Sockets.TcpClient previousClient = new System.Net.Sockets.TcpClient(sName,13);
				using Stream s = previousClient.GetStream();
				using StreamReader sr = new StreamReader(s);
				// ReadToEnd returns once the server closes the connection; the trim drops
				// surrounding spaces and line breaks so the fixed offsets below count from the
				// start of the reply.
				string all = sr.ReadToEnd();
				all = all.Trim(new char[]{' ','\r','\n'});
				// The reply is parsed only when the "UTC(NIST)" marker sits at column 37;
				// otherwise dt remains MinValue, sAddress stays empty and false is returned.
				if(all.IndexOf("UTC(NIST)") == 37)
				{
					// Fields sit at fixed offsets: five digits at 0, year at 6, month 9, day 12,
					// hour 15, minute 18, second 21; a non-digit there makes Parse throw and the
					// method return false.
					int mjd = Int32.Parse(all.Substring(0,5));	// Modified Julian Date since 1858-11-17
					if(mjd < 15020)		//! Date 1900-01-01 (Civil Date).
					{
						return false;
					}

					int yr = Int32.Parse(all.Substring (6,2));
					// Below 51544 the two-digit year gets 1900 added, otherwise 2000: 45 becomes
					// 1945 or 2045.
					if(mjd >= 51544)
					{(yr) += 2000;}else{(yr) += 1900;}	// Keep Year between 2000 and 2099
					int mo = Int32.Parse(all.Substring (9,2));
					int da = Int32.Parse(all.Substring (12,2));
					int ho = Int32.Parse(all.Substring (15,2));
					int mi = Int32.Parse(all.Substring (18,2));
					int se = Int32.Parse(all.Substring (21,2));

					// The DateTime has unspecified kind, which ToLocalTime treats as UTC, matching
					// the reply; an invalid month or day throws here and gives false.
					dt = new DateTime(yr, mo, da, ho, mi, se);

					if(bConvertToLocal == true)
					{
						dt = dt.ToLocalTime();
					}
					sr.Close();
					s.Close();

					sAddress= sName;
					return true;
				}
			}
			catch(Exception)
			{
			}

			return false;
		}

		public string GetWebPage(string sUrl)
		{
			string sContents = "";
			try
			{
				Uri uri = new Uri(sUrl);
				if(uri !=null)
				{
					// The body is read in chunks of up to 65535 bytes until Read returns 0, and
					// each chunk is decoded as ASCII, so bytes above 0x7F become '?'; any
					// exception discards what was read and returns an empty string.
					byte[] inBuffer = new byte[65535];
					if(inBuffer !=null)
					{
						using (WebResponse wrFileResponse = WebRequest.Create(uri).GetResponse())
						{
							using (Stream sReceiveStream = wrFileResponse.GetResponseStream())
							{
								int nRead= 0;
								do
								{
									nRead= sReceiveStream.Read(inBuffer, 0, inBuffer.Length);
									if(nRead > 0)
									{
										sContents+= System.Text.Encoding.ASCII.GetString(inBuffer, 0, nRead);
									}
								}while(nRead > 0);

								sReceiveStream.Close();
							}
							wrFileResponse.Close();
						}
						inBuffer= null;
					}
					uri= null;
				}
			}
            catch(Exception)
			{
				sContents = "";
			}
			return sContents;
		}

		public string GetFeedName(string sUrl)
		{
			string sName = "";
			try
			{
				//! http://feeds.bbci.co.uk/news/rss.xml	"News - BBC: " --> news.
				//! http://newsrss.bbc.co.uk				"BBC -"	       --> bbc.
				//! http://www.cnn.com					"CNN.com"      --> cnn.com.
				//! http://rss.cnn.com					"CNN.com"      --> cnn.com.
				//! http://rss.jpost.com/rssfeeds/servlet/HandleRSS?cid=2913877 "The Jerusalem Post, Internet Edition" --> jpost.com.
				//! http://downloads.techrepublic.com.com/250055506-5696322-16.xml --> Direct to XML File so fails badly.

				string[] replaceStrings= { "feeds.", "newsrss.", "rss.", "www.", "edition." } ;

				// Takes the host between "//" and the next "/" or the end, then strips only the
				// first matching prefix, so a host starting with "rss." loses those four
				// characters; without "//" after index 0, or on a null URL, the result is empty.
				int nLoc1 = sUrl.IndexOf("//");
				if(nLoc1 > 0)
				{
					int nLoc2 = sUrl.IndexOf("/", nLoc1 + 2);
					if(nLoc2 < 0)
					{
						nLoc2 = sUrl.Length;
					}
					sName = sUrl.Substring(nLoc1 + 2, nLoc2 - nLoc1 - 2);

					for(int i=0; i < replaceStrings.Length; i++)
					{
						if(sName.StartsWith(replaceStrings[i]))
						{
							sName = sName.Substring(replaceStrings[i].Length);
							break;
						}
					}
				}
			}
			catch
			{
			    sName = "";
			}
			return sName;
		}

		public string CleanupRss(string s)
		{
			s = s.Replace("<i>"					, "");
			s = s.Replace("</i>"				, "");
			s = s.Replace("<em>"					, "");
			s = s.Replace("</em>"				, "");
			s = s.Replace("<b>"					, "");
			s = s.Replace("</b>"				, "");
			s = s.Replace("<br />"				, "");
			s = s.Replace("<li>"					, "");
			s = s.Replace("</li>"				, "");
			s = s.Replace("<ol>"					, "");
			s = s.Replace("</ol>"				, "");
			s = s.Replace("<ul>"					, "");
			s = s.Replace("</ul>"				, "");

			s = s.Replace("<I>"					, "");
			s = s.Replace("</I>"				, "");
			s = s.Replace("<EM>"					, "");
			s = s.Replace("</EM>"				, "");
			s = s.Replace("<B>"					, "");
			s = s.Replace("</B>"				, "");
			s = s.Replace("<br />"				, "");
			s = s.Replace("<LI>"					, "");
			s = s.Replace("</LI>"				, "");
			s = s.Replace("<OL>"					, "");
			s = s.Replace("</OL>"				, "");
			s = s.Replace("<UL>"					, "");
			s = s.Replace("</UL>"				, "");

			// &amp; is decoded before &nbsp;, so an encoded "&amp;nbsp;" ends up as a single
			// space.
			s = s.Replace("&amp;"				, "&");
			s = s.Replace("&nbsp;"				, " ");

			s = s.Replace("<ul class=\"story-summary-list clearfloat\">", "");
			s = s.Replace("<ul class=\"story-summary-list\">", "");

			// One Replace pass only halves runs of spaces: five spaces become three.
			s = s.Replace("  "					, " ");

			//Remove all <a href= tags.
			int nOffset;
			do 
			{
				// Each pass removes every copy of the first opening anchor tag found plus all
				// closing anchors, so the loop ends when none remain or a tag has no closing '>'.
				nOffset = s.IndexOf("<a ");
				if(nOffset == -1)
				{
					nOffset = s.IndexOf("<A ");
				}
				if(nOffset >= 0)
				{
					//! Some tags have blank ending tags so this fails badly.
					int nEnd = s.IndexOf(">", nOffset);
					if(nEnd > nOffset)
					{
						string sRemove = s.Substring(nOffset, nEnd - nOffset + 1);

						s = s.Replace(sRemove, "");
						s = s.Replace("</a>", "");
						s = s.Replace("</A>", "");
					}
					else
					{
						break;
					}
				}
			}while(nOffset >= 0);

			// When the text starts with the CDATA opener, every occurrence of it is removed, not
			// just the leading one; the closer is handled the same way.
			if(s.StartsWith("<![CDATA["))
			{
				s = s.Replace("<![CDATA[", "");
			}
			if(s.EndsWith("]]>"))
			{
				s= s.Replace("]]>","");
			}

			//! Remove spaces.
			s = s.Replace("  "					, " ");
			// These two passes reduce a run of up to four spaces to one, and Trim then drops
			// leading and trailing whitespace; a null s throws, as there is no try block.
			s = s.Replace("  "					, " ");

			s = s.Trim();
			return s;
		}
	}
}
