/*
 * Builds one line of text from the configured ticker text plus the providers and titles of up to
 * two RSS feeds, and scrolls it across the control as an endlessly repeating right-to-left
 * animation. `UpdateFeed` rebuilds the shared `sMedia` string. `Recalc` puts that string into
 * `tbmarquee`, sizes the panel from the main window's height and restarts the animation. `Start`
 * runs `UpdateFeed` and then `Recalc`; the one-minute timer calls `UpdateFeed` again and only
 * restarts the animation when the text changed. `dtFeedUtc` throttles reloads between these calls,
 * and `Stop` resets it so the next `Start` reloads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ValneZa.Configuration;
using System.Linq;
using System.Diagnostics;
using static MediaPlayer.App;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Media.TextFormatting;

namespace MediaPlayer.Windows
{
    public partial class Ticker : UserControl
    {
        private bool bDebug = false;

        /// <summary>
        /// Text assembled by UpdateFeed and AppendToMedia; Recalc copies it into tbmarquee, and
        /// Timer_Tick compares the two to detect a change.
        /// </summary>
        private string sMedia = "";

        /// <summary>
        /// UTC time of the last load, checked against tsRssFeedRenewal; MinValue makes the next
        /// UpdateFeed load unconditionally.
        /// </summary>
        private DateTime dtFeedUtc = DateTime.MinValue;

        public Ticker()
        {
            InitializeComponent();
            // Stops the timer once the control leaves the tree, so ticks no longer touch a control
            // that is gone.
            Unloaded += new RoutedEventHandler(Ticker_Unloaded);

            // Timer for the RSS feed
            timer.Interval = TimeSpan.FromMilliseconds(60000);
            timer.Tick += new EventHandler(Timer_Tick);
        }

        #region timer
        /// <summary>
        /// DispatcherTimer ticks run on the UI thread, so Timer_Tick can change tbmarquee and its
        /// animation directly.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        public void Ticker_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stop timer
                timer.Stop();
                // A handler built from the same method compares equal to the one added in the
                // constructor, so this removes it and later ticks no longer reach Timer_Tick.
                timer.Tick -= new EventHandler(Timer_Tick);
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }
        #endregion

        #region start/stop
        public void Start()
        {
            try
            {          
                // Must come before Recalc, because Recalc shows whatever sMedia holds at that
                // moment.
                UpdateFeed();

                tbmarquee.Foreground = new SolidColorBrush(TickerForeground);

                // TickerOpacity is a percentage turned into an alpha byte, e.g. 50 gives 0.5 and
                // 255 * 0.5 = 127.5, truncated to 127; only the background gets the alpha, the
                // text stays opaque.
                double fOpacity = (double)TickerOpacity / 100.0;
                SolidColorBrush background = new SolidColorBrush();
                byte b = (byte)(255.0 * fOpacity);
                background.Color = Color.FromArgb(b, TickerBackground.R, TickerBackground.G, TickerBackground.B);
                grid.Background = background;
                Recalc();

                // With no feed URL the text is fixed, so no timer is needed; Stop does not check
                // this and simply stops it.
                if (TickerRss1Url != "" || TickerRss2Url != "")
                {
                    timer.Start();
                }
                Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                Log(e.ToString(), EventLogEntryType.Error);
            }
        }
        #endregion

        public void Stop()
        {
            try
            {
                // Stop timer
                timer.Stop();
                // The next Start loads the text and feeds again, from the reloaded settings.
                dtFeedUtc = DateTime.MinValue;

                Visibility = Visibility.Collapsed;
            }
            catch (Exception e)
            {
                Log(e.ToString(), EventLogEntryType.Error);
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                UpdateFeed();
                // Renewed feeds show at once; unchanged text keeps scrolling undisturbed.
                if (tbmarquee.Text != sMedia)
                {
                    Recalc();
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Rebuilds sMedia in a fixed order: the fixed TickerText, then feed 1, then feed 2, with
        /// each feed's first provider before its titles. Example: text "News", feed 1 provider "P"
        /// with titles "A" and "B" gives "News | P | A | B". Exceptions from LoadRSS are not caught
        /// here and reach the caller's handler.
        /// </summary>
        private void UpdateFeed()
        {
            // Renewal is throttled by tsRssFeedRenewal, so a timer tick within that span leaves
            // the text unchanged; dtFeedUtc starts at MinValue, and Stop sets it back, so the
            // first call after a Start always loads.
            if ((DateTime.UtcNow - dtFeedUtc) < tsRssFeedRenewal)
            {
                return;
            }

            // Stamped before loading, so a load that throws still counts as a renewal and is not
            // retried until tsRssFeedRenewal has passed.
            dtFeedUtc = DateTime.UtcNow;

            // Cleared and rebuilt from scratch each time, so texts from earlier loads never
            // accumulate.
            sMedia = "";
            AppendToMedia(TickerText);

            if (TickerRss1Url != "")
            {
                Feed[]? items = LoadRSS(TickerRss1Url, TickerRss1Count);
                if (items != null)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        Feed? item = items[i];
                        if (item != null)
                        {
                            // The provider is taken only from item 0; if that item is null, the
                            // feed is listed without a provider even when later items are present.
                            if (i == 0)
                            {
                                string? provider = item.Provider;
                                AppendToMedia(provider);
                            }
                            string? title = item.Title;
                            AppendToMedia(title);
                        }
                    }
                }
            }

            if (TickerRss2Url != "")
            {
                Feed[]? items = LoadRSS(TickerRss2Url, TickerRss2Count);
                if (items != null)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        Feed? item = items[i];
                        if (item != null)
                        {
                            if (i == 0)
                            {
                                string? provider = item.Provider;
                                AppendToMedia(provider);
                            }
                            string? title = item.Title;
                            // Only sMedia is rebuilt here; Recalc shows it, on Start, on size
                            // changes and on the timer when the text changed.
                            AppendToMedia(title);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sizing, clearing the old animation and starting the new one sit in separate try blocks,
        /// so a failure in one still lets the others run. Without a main window the method returns
        /// from the first block but still goes on to restart the marquee.
        /// </summary>
        private void Recalc()
        {
            try
            {
                // Size
                if (Application.Current == null || Application.Current.MainWindow == null)
                {
                    return;
                }
                MainWindow window = (MainWindow)Application.Current.MainWindow;
                double mainwindowHeight = window.ActualHeight;
                double heightPercent = TickerBackgroundHeightPercent;
                // The setting is used directly as a multiplier, so it acts as a fraction: a
                // 1080-pixel window and 0.05 give a 54-pixel strip, and a font factor of 0.6 then
                // gives a font size of 32.4.
                canMain.Height = mainwindowHeight * heightPercent;
                tbmarquee.FontSize = canMain.Height * TickerForegroundHeightPercent;
            }
            catch (Exception ex) 
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
            try
            {
                // prevents resource leak - do not remove
                DoubleAnimation animation = new DoubleAnimation();
                animation.BeginTime = null;
                tbmarquee.BeginAnimation(Canvas.RightProperty, animation);
                // Passing null removes every animation on Canvas.Right, so the new animation below
                // starts from its From value rather than carrying on from the old clock.
                tbmarquee.BeginAnimation(Canvas.RightProperty, null);
            }
            catch (Exception ex) 
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
            // Marquee
            try 
            {
                // Set before CalcWidth so that the width is measured on the new text at the font
                // size just computed.
                tbmarquee.Text = sMedia;
                double ticketStart = -CalcWidth(); // start just to the left of the panel
                int nMarqueeSpeed = 10;
                // scroll time grows with the text length at about 4 characters per second
                int chars = tbmarquee.Text.Length;
                int minReadableCharsPerSecond = 4;
                // Integer division: 120 characters give 30 seconds, while 30 characters give 7,
                // which the Max below raises to 10.
                nMarqueeSpeed = chars / minReadableCharsPerSecond;
                //N.B.: must have at least 10 seconds to read a line of length 40
                nMarqueeSpeed = Math.Max(nMarqueeSpeed, 10);

                DoubleAnimation animation = new DoubleAnimation();
                animation.From = ticketStart;
                // Canvas.Right runs from minus the text width, with the text fully past the right
                // edge, to the canvas width, where the text's right edge meets the left edge, so
                // each pass scrolls the whole text right to left.
                animation.To = canMain.ActualWidth;
                animation.RepeatBehavior = RepeatBehavior.Forever;
                animation.Duration = new Duration(TimeSpan.FromSeconds(nMarqueeSpeed));
                tbmarquee.BeginAnimation(Canvas.RightProperty, animation);
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// A resize changes the strip height and font size, so the marquee is measured again and
        /// restarted from its starting position.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Recalc();
        }
        /// <summary>
        /// Measures the current text's width in device-independent units with tbmarquee's own
        /// typeface and size and the main window's DPI scale. It returns 0 for a missing control,
        /// empty text or any logged failure, and a 0 width makes the animation start with
        /// Canvas.Right at 0.
        /// </summary>
        public double CalcWidth()
        {            
            try
            {
                if (tbmarquee == null)
                {
                    return 0;
                }
                if (string.IsNullOrEmpty(tbmarquee.Text))
                {
                    return 0;
                }
                FontFamily fontFamily  = tbmarquee.FontFamily;
                FontStyle  fontStyle   = tbmarquee.FontStyle;
                FontWeight fontWeight  = tbmarquee.FontWeight;
                FontStretch fontStretch = tbmarquee.FontStretch;
                double fontSize = tbmarquee.FontSize;                
                return new FormattedText(tbmarquee.Text,
                   System.Globalization.CultureInfo.CurrentCulture,
                   System.Windows.FlowDirection.LeftToRight,
                   new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                   fontSize,
                   Brushes.Black, VisualTreeHelper.GetDpi(Application.Current.MainWindow).PixelsPerDip).Width;

            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
            return 0;
        }
        /// <summary>
        /// Adds s to sMedia, putting the separator only between non-empty pieces, so null or empty
        /// titles and providers leave no doubled " | " behind.
        /// </summary>
        private void AppendToMedia(string? s, string separator = " | ")
        {
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            if (sMedia != "")
            {
                sMedia += separator;
            }
            sMedia += s;
        }
    }
}
