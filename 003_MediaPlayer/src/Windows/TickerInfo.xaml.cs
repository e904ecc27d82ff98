/*
 * Shows a diagnostic panel whose text is rebuilt every second from app-wide state: clock,
 * orientation, on/off state, name, runtime, ticker flag, start time and volume. When `Start` has
 * been given a track, details of that track are added, including a countdown from the moment
 * `Start` was called. The timer runs from construction on, so the general lines update even before
 * `Start`. `Stop` halts the timer, blanks the text and hides the control.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using MediaPlayer;
using ValneZa.Configuration;
using System.Diagnostics;
using static MediaPlayer.App;

namespace MediaPlayer.Windows
{
    /// <summary>
    /// Interaction logic for TickerInfo.xaml
    /// </summary>
    public partial class TickerInfo : UserControl
    {
        private DispatcherTimer timer = new DispatcherTimer();
        private PlayerTrack track;
        /// <summary>
        /// Local time at which Start received the current track; the remaining-duration countdown
        /// is measured from it.
        /// </summary>
        private DateTime dt = DateTime.MinValue;
        /// <summary>
        /// The local UTC offset in minutes, read once at construction and used to show
        /// PlayerStartUTC as local time; it does not follow offset changes made later.
        /// </summary>
        private int nMinutesOffset;

        public TickerInfo()
        {
            InitializeComponent();

            TimeSpan elapsed = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            nMinutesOffset = (int)elapsed.TotalMinutes;

            // Timer
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += new EventHandler(Timer_Tick);
            // The timer starts in the constructor, and Start starts it again after a Stop.
            timer.Start();
        }

        public void Start(PlayerTrack track)
        {
            try
            {
                this.track = track;
                // Recorded before Update so that the first refresh shows the full duration as
                // remaining.
                dt = DateTime.Now;
                Update();
                timer.Start();

                Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                Log(e.ToString(), EventLogEntryType.Error);
            }
        }
        public void Stop()
        {
            try
            {
                // Stop timer
                timer.Stop();
                text.Content = "";

                Visibility = Visibility.Collapsed;

            }
            catch (Exception e)
            {
                Log(e.ToString(), EventLogEntryType.Error);
            }
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            Update();
        }
        /// <summary>
        /// Rebuilds the whole text on every call, so each tick replaces rather than appends; any
        /// exception is logged and leaves the text as far as it got.
        /// </summary>
        private void Update()
        {
            try
            {
                String sFormat = "yyyy-MM-dd HH:mm:ss";

                TimeSpan tsDiff = DateTime.UtcNow - PlayerStartUTC;
                // Rebuilt from whole days, hours, minutes and seconds to drop fractions, so the
                // "g" format gives e.g. "1:2:03:04" for 1 day 2 h 3 min 4.6 s instead of trailing
                // decimal digits.
                TimeSpan ts = new TimeSpan(tsDiff.Days, tsDiff.Hours, tsDiff.Minutes, tsDiff.Seconds);
                string s = ts.ToString("g");

                text.Content = "valneza.tv diagnostic mode\r\n";
                text.Content += "Clock: " + clock.ToString() + "\r\n";
                text.Content += "Orientation: " + (IsPortraitScreen ? "Portrait" : "Landscape" ) + "\r\n";
                text.Content += "State: " + (On ? "On" : "Off") + "\r\n";
                text.Content += "Name: " + PlaName + "\r\n";
                text.Content += "Runtime: " + s + "\r\n";
                text.Content += "Ticker: " + (App.Ticker ? "On" : "Off") + "\r\n";
                // Start time shifted by the offset captured in the constructor, e.g. +60 minutes
                // for a UTC+1 zone.
                text.Content += "Time start: " + PlayerStartUTC.AddMinutes(nMinutesOffset).ToString(sFormat) + "\r\n";
                text.Content += "Volume: " + Volume.ToString() + "\r\n";

                if (track != null)
                {
                    // duration remaining
                    TimeSpan elapsed = DateTime.Now - dt;
                    // Duration minus the whole seconds since Start: 30 with 12.7 s elapsed gives
                    // 18. The value keeps falling below zero while the panel stays up past the
                    // duration.
                    int nDurationRemaining = track.Duration - (int)elapsed.TotalSeconds;

                    text.Content += "--" + "\r\n";
                    text.Content += "Duration: " + track.Duration.ToString() + "\r\n";
                    text.Content += "Duration remaining: " + nDurationRemaining.ToString() + "\r\n";
                    text.Content += "Extension: " + track.sExtension + "\r\n";
                    text.Content += "Interval: " + track.nInterval.ToString() + "\r\n";
                    text.Content += "Media: " + track.sMedia + "\r\n";
                    text.Content += "Name: " + track.sName + "\r\n";
                    text.Content += "Play: " + track.Play + "\r\n";
                    text.Content += "Subtype: " + track.nSubType.ToString() + "\r\n";
                    text.Content += "Time now: " + DateTime.Now.ToString(sFormat) + "\r\n";
                    text.Content += "Time start: " + dt.ToString(sFormat) + "\r\n";
                    // Any "Control" text is removed from the type's name to shorten the label.
                    text.Content += "Type: " + track.type.ToString().Replace("Control", "") + "\r\n";
                }                
            }
            catch (Exception e)
            {
                Log(e.ToString(), EventLogEntryType.Error);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only rebuilds the text; no sizing is done here.
            Update();
        }
    }
}
