/*
 * Supplies fixed English display strings for reports, such as the placeholders the duration and
 * cost formatters return on overflow or parse failure. Three of the messages swap every space for
 * &nbsp; so they only render correctly inside HTML.
 */
using System;
                
namespace ValneZa.Lib
{
    public partial class Etc
    {
        public static string VoIP()
        {
            return "VoIP";
        }


        public static string NotAvailable()
        {
            return "n/a";
        }


        public static string Overflow()
        {
            return "overflow";
        }


        public static string NoItems()
        {
            return "No items to display";
        }


        [Obsolete ("Use ReportObjects.Base.MessageNoCalls")]
        public static string NoCallsForPeriod()
        {
            // Spaces become &nbsp; so the HTML cell never wraps the message; the result is only
            // fit for HTML output.
            return "No calls for period".Replace(" ", "&nbsp;");
        }


        [Obsolete ("Use ReportObjects.Base.MessageNoCalls")]
        public static string NoCallsForFilter()
        {
            return "No calls to display".Replace(" ", "&nbsp;");
        }


        /// <summary>
        /// Same HTML-only &amp;nbsp; replacement as the two obsolete messages above.
        /// </summary>
        public static string NoActionsForFilter()
        {
            return "No actions to display".Replace(" ", "&nbsp;");
        }


        public static string NoBranches()
        {
            return "No branches defined";
        }
    }
}
