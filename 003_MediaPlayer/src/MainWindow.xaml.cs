/*
 * Runs the playlist on a one-second DispatcherTimer: each tick applies a pending reload, follows
 * the on/off times and, when the current track is over, calls Next, which picks the next playable
 * track and hands it to Play. Play stops the screen on show, blackens the background and starts
 * the control for the new track's OutputType, so at most one screen runs at a time. An on-demand
 * list chosen through OnLoadOnDemand plays once before the loop resumes where it stopped. The file
 * watcher and the Install menu only raise bReload, so every reload happens on the UI thread inside
 * a tick.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MediaPlayer.Windows;
using ValneZa.Configuration;
using Track = ValneZa.MediaLib.Track;

namespace MediaPlayer
{
    /// <summary>
    /// The full-screen player: plays the config's tracks in order, one screen at a time, inside
    /// their schedules and the on/off times, with the ticker strip along the bottom.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Variables

        /// <summary>
        /// The kind of screen on show.
        /// </summary>
        public enum OutputType
        {
            /// <summary>
            /// None marks no screen: a track whose type maps here is never played, and after
            /// Play(null) outputLast is None, so the next StopOutput does nothing.
            /// </summary>
            None = 0,
            Image,
            Media,
            Vector,
            Clock,
            Folder,
            QRCode,
            RSS,
            URL,
            CAStats,
            Fortune,
            Quote,
            Rating,
            Reminder,
            TicTacToe,
            WeatherCurrent,
            WeatherForecast,
            WorldClock,
            TickerDateTime,
            TickerInfo
        }

        /// <summary>
        /// A DispatcherTimer, so Timer_Tick runs on the UI thread and may touch the controls
        /// directly.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Kept in a field so it lives as long as the window.
        /// </summary>
        private FileSystemWatcher watcher = null;
        /// <summary>
        /// Set by the watcher thread when the service signals a new playlist; the timer reloads.
        /// </summary>
        private volatile bool bReload = false;

        /// <summary>
        /// -1 before the first track, so the first Next starts its search at index 0;
        /// nOnDemandPosition works the same way for the on-demand list.
        /// </summary>
        private int nPosition = -1;
        /// <summary>
        /// Null when no on-demand list is playing.
        /// </summary>
        private PlayerTrack[] onDemandTracks = null;
        private int nOnDemandPosition = -1;
        /// <summary>
        /// Null when nothing is on show, which makes the next tick call Next.
        /// </summary>
        private PlayerTrack track = null;
        private OutputType outputLast = OutputType.None;
        /// <summary>
        /// When the current track started; IsTrackOver measures Duration from here.
        /// </summary>
        private DateTime dtTrackUtc = DateTime.MinValue;

        #endregion Variables

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tickers size themselves from this window, so everything starts once it is shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                StartTickers();
                WatchForUpdate();
                // One-second ticks set how late a track change, an on/off switch or a reload can
                // be.
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += Timer_Tick;
                timer.Start();
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        #region Playlist

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (bReload)
                {
                    // The flag is cleared before reloading, so an update signalled during the
                    // reload triggers another one on a later tick.
                    bReload = false;
                    Reload();
                }

                // Outside the on/off times everything stops and the screen goes black.
                bool bOn = App.onOff == null || App.onOff.IsOnNow();
                // Acts only on a change: going off blanks the screen and stops the tickers, while
                // coming on blanks it and restarts them; track is then null, so Next runs on this
                // same tick.
                if (bOn != App.On)
                {
                    App.On = bOn;
                    Play(null);
                    if (bOn)
                        StartTickers();
                    else
                        StopTickers();
                }
                if (!App.On) return;

                // With no playable track, track stays null and Next is tried again every second.
                if (track == null || IsTrackOver())
                {
                    Next();
                }
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Folder, RSS and rating screens say when they are done; the others last Duration seconds.
        /// </summary>
        private bool IsTrackOver()
        {
            switch (outputLast)
            {
                case OutputType.Folder:
                    return smartFolder.Done;
                case OutputType.RSS:
                    return smartRSS.Done;
                case OutputType.Rating:
                    return smartRating.Done;
            }
            // Example: a track with Duration 10 started at 12:00:00 ends on the first tick at or
            // after 12:00:10; a Duration of 0 ends on the next tick.
            return DateTime.UtcNow - dtTrackUtc >= TimeSpan.FromSeconds(track.Duration);
        }

        /// <summary>
        /// Plays the next on-demand track while a list is playing (each once), else the next track
        /// of the loop; tracks not playable now are skipped.
        /// </summary>
        private void Next()
        {
            PlayerTrack next = null;
            if (onDemandTracks != null)
            {
                // No looping here, so each on-demand track plays once; when the list runs out it
                // is dropped.
                nOnDemandPosition = NextPlayable(onDemandTracks, nOnDemandPosition, false);
                if (nOnDemandPosition >= 0)
                    next = onDemandTracks[nOnDemandPosition];
                else
                    onDemandTracks = null;
            }
            if (next == null)
            {
                // The loop resumes after nPosition, which did not move during the on-demand list:
                // with tracks A, B, C and B on show when the list started, C plays next.
                nPosition = NextPlayable(App.tracks, nPosition, true);
                if (nPosition >= 0)
                    next = App.tracks[nPosition];
            }
            // If neither list has a playable track, next is null and the screen stays black.
            Play(next);
        }

        /// <summary>
        /// Index of the first track after nFrom that can play now, going round to the start when
        /// bLoop is set; -1 when there is none.
        /// </summary>
        private static int NextPlayable(PlayerTrack[] list, int nFrom, bool bLoop)
        {
            // Tries each index at most once, ending with nFrom itself, so a single playable track
            // replays. Example: length 3, nFrom 1, bLoop set tries 2, then 0, then 1.
            for (int i = 1; i <= list.Length; i++)
            {
                int n = nFrom + i;
                if (n >= list.Length)
                {
                    // Without bLoop the end of the list ends the search: nFrom 1 in a list of 3
                    // tries only index 2.
                    if (!bLoop) return -1;
                    n -= list.Length;
                }
                // A track is skipped when it is not playable now or when OutputOf gives it no
                // screen.
                if (list[n].IsMediaPlayableNow() && OutputOf(list[n]) != OutputType.None)
                {
                    return n;
                }
            }
            // Also the result for an empty list, where the loop never runs.
            return -1;
        }

        /// <summary>
        /// Stops the screen on show and starts the one for next; null leaves the screen black.
        /// </summary>
        private void Play(PlayerTrack next)
        {
            // The old screen is stopped and the background reset to black before anything new
            // starts, so nothing of the previous track stays behind.
            StopOutput(outputLast);
            SetBackgroundBrush(Brushes.Black);

            track = next;
            outputLast = next == null ? OutputType.None : OutputOf(next);
            // The start time is reset even for null, but IsTrackOver is never reached then because
            // track is null.
            dtTrackUtc = DateTime.UtcNow;
            if (next == null) return;

            StartOutput(outputLast, next);
            // In diagnostic mode the overlay is told about each new track.
            if (App.Diagnostic)
            {
                tickerInfo.Start(next);
            }
        }

        /// <summary>
        /// Plays the on-demand list once, from its first track, then goes back to the loop.
        /// </summary>
        public void OnLoadOnDemand(int nIndex)
        {
            try
            {
                // ondemand is read under mutexOnDemand so LoadConfig cannot swap it mid-read; on a
                // timeout the request is ignored.
                if (App.mutexOnDemand.WaitOne(App.nMutexTimeout, false))
                {
                    try
                    {
                        // An index out of range is ignored, and any list already playing
                        // continues.
                        if (nIndex >= 0 && nIndex < App.ondemand.Length)
                        {
                            onDemandTracks = App.ondemand[nIndex].tracks;
                            // -1 so the list starts from its first track.
                            nOnDemandPosition = -1;
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Log(ex.ToString(), EventLogEntryType.Error);
                    }
                    App.mutexOnDemand.ReleaseMutex();
                }
                // Next runs at once whenever the player is on, cutting the current track short;
                // this happens even when the index was ignored, which then just moves on in the
                // current list.
                if (App.On)
                {
                    Next();
                }
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The service writes valneza.config.update beside the config when it saves a new
        /// playlist.
        /// </summary>
        private void WatchForUpdate()
        {
            try
            {
                // The folder comes from the full config path, so a relative config path still
                // gives an absolute folder.
                string sFolder = Path.GetDirectoryName(Path.GetFullPath(Config.FullPathToConfigFile));
                watcher = new FileSystemWatcher(sFolder, "valneza.config.update");
                // Both Created and Changed are handled, since the file may be new or rewritten;
                // several events for one save collapse into a single reload.
                watcher.Created += Watcher_Changed;
                watcher.Changed += Watcher_Changed;
                watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Raised off the UI thread, so it only sets the volatile flag and leaves the reload to
        /// Timer_Tick.
        /// </summary>
        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            bReload = true;
        }

        private void Reload()
        {
            App.Log("Reloading the playlist", EventLogEntryType.Information);
            // The screen and tickers stop before LoadConfig replaces the statics they read; both
            // positions are reset so playback starts from the first track of the new list, then
            // the tickers start from the new settings. track is null afterwards, so the same tick
            // calls Next.
            Play(null);
            StopTickers();
            App.LoadConfig();
            nPosition = -1;
            onDemandTracks = null;
            StartTickers();
        }

        #endregion Playlist

        #region Screens

        /// <summary>
        /// The screen for a track's type, or None for types the player does not show.
        /// </summary>
        public static OutputType OutputOf(PlayerTrack track)
        {
            // Several track types share one screen; ControlWeather splits on nSubType, sending
            // Current to the current-weather screen and any other value to the forecast.
            switch (track.type)
            {
                case Track.Type.Image:
                case Track.Type.WebImage:
                    return OutputType.Image;
                case Track.Type.DirectXVideo:
                case Track.Type.Audio:
                    return OutputType.Media;
                case Track.Type.Vector:
                    return OutputType.Vector;
                case Track.Type.ControlClock:
                case Track.Type.ControlDateTime:
                case Track.Type.ControlDate:
                case Track.Type.ControlUnixTime:
                    return OutputType.Clock;
                case Track.Type.ControlBrowser:
                    return OutputType.URL;
                case Track.Type.ControlQRCode:
                case Track.Type.Play_mp4_qr_smart_mod4:
                    return OutputType.QRCode;
                case Track.Type.ControlRSS:
                case Track.Type.ControlTwitterFeed:
                    return OutputType.RSS;
                case Track.Type.ControlFolder:
                    return OutputType.Folder;
                case Track.Type.ControlCAStats:
                    return OutputType.CAStats;
                case Track.Type.ControlFortune:
                    return OutputType.Fortune;
                case Track.Type.ControlQuoteOfTheDay:
                    return OutputType.Quote;
                case Track.Type.ControlTickerDateTime:
                    return OutputType.TickerDateTime;
                case Track.Type.ControlTickerInfo:
                    return OutputType.TickerInfo;
                case Track.Type.ControlTicTacToe:
                    return OutputType.TicTacToe;
                case Track.Type.ControlRating:
                    return OutputType.Rating;
                case Track.Type.ControlWorldTime:
                    return OutputType.WorldClock;
                case Track.Type.ControlReminder:
                    return OutputType.Reminder;
                case Track.Type.ControlWeather:
                    if ((ValneZa.API.Weather.WeatherType)track.nSubType == ValneZa.API.Weather.WeatherType.Current)
                        return OutputType.WeatherCurrent;
                    return OutputType.WeatherForecast;
            }
            // Any type without a case here, OnDemandPlayLoop among them, gives None and is skipped
            // by NextPlayable.
            return OutputType.None;
        }

        private void StartOutput(OutputType ot, PlayerTrack track)
        {
            // None, or any value without a case, starts nothing; the date-time ticker takes no
            // track.
            switch (ot)
            {
                case OutputType.Image: smartImage.Start(track); break;
                case OutputType.Media: smartMedia.Start(track); break;
                case OutputType.Vector: smartVector.Start(track); break;
                case OutputType.Clock: smartClock.Start(track); break;
                case OutputType.Folder: smartFolder.Start(track); break;
                case OutputType.QRCode: smartQRCode.Start(track); break;
                case OutputType.RSS: smartRSS.Start(track); break;
                case OutputType.URL: smartURL.Start(track); break;
                case OutputType.CAStats: smartCAStats.Start(track); break;
                case OutputType.Fortune: smartFortune.Start(track); break;
                case OutputType.Quote: smartQuote.Start(track); break;
                case OutputType.Rating: smartRating.Start(track); break;
                case OutputType.Reminder: smartReminder.Start(track); break;
                case OutputType.TicTacToe: smartTicTacToe.Start(track); break;
                case OutputType.WeatherCurrent: smartWeatherCurrent.Start(track); break;
                case OutputType.WeatherForecast: smartWeatherForecast.Start(track); break;
                case OutputType.WorldClock: smartWorldClock.Start(track); break;
                case OutputType.TickerDateTime: tickerDateTime.Start(); break;
                case OutputType.TickerInfo: tickerInfo.Start(track); break;
            }
        }

        private void StopOutput(OutputType ot)
        {
            // Each screen is stopped by the same control that StartOutput started.
            switch (ot)
            {
                case OutputType.Image: smartImage.Stop(); break;
                case OutputType.Media: smartMedia.Stop(); break;
                case OutputType.Vector: smartVector.Stop(); break;
                case OutputType.Clock: smartClock.Stop(); break;
                case OutputType.Folder: smartFolder.Stop(); break;
                case OutputType.QRCode: smartQRCode.Stop(); break;
                case OutputType.RSS: smartRSS.Stop(); break;
                case OutputType.URL: smartURL.Stop(); break;
                case OutputType.CAStats: smartCAStats.Stop(); break;
                case OutputType.Fortune: smartFortune.Stop(); break;
                case OutputType.Quote: smartQuote.Stop(); break;
                case OutputType.Rating: smartRating.Stop(); break;
                case OutputType.Reminder: smartReminder.Stop(); break;
                case OutputType.TicTacToe: smartTicTacToe.Stop(); break;
                case OutputType.WeatherCurrent: smartWeatherCurrent.Stop(); break;
                case OutputType.WeatherForecast: smartWeatherForecast.Stop(); break;
                case OutputType.WorldClock: smartWorldClock.Stop(); break;
                // The ticker screens share the strip and the overlay: back to what the config sets.
                case OutputType.TickerDateTime:
                case OutputType.TickerInfo:
                    StartTickers();
                    break;
            }
        }

        /// <summary>
        /// The strip the config's ticker type names (date-time, on-demand buttons, else the
        /// scrolling text and feeds), and the diagnostic overlay when the config asks for it.
        /// </summary>
        private void StartTickers()
        {
            // Stops every strip first, so only the one chosen below runs.
            StopTickers();
            if (App.Ticker)
            {
                // TickerType holds a Track.Type value; any type other than the two named falls to
                // the scrolling text ticker.
                switch ((Track.Type)App.TickerType)
                {
                    case Track.Type.ControlTickerDateTime:
                        tickerDateTime.Start();
                        break;
                    case Track.Type.OnDemandPlayLoop:
                        tickerOnDemand.Start();
                        break;
                    default:
                        ticker.Start();
                        break;
                }
            }
            // The overlay is only shown or hidden here and is never stopped.
            tickerInfo.Visibility = App.Diagnostic ? Visibility.Visible : Visibility.Collapsed;
        }

        private void StopTickers()
        {
            ticker.Stop();
            tickerDateTime.Stop();
            tickerOnDemand.Stop();
            // Stopping TickerInfo would end its clock for good, so it is only hidden.
            tickerInfo.Visibility = Visibility.Collapsed;
        }

        #endregion Screens

        #region Background

        /// <summary>
        /// Shows a picture or a looping video behind the screens; the file is looked for beside the
        /// program, then in the media folder.
        /// </summary>
        public void SetBackgroundMedia(string sFile)
        {
            // Dispatcher.Invoke runs the change on the UI thread and waits for it, so callers on
            // other threads can use this.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    string sPath = Path.Combine(AppContext.BaseDirectory, sFile);
                    // If the file is not beside the program, the media-folder path is used without
                    // checking that it exists.
                    if (!File.Exists(sPath))
                    {
                        sPath = Path.Combine(Config.FullPathMedia, sFile);
                    }
                    if (Track.GetTypeFromFileName2(sPath, App.Log) == Track.Type.DirectXVideo)
                    {
                        backgroundImage.Source = null;
                        // A video that is already set is not loaded again, so it keeps playing
                        // from where it is.
                        if (backgroundMedia.Source == null || backgroundMedia.Source.LocalPath != sPath)
                        {
                            backgroundMedia.Source = new Uri(sPath);
                        }
                        backgroundMedia.Play();
                    }
                    else
                    {
                        // Video and picture backgrounds exclude each other: one is cleared before
                        // the other is set.
                        backgroundMedia.Stop();
                        backgroundMedia.Source = null;
                        backgroundImage.Source = new BitmapImage(new Uri(sPath));
                    }
                }
                catch (Exception ex)
                {
                    App.Log(ex.ToString(), EventLogEntryType.Error);
                }
            });
        }

        public void SetBackgroundBrush(Brush brush)
        {
            Dispatcher.Invoke(() =>
            {
                // Clears the video and the picture so the brush underneath shows.
                backgroundMedia.Stop();
                backgroundMedia.Source = null;
                backgroundImage.Source = null;
                backgroundBrush.Fill = brush;
            });
        }

        private void BackgroundMedia_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinds and plays again, so a background video loops without end.
            backgroundMedia.Position = TimeSpan.Zero;
            backgroundMedia.Play();
        }

        #endregion Background

        #region Input

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key, like any mouse move below, calls tickerStatus.Reset.
            tickerStatus.Reset();
            if (e.Key == Key.F11)
            {
                // Full screen on and off
                if (WindowStyle == WindowStyle.None)
                {
                    // Leaving full screen restores a normal, resizable window; entering it removes
                    // the border and maximizes.
                    WindowStyle = WindowStyle.SingleBorderWindow;
                    ResizeMode = ResizeMode.CanResize;
                    WindowState = WindowState.Normal;
                }
                else
                {
                    WindowStyle = WindowStyle.None;
                    ResizeMode = ResizeMode.NoResize;
                    WindowState = WindowState.Maximized;
                }
                // Marked handled so F11 goes no further.
                e.Handled = true;
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            tickerStatus.Reset();
        }

        private void MenuInstall_Click(object sender, RoutedEventArgs e)
        {
            new Install { Owner = this }.ShowDialog();
            // The new config is loaded on the next tick through the reload flag, not here.
            bReload = true;
        }

        private void MenuCheckForUpdate_Click(object sender, RoutedEventArgs e)
        {
            new CheckForUpdate { Owner = this }.ShowDialog();
        }

        private void MenuAbout_Click(object sender, RoutedEventArgs e)
        {
            new AboutBox { Owner = this }.ShowDialog();
        }

        #endregion Input
    }
}
