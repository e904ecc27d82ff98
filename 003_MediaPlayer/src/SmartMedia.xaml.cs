using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValneZa.Configuration;

/*---------------------------------------------------------------------------*/
namespace MediaPlayer
{
    #region SmartMedia
    public partial class SmartMedia : UserControl
    {
        #region Variables
        private string sLastMedia = "";

        private bool bMediaEnded = false;
        #endregion Variables

        public SmartMedia()
        {
            InitializeComponent ();
        }

        public void Start (PlayerTrack track)
        {
            try
            {
                Start (track.Play);
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Start (PlayerTrack track)
        public void Start (string s)
        {
            try
            {
                // Handlers are added on every Start and removed only in Stop, so two Starts
                // without a Stop deliver each event twice.
                this.media.MediaEnded += Media_MediaEnded;
                this.media.MediaFailed += Media_MediaFailed;
                this.media.MediaOpened += Media_MediaOpened;

                // Setting the same Source again would reload the file, so an unchanged name
                // instead resumes or replays the current media.
                if (s != this.sLastMedia)
                {
                    string sPath = System.IO.Path.Combine (Config.FullPathMedia, s);
                    this.media.Source = new Uri (sPath);
                    this.sLastMedia = s;
                }

                // A replay of the same source may not raise Opened, so the last run's end is
                // cleared here.
                this.bMediaEnded = false;
                this.media.Volume = App.Volume;
                this.media.Play ();

                App.SetFullscreenBackgroundMedia ("gradient-4.jpg");
                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Start (string s)

        /// <summary>
        /// Unhooking the events here means Ended keeps its last value until the next Start.
        /// </summary>
        public void Stop ()
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.media.MediaEnded -= Media_MediaEnded;
                    this.media.MediaFailed -= Media_MediaFailed;
                    this.media.MediaOpened -= Media_MediaOpened;
                    this.media.Stop ();

                    this.Visibility = Visibility.Hidden;
                });
            }
            catch (Exception ex)
            {
                App.Log (ex.ToString (), EventLogEntryType.Error);
            }
        } // public void Stop ()

        /// <summary>
        /// Cleared on open and on Start.
        /// </summary>
        private void Media_MediaOpened (object sender, RoutedEventArgs e)
        {
            this.bMediaEnded = false;
        } // private void Media_MediaOpened (object sender, RoutedEventArgs e)

        /// <summary>
        /// A failed file counts as ended so the folder player does not wait on it forever.
        /// </summary>
        private void Media_MediaFailed (object? sender, ExceptionRoutedEventArgs e)
        {
            this.bMediaEnded = true;
        } // private void Media_MediaFailed (object sender, RoutedEventArgs e)

        private void Media_MediaEnded (object sender, RoutedEventArgs e)
        {
            this.bMediaEnded = true;
        } // private void Media_MediaEnded (object sender, RoutedEventArgs e)

        /// <summary>
        /// Set from MediaElement events on the UI thread and read by the SmartFolder timer on the
        /// same thread.
        /// </summary>
        public bool Ended
        {
            get
            {
                return this.bMediaEnded;
            }
        } // public bool Ended
    }
    #endregion SmartMedia
} // namespace MediaPlayer
