/*
 * Checks internet reachability by requesting up to two pages picked at random from a fixed list of
 * Google home pages through Web.GetPageOk, never the same one twice in a row.
 */
using System;

namespace ValneZa.Lib
{
	public class WebAvailable
	{
		/// <summary>
		/// Random and nOffsetLast persist across calls, so each instance keeps avoiding its own
		/// last pick; -1 leaves the first pick unrestricted.
		/// </summary>
		System.Random r = new System.Random((int)DateTime.Now.Ticks);
		int nOffsetLast = -1;

		string[] urls= {

                            "http://www.google.com",
                            "http://www.google.com.au",
                            "http://www.google.de/",
                            "http://www.google.fr",
                            "http://www.google.co.uk",
                            "http://www.google.co.nz/",
                            "http://www.google.ca",
                            "http://www.google.it",
                            "http://www.google.es",
                            "http://www.google.lu",
                            "http://www.google.ch",
                            "http://www.google.nl"
						};

		//! Some web destinations can be unavailable, Let's pick a random one.
		public bool IsInternetAvailable(out string sName)
		{
			bool bOk= false;
			sName= "";
			try
			{
				// A second, different URL is tried only if the first fails; sName ends up holding
				// the last URL tried, even when false is returned.
				int nOffset= GetOffset();

				if(GetPage(nOffset, out sName) == true)
				{
					bOk= true;
				}
				else
				{
					nOffset= GetOffset();
					if(GetPage(nOffset, out sName) == true)
					{
						bOk= true;
					}
					else
					{
						bOk= false;
					}
				}
			}
			catch
			{
				bOk= false;
			}
			return bOk;
		}

		protected int GetOffset()
		{
			int nOffset= 0;

			int nUpper= urls.GetUpperBound(0);
			// Redraws until the offset differs from the last one, so the list must hold at least
			// two URLs or this loops forever.
			do
			{
			    nOffset= r.Next(0, nUpper + 1);
			}while(nOffset == nOffsetLast);

			nOffsetLast= nOffset; //! Next time is different.

			return nOffset;
		}

		private bool GetPage(int nOffset, out string sName)
		{
			sName= urls[nOffset];
			Web web= new Web();

			return web.GetPageOk(sName);
		}
	}
}
