/*
 * Shows the current local date and time in a configured format and refreshes it every second
 * through a DispatcherTimer. `Start` takes the format, colours and size from the settings, writes
 * the text at once and starts the timer. `Stop` stops the timer, clears the text and hides the
 * control. Resizing only recomputes the height and font size.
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
    /// Interaction logic for TickerDateTime.xaml
    /// </summary>
    public partial class TickerDateTime : UserControl
    {
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Default pattern (four-digit year, month, day, 24-hour time) used by the constructor's
        /// first Update; Start replaces it with TickerDateTimeFormat.
        /// </summary>
        private string sFormat = "yyyy-MM-dd HH:mm:ss";

        public TickerDateTime()
        {
            InitializeComponent();
            // Fills the text once with the default format, so the control is not blank before
            // Start.
            Update();

            // Timer
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += new EventHandler(Timer_Tick);
        }

        public void Start()
        {
            try
            {
                sFormat = TickerDateTimeFormat;
                // Same configured colours as the scrolling ticker; TickerOpacity is a percentage.
                tbmarquee.Foreground = new SolidColorBrush(TickerForeground);
                // TickerOpacity as a percentage becomes the alpha byte, e.g. 80 gives 255 * 80 /
                // 100 = 204.
                grid.Background = new SolidColorBrush(Color.FromArgb((byte)(255.0 * TickerOpacity / 100.0),
                    TickerBackground.R, TickerBackground.G, TickerBackground.B));
                Recalc();
                // Runs right away so the new format shows at once instead of after the first
                // one-second tick.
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

                tbmarquee.Text = "";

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
        private void Update()
        {
            // The surrounding spaces pad the text from the edges of its background.
            tbmarquee.Text = " " + DateTime.Now.ToString(sFormat) + " ";
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Recalc();
        }
        /// <summary>
        /// Height is the main window height times the background factor, and the font size is that
        /// height times the foreground factor; without a main window nothing changes.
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
                grid.Height = mainwindowHeight * heightPercent;
                tbmarquee.FontSize = grid.Height * TickerForegroundHeightPercent;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }
    }
}
