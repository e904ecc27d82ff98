/*
 * Tests the playability rules of PlayerTrack and the on/off grid of PlayerOnOffTimes. Each
 * PlayerTrack is built by NewTrack, where only the date range, time-of-day range and day-type
 * string vary. Time windows come from FromNow, so every case is set relative to the current clock
 * rather than to fixed hours.
 */
using System;
using ValneZa.Configuration;
using ValneZa.MediaLib;
using Xunit;

namespace ValneZa.Tests
{
    public class PlayerTrackTests
    {
        // A time of day the given number of hours from now, wrapped into one day.
        private static TimeSpan FromNow(double dHours)
        {
            // C# % keeps the sign of the dividend, so the double modulo keeps negative offsets in
            // range: at 00:30, -1 hour gives (-0.5 % 24 + 24) % 24 = 23.5, and at 23:30, +2 hours
            // gives 25.5 % 24 = 1.5.
            return TimeSpan.FromHours(((DateTime.Now.TimeOfDay.TotalHours + dHours) % 24 + 24) % 24);
        }

        /// <summary>
        /// Apart from the window arguments, every argument is fixed; the 10 is the Duration the
        /// feed test expects from a plain image track.
        /// </summary>
        private static PlayerTrack NewTrack(DateTime dtMin, DateTime dtMax, TimeSpan tsMin, TimeSpan tsMax, string sDayType)
        {
            return new PlayerTrack(1, "t", ValneZa.MediaLib.Track.Type.Image, "", ".jpg", "a.moh", 10, "", "", "", 0, 0,
                dtMin, dtMax, tsMin, tsMax, sDayType, "", "", 0, 0);
        }

        [Fact]
        public void IsMediaPlayableNowKeepsToTheDateTimeAndDayWindows()
        {
            DateTime today = DateTime.Today;
            // Day types are the DayOfWeek number with Sunday as 0, so sOtherDay for Saturday (6)
            // wraps to 0.
            string sToday = ((int)DateTime.Now.DayOfWeek).ToString();
            string sOtherDay = (((int)DateTime.Now.DayOfWeek + 1) % 7).ToString();
            bool bWeekend = DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday;

            // The time window and the day both exclude now, yet the track is expected to play, so
            // MinValue dates are expected to bypass the other checks.
            Assert.True(NewTrack(DateTime.MinValue, DateTime.MinValue, FromNow(2), FromNow(3), sOtherDay).IsMediaPlayableNow());
            Assert.True(NewTrack(today.AddDays(-1), today.AddDays(1), FromNow(-1), FromNow(1), sToday).IsMediaPlayableNow());
            // A date range wholly tomorrow or wholly in the past blocks play even though the time
            // and day both match.
            Assert.False(NewTrack(today.AddDays(1), today.AddDays(2), FromNow(-1), FromNow(1), sToday).IsMediaPlayableNow());
            Assert.False(NewTrack(today.AddDays(-2), today.AddDays(-1), FromNow(-1), FromNow(1), sToday).IsMediaPlayableNow());
            Assert.False(NewTrack(today, today, FromNow(1), FromNow(2), sToday).IsMediaPlayableNow());
            Assert.False(NewTrack(today, today, FromNow(-1), FromNow(1), sOtherDay).IsMediaPlayableNow());
            // Adding "-1" to the comma list is expected to let any day play, "-2" to match only
            // weekdays, "-3" to match only weekends, and an empty list to match no day.
            Assert.True(NewTrack(today, today, FromNow(-1), FromNow(1), sOtherDay + ",-1").IsMediaPlayableNow());
            Assert.Equal(!bWeekend, NewTrack(today, today, FromNow(-1), FromNow(1), "-2").IsMediaPlayableNow());
            Assert.Equal(bWeekend, NewTrack(today, today, FromNow(-1), FromNow(1), "-3").IsMediaPlayableNow());
            Assert.False(NewTrack(today, today, FromNow(-1), FromNow(1), "").IsMediaPlayableNow());
        }

        [Fact]
        public void FeedTracksLastTheirItemsTimesTheirCount()
        {
            // The tweet fields are ignored for an Image track, which keeps its 10; a Twitter feed
            // or RSS track is expected to last 8 × 5 = 40.
            PlayerTrack track = NewTrack(DateTime.MinValue, DateTime.MinValue, TimeSpan.Zero, TimeSpan.Zero, "");
            track.nTweetDuration = 8;
            track.nTweetCount = 5;
            Assert.Equal(10, track.Duration);
            track.type = ValneZa.MediaLib.Track.Type.ControlTwitterFeed;
            Assert.Equal(40, track.Duration);
            track.type = ValneZa.MediaLib.Track.Type.ControlRSS;
            Assert.Equal(40, track.Duration);
        }

        [Fact]
        public void OnOffTimesAreOnUntilSetThenFollowTheGrid()
        {
            // A new grid counts as on; filling all 48 entries with 0 turns it off now, and filling
            // them with 127 turns it back on.
            PlayerOnOffTimes onOff = new PlayerOnOffTimes();
            Assert.True(onOff.IsOnNow());
            for (int i = 0; i < 48; i++)
                onOff.Set(i, 0);
            Assert.False(onOff.IsOnNow());
            for (int i = 0; i < 48; i++)
                onOff.Set(i, 127);
            Assert.True(onOff.IsOnNow());
        }
    }
}
