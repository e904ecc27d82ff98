/*
 * Plays every recognised media file in a folder one after another, sending images, video or audio,
 * and vector files to three child controls. Start loads the file list, sets the timer interval
 * from the track's duration, plays the first file and starts the timer. Each tick decides whether
 * the current file has finished, by the media control's Ended flag or by ten seconds passing, and
 * then advances. When the list wraps or is empty, Done becomes true, and callers read it through a
 * mutex-guarded property. Stop halts the timer and all three child controls and hides the control.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ValneZa.Configuration;
using ValneZa.MediaLib;

/*---------------------------------------------------------------------------*/
namespace MediaPlayer
{
    #region SmartFolder
    public partial class SmartFolder : UserControl
    {
        #region Variables
        /// <summary>
        /// The interval only sets how often Timer_Tick checks for a finished file. How long an
        /// image or vector stays up comes from nDuration and dtTrackUtc.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer ();
        /// <summary>
        /// Index into asFiles of the file now playing. It wraps to 0 after the last file.
        /// </summary>
        private int position = 0;
        MainWindow.OutputType outputLast;
        private Media [] asFiles = new Media [0];
        private DateTime dtTrackUtc = DateTime.MinValue;
        /// <summary>
        /// Seconds an image or vector file stays up before the next file. Video and audio wait for
        /// their end instead.
        /// </summary>
        private int nDuration = 10;
        /// <summary>
        /// Stays true until Timer_Tick plays a second file. While true, the position 0 check in
        /// Timer_Tick does not end the run.
        /// </summary>
        private bool bFirst = true;
        private bool bDone = false;

        /// <summary>
        /// Time of the last LoadPlaylist and how long that list is kept: five minutes.
        /// </summary>
        private DateTime dtLoadUtc = DateTime.MinValue;
        private TimeSpan tsLoad = new TimeSpan (0, 5, 0);

        /// <summary>
        /// A named Mutex is system-wide, so every SmartFolder instance, and any other process that
        /// opens this name, shares one lock around bDone.
        /// </summary>
        private Mutex mutex = new Mutex (false, @"ValneZa.MediaPlayer.SmartFolder.WPF");
        int nMutexTimeout = 1000;
        #endregion Variables

        public SmartFolder()
        {
            InitializeComponent ();

            timer.Tick += Timer_Tick;
        } // public SmartFolder()

