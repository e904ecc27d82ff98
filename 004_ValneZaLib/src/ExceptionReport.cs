/*
 * Sends a message to the console, to an event log through Etc.WriteEntry when one is given, and to
 * a non-null Page's response followed by "<br />". Each overload catches everything, so a failing
 * sink silently ends the call and skips the sinks after it. The ReportType overloads decorate the
 * console and page text with ErrorString, while the event log gets the plain text plus the entry
 * type.
 */
using System;
using System.Diagnostics;
using System.Web;

namespace ValneZa.Lib
{
	public class ExceptionReport
	{

		public static void Report(string s)
		{
			try
			{
				Console.WriteLine(s);
			}
			catch
			{
			}
		}

		public static void ReportType(string s, EventLogEntryType type)
		{
			try
			{
				Console.WriteLine(ErrorString(s, type));
			}
			catch
			{
			}
		}

		public static void Report(string s, EventLog	eventLog1)
		{
			try
			{
				Console.WriteLine(s);
				ValneZa.Lib.Etc.WriteEntry(eventLog1, s);
			}
			catch
			{
			}
		}

		public static void ReportType(string s, EventLog eventLog1, EventLogEntryType type)
		{
			try
			{
				Console.WriteLine(ErrorString(s, type));
				ValneZa.Lib.Etc.WriteEntry(eventLog1, s, type);
			}
			catch
			{
			}
		}
	
		public static void Report(string s, EventLog eventLog1, System.Web.UI.Page page)
		{
			try
			{
				Console.WriteLine(s);
				ValneZa.Lib.Etc.WriteEntry(eventLog1, s);
				if (page != null)
				{
					page.Response.Write(s + "<br />");
				}
			}
			catch
			{
			}
		}

		public static void ReportType(string s, EventLog eventLog1, System.Web.UI.Page page, EventLogEntryType type)
		{
			try
			{
				string sTmp = ErrorString(s, type);
				Console.WriteLine(sTmp);
				ValneZa.Lib.Etc.WriteEntry(eventLog1, s, type);
				if (page != null)
				{
					page.Response.Write(sTmp + "<br />");
				}
			}
			catch
			{
			}
		}

		private static string ErrorString(string s, EventLogEntryType type)
		{
			// Only Error changes the text, so "Disk full" becomes "Disk full **** Error ****";
			// every other type returns s as given.
			switch (type)
			{
				case EventLogEntryType.Error:
					s += " **** Error ****";
					break;
				case EventLogEntryType.Warning:
					break;
				case EventLogEntryType.Information:
					break;
				case EventLogEntryType.SuccessAudit:
					break;
				case EventLogEntryType.FailureAudit:
					break;
				default:
					break;
			}
			return s;
		}
	}

}
