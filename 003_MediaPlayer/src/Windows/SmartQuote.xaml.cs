/*
 * Displays text fetched from the service's quote-of-the-day endpoint and refreshes it at most once
 * an hour. Start sets a one-minute dispatcher timer whose ticks call Go. Go returns until an hour
 * has passed since the last fetch and while threadUpdate is still set; otherwise it starts a
 * thread running QuoteThread. QuoteThread downloads the text, passes it to the label through the
 * dispatcher and clears threadUpdate when done. Size changes and renders recompute the border
 * margins and the label's font size.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection.Metadata;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using ValneZa.Configuration;
using ValneZa.Lib;
using System.Runtime.CompilerServices;

namespace MediaPlayer.Windows
{
    public partial class SmartQuote : UserControl
    {
        private bool bDebug;
        /// <summary>
        /// MinValue lets the first Go after construction fetch at once.
        /// </summary>
        private DateTime dtQuoteUtc = DateTime.MinValue;
        /// <summary>
        /// One hour between fetches; the one-minute timer only polls this gate.
        /// </summary>
        private TimeSpan tsQuote = new TimeSpan(1, 0, 0);
        private DispatcherTimer timer = new DispatcherTimer();
        private Thread threadUpdate;

        public SmartQuote()
        {
            InitializeComponent();
            labelQuote.Text = "";
            // Attached once in the constructor, so calling Start again never doubles the tick
            // handler.
            timer.Tick+=new EventHandler(Timer_Tick);
        }

        public void Start(PlayerTrack track)
        {
            try
            {
                timer.Interval = TimeSpan.FromMilliseconds(60000);
                // Fetches immediately rather than a minute later at the first tick, as long as the
                // hour has passed.
                Go();
                timer.Start();
                App.SetFullscreenBackgroundMedia("gradient-2.jpg");
                Visibility = Visibility.Visible;
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        public void Stop()
        {
            try
            {
                timer.Stop();
                // Marshals the visibility change to the UI thread in case Stop is called from
                // another thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    Visibility = Visibility.Hidden;
                }));
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                Go();
            }
            catch (Exception err)
            {
                App.Log(err.ToString(),EventLogEntryType.Error);
            }
        }

        public void Go()
        {
            try
            {
                // Example: after a fetch at 09:00, each tick up to 09:59 returns here and the
                // 10:00 tick goes on to fetch.
                if (DateTime.UtcNow - dtQuoteUtc < tsQuote) return;
                if (threadUpdate != null) return;
                if (threadUpdate != null && threadUpdate.IsAlive) return;
                // Set before the fetch starts, so a failed download also waits a full hour before
                // the next try.
                dtQuoteUtc = DateTime.UtcNow;

                threadUpdate = new Thread(QuoteThread);
                threadUpdate.Start();
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The thread itself ends at the first await that doesn't complete immediately; the
        /// continuation runs on the thread pool, and threadUpdate stays set until it reaches the
        /// end.
        /// </summary>
        private async void QuoteThread()
        {
            try
            {
                string url = "https://api.signage-service.example/api/media/QuoteOfTheDay";

                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", App.UserAgent);

                using var response = await client.GetAsync(url);
                // An error status is logged below and leaves the label as it was.
                response.EnsureSuccessStatusCode();
                var quote = await response.Content.ReadAsStringAsync();
                // The response body becomes the label text.
                SetLabel(quote);
                // Recomputes the font size now that the label holds the new quote.
                SetFontSize();
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
            // Reached whether the fetch succeeded or was logged as failed, so Go can start another
            // once the hour is up.
            threadUpdate = null;
        }

        private delegate void SetLabelDelegate(string sQuote);

        private void SetLabel(string sQuote)
        {
            try
            {
                // Invoke runs the assignment on the UI thread that owns the label and returns
                // after it completes.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    labelQuote.Text = sQuote;
                }));
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                Resize();
                SetFontSize();
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        private void Resize()
        {
            try
            {
                // Outer margins scale with the control; for example, a height of 1080 at 4 percent
                // gives 43.2 at both the top and the bottom.
                double dmarginX = (this.ActualWidth * App.MainWindowMarginCxPercent) / 100.0;
                double dmarginY = (this.ActualHeight * App.MainWindowMarginCyPercent) / 100.0;
                border.BorderThickness = new Thickness(dmarginX, dmarginY, dmarginX, dmarginY);

                // The inner border's percentages are also applied to the whole control's size.
                dmarginX = (this.ActualWidth * App.MainWindowMarginCxInternalPercent) / 100.0;
                dmarginY = (this.ActualHeight * App.MainWindowMarginCyInternalPercent) / 100.0;
                borderLabel.BorderThickness = new Thickness(dmarginX, dmarginY, dmarginX, dmarginY);
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        private void SetFontSize()
        {
            try
            {
                // Dispatched because it is reached from the fetch thread as well as from UI
                // events, and it reads layout sizes.
                Dispatcher.Invoke(new Action(() =>
                {
                    App.CalcSize(labelQuote, grid.ActualWidth, grid.ActualHeight, 0.8f);
                }));
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                base.OnRender(drawingContext);
                // Refits the font on each render pass in addition to resizes and new quotes.
                SetFontSize();
            }
            catch (Exception err)
            {
                App.Log(err.ToString(), EventLogEntryType.Error);
            }
        }
    }
}