        public void Start (PlayerTrack track)
        {
            try
            {
                // Done and bFirst are reset first, so a restart begins a new run even when
                // LoadPlaylist keeps the earlier list.
                Done = false;
                bFirst = true;

                LoadPlaylist (track);

                // Duration is in seconds.
                timer.Interval = TimeSpan.FromSeconds (track.Duration);
                // The first file plays at once instead of waiting for a tick. PlayTrackType2 also
                // stamps dtTrackUtc, which starts that file's ten seconds.
                timer.Start ();
                PlayTrackType2 ();

                App.SetFullscreenBackgroundBrush (Brushes.Black);
                this.Visibility = Visibility.Visible;
            }
            catch(Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Start ()

        public void Stop ()
        {
            try
            {
                // Stopping the timer first keeps a tick from starting another file while the
                // children are being stopped.
                timer.Stop ();
                // What the folder shows stops with it, so no sound plays on under the next track.
                this.smartImage.Stop ();
                this.smartMedia.Stop ();
                this.smartVector.Stop ();
                // Hiding runs through the dispatcher, so Stop can be called from another thread.
                this.Dispatcher.Invoke (() =>
                {
                    this.Visibility = Visibility.Hidden;
                });
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Stop ()

        private void LoadPlaylist (PlayerTrack track)
        {
            try
            {
                // Within five minutes of the last load, the earlier list and position are kept,
                // whichever track is passed. The stamp is set before the folder check, so a
                // missing folder also counts as a load and leaves the list empty, which Done then
                // reports as true.
                if (DateTime.UtcNow - this.dtLoadUtc < tsLoad) return;
                this.dtLoadUtc = DateTime.UtcNow;

                this.asFiles = new Media [0];

                if (!Directory.Exists (track.sMedia)) return;

                string [] asFolderFiles = null;
                // With bSubFolders, every file below the folder is listed; otherwise only its top
                // level is. Files play in the order Directory.GetFiles returns them.
                if (track.bSubFolders)
                    asFolderFiles = Directory.GetFiles (track.sMedia, "*.*", SearchOption.AllDirectories);
                else
                    asFolderFiles = Directory.GetFiles (track.sMedia);

                if (asFolderFiles != null)
                {
                    for (int i = 0; i < asFolderFiles.Length; i++)
                    {
                        // Files whose type comes back None are skipped, so the list holds only
                        // files some child control can show. Each match grows the array by one
                        // slot; for example, three matches among five files give a length of
                        // three.
                        Track.Type type = Track.GetTypeFromFileName2 (asFolderFiles [i], App.Log);
                        if (type != Track.Type.None)
                        {
                            int nLast = this.asFiles.Length;
                            Array.Resize<Media> (ref this.asFiles, nLast + 1);

                            this.asFiles [nLast] = new Media ();
                            this.asFiles [nLast].sFile = asFolderFiles [i];
                            this.asFiles [nLast].type = type;
                        }
                    }
                }

                // A fresh list always starts at its first file.
                this.position = 0;
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // private void LoadPlaylist ()

        private void Timer_Tick (object? sender, EventArgs e)
        {
            try
            {
                if (this.asFiles == null) return;
                if (this.asFiles.Length == 0) return;

                // Video and audio are finished when the media control reports Ended, which its end
                // and failure handlers set. Other types are finished once nDuration seconds have
                // passed since dtTrackUtc, checked only on ticks, so with a 5 second interval a 10
                // second image can stay up to about 15 seconds.
                if (this.asFiles [position].type == Track.Type.DirectXVideo || this.asFiles [position].type == Track.Type.Audio)
                {
                    if (!this.smartMedia.Ended) return;
                }
                else
                {
                    if (DateTime.UtcNow - this.dtTrackUtc < new TimeSpan (0, 0, nDuration)) return;
                }

                // Trace with three files: Start plays file 0, and ticks move to files 1 and 2 and
                // set bFirst false. The next tick moves position to 3, wraps it to 0 and sets Done
                // without playing. A further tick finds bFirst false at position 0 and stops all
                // three children. With one file, bFirst stays true, so each tick takes the else
                // branch, wraps 1 back to 0 and sets Done again.
                if (!this.bFirst && position == 0)
                {
                    // 1 track only - assume it opend and ended immediately
                    this.smartImage.Stop ();
                    this.smartMedia.Stop ();
                    this.smartVector.Stop ();

                    Done = true;
                }
                else
                {
                    this.position++;
                    if (this.position >= this.asFiles.Length)
                    {
                        this.position = 0;
                        Done = true;
                    }

                    // Nothing new plays once Done is set. The timer keeps running, so ticks go on
                    // until Stop.
                    if (!Done)
                    {
                        PlayTrackType2 ();
                        this.dtTrackUtc = DateTime.UtcNow;
                        this.bFirst = false;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // private void Timer_Tick (object sender, EventArgs e)

        private void PlayTrackType2 ()
        {
            try
            {
                // An empty list plays nothing and leaves the previous output as it was.
                if (this.asFiles == null || this.asFiles.Length == 0) return;

                Media media = this.asFiles [position];

                Track.Type type = media.type;
                string sPath = Path.Combine (Config.FullPathMedia, media.sFile);

                // Any type outside these four yields None. None changes no visibility and starts
                // nothing, but it is still stored as the last output.
                MainWindow.OutputType ot = MainWindow.OutputType.None;
                switch (type)
                {
                    case Track.Type.Image:
                        ot = MainWindow.OutputType.Image;
                        break;

                    case Track.Type.DirectXVideo:
                    case Track.Type.Audio:
                        ot = MainWindow.OutputType.Media;
                        break;

                    case Track.Type.Vector:
                        ot = MainWindow.OutputType.Vector;
                        break;
                }

                // if the type changed, start up the display object
                if (this.outputLast != ot)
                {
                    // Only one child is visible at a time; the other two are hidden and stopped,
                    // so a running video or audio does not go on under an image. When consecutive
                    // files share a type, this step is skipped and the visible child simply starts
                    // the new path.
                    switch (ot)
                    {
                        case MainWindow.OutputType.Image:
                            this.smartImage.Visibility = Visibility.Visible;
                            this.smartMedia.Visibility = Visibility.Hidden;
                            this.smartVector.Visibility = Visibility.Hidden;

                            this.smartMedia.Stop ();
                            this.smartVector.Stop ();
                            break;

                        case MainWindow.OutputType.Media:
                            this.smartMedia.Visibility = Visibility.Visible;
                            this.smartImage.Visibility = Visibility.Hidden;
                            this.smartVector.Visibility = Visibility.Hidden;

                            this.smartImage.Stop ();
                            this.smartVector.Stop ();
                            break;

                        case MainWindow.OutputType.Vector:
                            this.smartVector.Visibility = Visibility.Visible;
                            this.smartImage.Visibility = Visibility.Hidden;
                            this.smartMedia.Visibility = Visibility.Hidden;

                            this.smartImage.Stop ();
                            this.smartMedia.Stop ();
                            break;
                    }
                }

                // The stamp is taken before the child starts, and Timer_Tick measures image and
                // vector display time from it.
                this.dtTrackUtc = DateTime.UtcNow;

                // send the sqmartmedia stuff
                switch (ot)
                {
                    case MainWindow.OutputType.Image:
                        this.smartImage.Start (sPath);
                        break;

                    case MainWindow.OutputType.Media:
                        this.smartMedia.Start (sPath);
                        break;

                    case MainWindow.OutputType.Vector:
                        this.smartVector.Start (sPath);
                        break;

                }

                // reset last type
                this.outputLast = ot;

            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // private void PlayTrackType2 ()

        /// <summary>
        /// WaitOne waits at most nMutexTimeout, 1000 ms. If the lock is not obtained, the getter
        /// returns false and the setter drops the value. The getter also forces bDone to true
        /// whenever the list is empty, so an empty or missing folder is reported as done.
        /// </summary>
        public bool Done
        {
            get
            {
                bool bTemp = false;
                if (mutex.WaitOne (this.nMutexTimeout, false))
                {
                    try
                    {
                        if (this.asFiles == null || this.asFiles.Length == 0) this.bDone = true;
                        bTemp = this.bDone;
                    }
                    catch (Exception ex)
                    {
                        App.Log (ex.ToString (), EventLogEntryType.Error);
                    }
                    mutex.ReleaseMutex ();
                }
                return bTemp;
            }
            set
            {
                if (mutex.WaitOne (this.nMutexTimeout, false))
                {
                    try
                    {
                        this.bDone = value;
                    }
                    catch (Exception ex)
                    {
                        App.Log (ex.ToString (), EventLogEntryType.Error);
                    }
                    mutex.ReleaseMutex ();
                }
            }
        } // public bool Done

        // Used in LoadPlaylist
        private class Media
        {
            /// <summary>
            /// Each entry pairs a path, as Directory.GetFiles returned it, with the type found for
            /// that file.
            /// </summary>
            public Track.Type type = Track.Type.None;
            public string sFile = "";
        } // private class Media

    } // public partial class SmartFolder : UserControl
    #endregion
} // namespace MediaPlayer
