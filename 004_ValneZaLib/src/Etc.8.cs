using System;

namespace ValneZa.Lib
{
    public partial class Etc
    {
        /// <summary>
        /// How often the player's status light checks the internet: every 5 s in the first ten
        /// minutes after the later of install and start, every 30 s to the end of that hour, then
        /// every 5 minutes.
        /// </summary>
        public static int SecondsBetweenPings(DateTime dtInstallUtc, DateTime dtStartUtc)
        {
            DateTime dtLatestUtc = dtInstallUtc > dtStartUtc ? dtInstallUtc : dtStartUtc;
            TimeSpan ts = DateTime.UtcNow - dtLatestUtc;
            if (ts.TotalMinutes < 10)
            {
                return 5;
            }
            if (ts.TotalHours < 1)
            {
                return 30;
            }
            return 300;
        }
    }
}
