/*
 * Shows up to five cities as rows of local weekday and time, with an optional weather icon and
 * temperature, on a canvas whose elements are built in code. Start copies the city list from a
 * track, builds the rows through Layout and starts a one-second dispatcher timer. Each tick may
 * start a background thread that requests current weather per city over HTTP, and then redraws
 * through Update. The weather thread writes into the shared city objects and Update reads and
 * sorts them, both under the same named mutex, while the refetch interval sits behind a second
 * mutex. Update sorts rows by timezone offset after a fetch changes an offset, fills or blanks
 * each row, and then SetCols aligns the columns to the widest measured text.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using System.Windows.Threading;
using System.Threading;
using System.Globalization;
using Microsoft.Web.WebView2.Core;
using System.Windows.Shapes;
using System.Web;
using System.Net.Http;
using ValneZa.Configuration;
using System.Drawing.Imaging;
using System.Diagnostics;
using WpfAnimatedGif;


namespace MediaPlayer.Windows
{
    /// <summary>
    /// Interaction logic for SmartWorldClock.xaml
    /// </summary>
    public partial class SmartWorldClock : UserControl
    {
        private bool bDebug = true;

        /// <summary>
        /// Private copy of the track's cities. Update and Layout read it on the UI thread, the
        /// weather thread writes weather fields into the same objects, and Update may reorder it.
        /// </summary>
        private ValneZa.Configuration.PlayerCity[] cities;
        /// <summary>
        /// Ticks on the dispatcher (UI) thread, so Timer_Tick and Update may touch the canvas
        /// directly.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Bounds in minutes for the refetch interval. RequestIntervalMinutes clamps any
        /// server-requested value into 15..1440.
        /// </summary>
        private const int WeatherMinutesDefault = 30;
        private const int WeatherMinutesMinimum = 15;
        private const int WeatherMinitesMaximum = 24 * 60;

        private bool bWeather;
        private string sShortTimeFormat = "HH:mm";
        /// <summary>
        /// UTC time of the last weather launch. MinValue makes the next tick fetch at once.
        /// </summary>
        private DateTime dtTemperatureUtc = DateTime.MinValue;
        /// <summary>
        /// Interval between weather launches, replaced by RequestIntervalMinutes from each
        /// response.
        /// </summary>
        private TimeSpan tsWeather = new TimeSpan(0, WeatherMinutesDefault, 0);

        private string sAttribution = "";
        private string sMedia = "";

        /// <summary>
        /// Used as the row fill at night and as the text colour by day.
        /// </summary>
        private SolidColorBrush brushNight = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64));

        /// <summary>
        /// Number of rows always built, whatever the number of cities.
        /// </summary>
        private int MaxCityCount = 5;
        private ValneZa.Configuration.PlayerTrack.BackgroundMode background;
        /// <summary>
        /// City count the current rows were built for. -1 forces a rebuild, because an array length
        /// is never negative.
        /// </summary>
        private int nCurrentCityCount = 0;

        /// <summary>
        /// Throttle for re-sorting. After a timezone change is flagged, the sort runs only if more
        /// than 5 seconds have passed since the last sort.
        /// </summary>
        private DateTime dtTimezoneUpdatedUtc = DateTime.UtcNow;
        private TimeSpan tsTimezoneUpdated = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Raised by the weather thread when a response carries a nonzero offset, and cleared by
        /// Update after sorting.
        /// </summary>
        private bool bTimezoneUpdated = false;

        /// <summary>
        /// Side margin and column gap in pixels, computed by Layout and reused by SetCols.
        /// </summary>
        private int nMarginCx;
        private int nSepCx;
        /// <summary>
        /// Widest measured width per column across all rows, recomputed from zero by each SetCols
        /// pass.
        /// </summary>
        private double dNameWidth;
        private double dDayWidth;
        private double dTimeWidth;
        private double dForecastWidth;
        private double dIconWidth;
        private double dTempWidth;

        /// <summary>
        /// Guards the city weather fields, the sort and the drawing pass. Because it is named, any
        /// process opening the same name shares it. Waits give up after nMutexTimeout milliseconds,
        /// and the caller then skips its work.
        /// </summary>
        private Mutex mutex = new Mutex(false, "ValneZa.MediaPlayer.SmartWorldClock");
        /// <summary>
        /// Guards only tsWeather, so reading or setting the interval never waits on a drawing pass.
        /// </summary>
        private Mutex mutexInterval = new Mutex(false, "ValneZa.MediaPlayer.SmartWorldClock.mutexInterval");
        /// <summary>
        /// Wait limit in milliseconds for both mutexes.
        /// </summary>
        private int nMutexTimeout = 1000;

        #region Constructors
        /// <summary>
        /// The timer is configured here but not started until Start. If reading the culture's time
        /// pattern fails, sShortTimeFormat keeps its HH:mm default.
        /// </summary>
        public SmartWorldClock()
        {
            InitializeComponent();

            try
            {
                UpdateTimeFormat();
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }

            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += Timer_Tick;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Applies a track: renews the city list when needed, sets the background, builds the rows
        /// and draws once before the timer's first tick. Exceptions, for example from a null
        /// track.cities, are logged, and the control keeps its previous state.
        /// </summary>
        public void Start(ValneZa.Configuration.PlayerTrack track)
        {
            try
            {
                // The list is renewed when it is empty, when its length differs, or when the
                // weather flag or media differs. Because skipped entries shorten the copy, a track
                // containing any skipped entry fails the length comparison and renews on every
                // Start.
                if (cities == null || cities.Length == 0 || cities.Length != track.cities.Length || track.bWeather != bWeather
                    || track.sMedia != sMedia)
                {
                    if (cities != null) { cities = null; }
                    cities = new ValneZa.Configuration.PlayerCity[0];
                    for (int i = 0; i < track.cities.Length; i++)
                    {
                        // Entries without a guid or a name are dropped, so indexes in cities need
                        // not match the track's indexes.
                        if (track.cities[i] == null) { continue; }
                        if (string.IsNullOrEmpty(track.cities[i].sGuid) || string.IsNullOrEmpty(track.cities[i].sName)) { continue; }
                        int nLength = cities.Length;
                        Array.Resize(ref cities, nLength + 1);
                        // Fresh objects take only the guid, name and configured offset. Weather
                        // data from a previous list is therefore not carried over, and a weather
                        // thread still writing to the old objects does not touch these.
                        cities[nLength] = new PlayerCity();
                        cities[nLength].sGuid = track.cities[i].sGuid;
                        cities[nLength].sName = track.cities[i].sName;
                        cities[nLength].nTimezoneMinutes = track.cities[i].nTimezoneMinutes;
                    }

                    bWeather = track.bWeather;
                    sMedia = track.sMedia;
                    // Reset so that the next tick fetches weather for the new list at once, and
                    // the layout is rebuilt for it.
                    dtTemperatureUtc = DateTime.MinValue;
                    nCurrentCityCount = -1;
                }
                // The background is applied on every Start, even when the city list is kept.
                background = track.background;
                SetBackground();

                // Layout rebuilds only when the city count differs from the last build. The -1 set
                // above guarantees a rebuild after a renewal.
                Layout();
                // Draws immediately so the rows are filled before the first timer tick, a second
                // later.
                Update();

                timer.Start();

                // Stop collapses the control, so Start makes it visible again.
                Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Stops ticking and collapses the control. The visibility change goes through
        /// Dispatcher.Invoke, so Stop may be called from a thread other than the UI thread.
        /// </summary>
        public void Stop()
        {
            try
            {
                timer.Stop();

                Dispatcher.Invoke(new System.Action(() => { Visibility = Visibility.Collapsed; }));
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }
        #endregion

        #region Time
        /// <summary>
        /// Runs once a second on the UI thread. It launches a weather fetch when the interval has
        /// elapsed, and then always redraws.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (System.DateTime.UtcNow - dtTemperatureUtc >= tsWeather)
                {
                    // The stamp is taken before the thread starts, so the following ticks do not
                    // launch another fetch while this one is still running.
                    dtTemperatureUtc = System.DateTime.UtcNow;

                    // The HTTP work runs off the UI thread so that the one-second redraw is not
                    // blocked.
                    Thread tWeather = new Thread(() =>
                    {
                        Temperature();
                    });
                    tWeather.Start();
                }
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            // Outside the try, so the clock still redraws when launching the fetch fails.
            Update();
        }
        #endregion

        #region Events
        /// <summary>
        /// A resize changes every pixel position, so the rows are rebuilt and the columns realigned
        /// regardless of the city count.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Layout(true);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Recreates all row elements on the canvas. Positions come from percentages of the canvas
        /// size, and element names follow a fixed pattern that Update and SetCols look up by row
        /// index.
        /// </summary>
        private void Layout(bool bSizeChanged = false)
        {
            try
            {
                if (cities == null) { return; }
                // Rebuilding is skipped when the city count has not changed and the size has not
                // changed. Start rebuilds after it renews the city list, and a resize always
                // rebuilds.
                if (nCurrentCityCount == cities.Length && !bSizeChanged) { return; }
                nCurrentCityCount = cities.Length;

                #region Cleanup
                // Clearing the children does not remove their names from the namescope, and
                // RegisterName throws on a duplicate name, so each registered name is removed in
                // the loop below.
                canvas.Children.Clear();
                // Covers every index up to MaxCityCount, because that many rows are always built.
                for (int i = 0; i < MaxCityCount; i++)
                {
                    if (canvas.FindName("rc" + i.ToString()) != null) { canvas.UnregisterName("rc" + i.ToString()); }
                    if (canvas.FindName("label" + i.ToString() + "name") != null) { canvas.UnregisterName("label" + i.ToString() + "name"); }
                    if (canvas.FindName("label" + i.ToString() + "nameviewbox") != null) { canvas.UnregisterName("label" + i.ToString() + "nameviewbox"); }
                    if (canvas.FindName("label" + i.ToString() + "day") != null) { canvas.UnregisterName("label" + i.ToString() + "day"); }
                    if (canvas.FindName("label" + i.ToString() + "dayviewbox") != null) { canvas.UnregisterName("label" + i.ToString() + "dayviewbox"); }
                    if (canvas.FindName("label" + i.ToString() + "time") != null) { canvas.UnregisterName("label" + i.ToString() + "time"); }
                    if (canvas.FindName("label" + i.ToString() + "timeviewbox") != null) { canvas.UnregisterName("label" + i.ToString() + "timeviewbox"); }
                    if (canvas.FindName("label" + i.ToString() + "forecast") != null) { canvas.UnregisterName("label" + i.ToString() + "forecast"); }
                    if (canvas.FindName("label" + i.ToString() + "forecastviewbox") != null) { canvas.UnregisterName("label" + i.ToString() + "forecastviewbox"); }
                    if (canvas.FindName("icon" + i.ToString() + "temp") != null) { canvas.UnregisterName("icon" + i.ToString() + "temp"); }
                    if (canvas.FindName("label" + i.ToString() + "temp") != null) { canvas.UnregisterName("label" + i.ToString() + "temp"); }
                    if (canvas.FindName("label" + i.ToString() + "tempviewbox") != null) { canvas.UnregisterName("label" + i.ToString() + "tempviewbox"); }
                }
                #endregion

                #region Settings
                // The margins are 10% of the width at each side and 5% of the height at top and
                // bottom. The gaps between rows are 5% of the height.
                int nMarginPcX = 10;
                int nMarginPcY = 5;
                // The cast applies to ActualWidth before the multiplication, so the arithmetic is
                // integer. For a 1000x500 canvas, nMarginCx = 100, nMarginCy = 25, nSepCx = 50 and
                // nSepCy = 25.
                nMarginCx = (int)canvas.ActualWidth * nMarginPcX / 100;
                int nMarginCy = (int)canvas.ActualHeight * nMarginPcY / 100;

                int nSepPcX = 5;
                int nSepPcY = 5;
                nSepCx = (int)canvas.ActualWidth * nSepPcX / 100;
                int nSepCy = (int)canvas.ActualHeight * nSepPcY / 100;

                // The space left after the margins and four gaps is shared by five rows: (100 - 10
                // - 20) / 5 = 14%. On a 500-pixel-high canvas, nRectCy = 70.
                int nRectPcY = (100 - 2 * nMarginPcY - (MaxCityCount-1) * nSepPcY) / MaxCityCount;
                int nRectCy = (int)canvas.ActualHeight * nRectPcY / 100;
                #endregion

                // All five rows are built even when there are fewer cities. Update blanks the text
                // of unused rows.
                for (int i = 0; i < MaxCityCount; i++)
                {
                    #region Create rectangle
                    Rectangle rc = new Rectangle();
                    rc.Width = (int)canvas.ActualWidth - nMarginCx - nMarginCx;
                    rc.Height = nRectCy;
                    rc.Name = "rc" + i.ToString();
                    rc.Fill = Brushes.White;
                    canvas.RegisterName(rc.Name, rc);

                    // Position
                    int x = nMarginCx;
                    // Each row starts one row height plus one gap below the previous one. With the
                    // numbers above, row 2 has y = 25 + 2 * (70 + 25) = 215.
                    int y = nMarginCy + i * (nRectCy + nSepCy);

                    // Add to canvas
                    canvas.Children.Add(rc);
                    Canvas.SetLeft(rc, x);
                    Canvas.SetTop(rc, y);
                    #endregion

                    #region Portrait layout
                    // In portrait, each row holds two half-height lines: name, day and time on the
                    // top line at y2, and icon, forecast and temperature on the lower line at y3.
                    if (App.IsPortraitScreen)
                    {
                        int nHalfCy = nRectCy / 2;
                        // Same as y, kept as the top line's position.
                        int y2 = nMarginCy + i * (nRectCy + nSepCy);
                        int y3 = y2 + nHalfCy;
                        double cy = rc.Height / 2;

                        AddOutput("label" + i.ToString() + "name", x, y2, cy);
                        AddOutput("label" + i.ToString() + "day", x, y2, cy);
                        // Right-aligned outputs get no Canvas.Left here. SetCols anchors them with
                        // Canvas.Right.
                        AddOutput("label" + i.ToString() + "time", x, y2, cy, true);

                        AddIcon("icon" + i.ToString() + "temp", x, y3, cy);
                        AddOutput("label" + i.ToString() + "forecast", x, y3, cy);
                        AddOutput("label" + i.ToString() + "temp", x, y3, cy);
                    }
                    #endregion

                    #region Landscape layout
                    else
                    {
                        // City name | Day
                        AddOutput("label" + i.ToString() + "name", x, y, rc.Height);
                        // In landscape, every output of a row shares one line at the full row
                        // height.
                        AddOutput("label" + i.ToString() + "day", x, y, rc.Height);

                        // Time | Icon | Temperature
                        if (bWeather)
                        {
                            // The icon and temperature exist only with weather on. Without
                            // weather, the row holds only name, day and time.
                            AddOutput("label" + i.ToString() + "time", x, y, rc.Height, true);

                            AddIcon("icon" + i.ToString() + "temp", x, y, rc.Height);
                            AddOutput("label" + i.ToString() + "temp", x, y, rc.Height, true);
                        }
                        else
                        {
                            AddOutput("label" + i.ToString() + "time", x, y, rc.Height, true);
                        } 
                    }
                    #endregion
                }

                // Column positions depend on rendered widths, so they are recomputed on resize.
                // Update also calls SetCols on every drawing pass.
                if (bSizeChanged) { SetCols(); }
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// First measures the widest ActualWidth per column over all rows, then places the columns
        /// so that the leftover width is spread as equal gaps. Left-side columns use Canvas.Left;
        /// right-side ones use Canvas.Right, a distance from the right edge. ActualWidth reflects
        /// the last completed layout pass, so freshly created elements measure zero until they have
        /// been rendered.
        /// </summary>
        private void SetCols()
        {
            try
            {
                // The widths are reset so that a column which has become narrower can shrink.
                dNameWidth = 0;
                dDayWidth = 0;
                dTimeWidth = 0;
                dForecastWidth = 0;
                dIconWidth = 0;
                dTempWidth = 0;

                #region Max widths
                for (int i = 0; i < MaxCityCount; i++)
                {
                    dynamic viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "nameviewbox");
                    if (viewbox != null) { dNameWidth = Math.Max(dNameWidth, viewbox.ActualWidth); }
                    viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "dayviewbox");
                    if (viewbox != null) { dDayWidth = Math.Max(dDayWidth, viewbox.ActualWidth); }
                    viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "timeviewbox");
                    if (viewbox != null) { dTimeWidth = Math.Max(dTimeWidth, viewbox.ActualWidth); }
                    viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "forecastviewbox");
                    if (viewbox != null) { dForecastWidth = Math.Max(dForecastWidth, viewbox.ActualWidth); }
                    dynamic image = (Image)canvas.FindName("icon" + i.ToString() + "temp");
                    if (image != null) { dIconWidth = Math.Max(dIconWidth, image.ActualWidth); }
                    viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "tempviewbox");
                    if (viewbox != null) { dTempWidth = Math.Max(dTempWidth, viewbox.ActualWidth); }
                }
                #endregion

                // Portrait: the time sits at the right margin of the top line, and the day is
                // placed between name and time. The temperature is placed on the lower line.
                if (App.IsPortraitScreen)
                {
                    for (int i = 0; i < MaxCityCount; i++)
                    {
                        dynamic viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "timeviewbox");
                        if (viewbox != null) { Canvas.SetRight(viewbox, nMarginCx); }
                    }

                    double dColDayLeft = 0;
                    double dColIconLeft = 0;
                    double dColTempLeft = 0;

                    // For example, with width 1000, margin 100, name 200, day 80 and time 120:
                    // (1000 - 100 - 200 - 80 - 120 - 100) / 2 = 250, so the day starts at 100 +
                    // 200 + 250 = 550.
                    double dExcessX = (canvas.ActualWidth - nMarginCx - dNameWidth - dDayWidth - dTimeWidth - nMarginCx) / 2;
                   
                    dColDayLeft = nMarginCx + dNameWidth + dExcessX;

                    // The lower line's free width is divided by 3, and the temperature starts
                    // after the icon, the forecast and two such gaps. For example, with icon 60,
                    // forecast 300 and temp 100, the gap is 340 / 3 ≈ 113.3 and the temperature
                    // starts at about 686.7.
                    dExcessX = (canvas.ActualWidth - nMarginCx - dIconWidth - dForecastWidth - dTempWidth - nMarginCx) / 3;
                    dColIconLeft = nMarginCx;
                    dColTempLeft = dColIconLeft + dIconWidth + dExcessX + dForecastWidth + dExcessX;

                    for (int i = 0; i < MaxCityCount; i++)
                    {
                        dynamic viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "dayviewbox");
                        if (viewbox != null) { Canvas.SetLeft(viewbox, dColDayLeft); }

                        if (bWeather)
                        {
                            viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "tempviewbox");
                            if (viewbox != null) { Canvas.SetLeft(viewbox, dColTempLeft); }
                        }
                    }
                }
                else
                {
                    // Landscape: the rightmost column is anchored to the right margin. That column
                    // is the temperature with weather on and the time without it.
                    for (int i = 0; i < MaxCityCount; i++)
                    {
                        if (bWeather)
                        {
                            dynamic viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "tempviewbox");
                            if (viewbox != null) { Canvas.SetRight(viewbox, nMarginCx); }
                        }
                        else
                        {
                            dynamic viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "timeviewbox");
                            if (viewbox != null) { Canvas.SetRight(viewbox, nMarginCx); }
                        }
                    }

                    double dColDayLeft = 0;
                    double dColTimeRight = 0;
                    double dColIconLeft = 0;

                    if (bWeather)
                    {
                        // With weather on, the free width is split into four gaps: name-day,
                        // day-time, time-icon and icon-temp. For example, width 1000, margin 100,
                        // name 200, day 80, time 120, icon 60 and temp 100 leave 240 free, so each
                        // gap is 60.
                        double dExcessX = (canvas.ActualWidth - nMarginCx - dNameWidth - dDayWidth - dTimeWidth - dIconWidth - dTempWidth - nMarginCx) / 4;
                        dColDayLeft = nMarginCx + dNameWidth + dExcessX;
                        // This is a distance from the right edge. With the numbers above, 100 +
                        // 100 + 60 + 60 + 60 = 380, so the time ends at x = 620 and starts at x =
                        // 500, 60 pixels after the day ends at 440.
                        dColTimeRight = nMarginCx + dTempWidth + dExcessX + dIconWidth + dExcessX;
                        // With the same numbers, the icon starts at 100 + 200 + 60 + 80 + 60 + 120
                        // + 60 = 680, and it is followed by a 60-pixel gap and the temperature
                        // ending at the right margin.
                        dColIconLeft = nMarginCx + dNameWidth + dExcessX + dDayWidth + dExcessX + dTimeWidth + dExcessX;
                    }
                    else
                    {
                        // Without weather, only two gaps exist (name-day and day-time), and the
                        // time is already right-anchored above.
                        double dExcessX = (canvas.ActualWidth - nMarginCx - dNameWidth - dDayWidth - dTimeWidth - nMarginCx) / 2;
                        dColDayLeft = nMarginCx + dNameWidth + dExcessX;
                    }

                    for (int i = 0; i < MaxCityCount; i++)
                    {
                        dynamic viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "dayviewbox");
                        if (viewbox != null) { Canvas.SetLeft(viewbox, dColDayLeft); }

                        if (bWeather)
                        {
                            viewbox = (Viewbox)canvas.FindName("label" + i.ToString() + "timeviewbox");
                            if (viewbox != null) { Canvas.SetRight(viewbox, dColTimeRight); }

                            dynamic image = (Image)canvas.FindName("icon" + i.ToString() + "temp");
                            if (image != null) { Canvas.SetLeft(image, dColIconLeft); }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Wraps a TextBlock in a Viewbox of fixed height cy. The Viewbox scales the text to that
        /// height, so its width grows with the text length, which SetCols later measures. The
        /// Viewbox is named sName plus "viewbox" and the TextBlock sName, matching the names Layout
        /// unregisters.
        /// </summary>
        private void AddOutput(string sName, double x, double y, double cy, bool bRight = false)
        {
            try
            {
                // Canvas
                Viewbox viewbox = new Viewbox();
                viewbox.Name = sName + "viewbox";
                viewbox.Height = cy;
                canvas.Children.Add(viewbox);
                canvas.RegisterName(viewbox.Name, viewbox);
                if (!bRight) { Canvas.SetLeft(viewbox, x); }
                Canvas.SetTop(viewbox, y);

                TextBlock label = new TextBlock();
                label.Name = sName;
                label.Foreground = Brushes.Black;
                label.Background = Brushes.Transparent;
                // The font is replaced only when the default family differs from the app's font
                // face.
                if (label.FontFamily.Source != App.FontFace) { label.FontFamily = new System.Windows.Media.FontFamily(App.FontFace); }
                if (bRight) { label.TextAlignment = TextAlignment.Right; }
                // The margin is scaled along with the text by the Viewbox.
                label.Margin = new Thickness(4, 2, 4, 2);

                viewbox.Child = label;

                canvas.RegisterName(label.Name, label);
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Adds an Image of fixed height. Its width follows the source that Update sets later, so
        /// it measures zero until an icon has been loaded.
        /// </summary>
        private void AddIcon(string sName, double x, double y, double cy, bool bRight = false)
        {
            try
            {
                // Canvas
                Image image = new Image();
                image.Name = sName;
                image.Height = cy;
                Canvas.SetLeft(image, x);
                Canvas.SetTop(image, y);
                canvas.Children.Add(image);
                canvas.RegisterName(image.Name, image);
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }
        #endregion

        #region Temperature thread
        /// <summary>
        /// Runs on the worker thread started by Timer_Tick. WeatherThread is async void and returns
        /// at its first await, so the requests for all cities are issued almost together, and this
        /// method ends before they complete.
        /// </summary>
        private void Temperature()
        {
            try
            {
                if (cities != null)
                {
                    for (int i = 0; i < cities.Length; i++)
                    {
                        WeatherThread(cities[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Requests current weather for one city and stores it in that city object. Response
        /// handling continues after the awaits without the UI thread, so the fields are written
        /// under the mutex that Update also holds while drawing.
        /// </summary>
        private async void WeatherThread(PlayerCity city)
        {
            try
            {
                if (city == null) { return; }
                if (string.IsNullOrEmpty(city.sGuid)) { return; }
                if (string.IsNullOrEmpty(city.sName)) { return; }

                // Cities named UTC, and the one listed guid, are never fetched, so their rows show
                // time only.
                if (city.sName == "UTC") { return; }
                if (city.sGuid == "252afa31-44c9-49ed-9fad-173912611643") { return; }

                string sUrl = "https://api.signage-host.example/api/media/GetWeatherCurrent";
                sUrl += "?type=3";
                sUrl += "&version=" + App.Version;
                sUrl += "&cityguid=" + city.sGuid;
                // The query carries a request type, the app version, the city guid and a fixed
                // language value.
                sUrl += "&language=" + "xx";

                using HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("User-Agent", App.UserAgent);
                using var weatherCurrent = await httpClient.GetAsync(sUrl);

                var httpResponseMessageContent = await weatherCurrent.Content.ReadAsStringAsync();
                // An empty body ends the fetch for this city and leaves its previous weather
                // values in place.
                if (string.IsNullOrEmpty(httpResponseMessageContent)) { return; }
                ValneZa.API.WeatherCurrent result = Newtonsoft.Json.JsonConvert.DeserializeObject<ValneZa.API.WeatherCurrent>(httpResponseMessageContent);
                if (result == null) { return; }

                // The server's interval is applied before the Result check, so a response that
                // reports failure still changes the refetch interval. For example, a value of 5
                // becomes 15 minutes through the clamp.
                RequestIntervalMinutes = result.IntervalMinutes;

                if (!result.Result) { return; }

                // If the lock is not free within the timeout, this response is dropped, and the
                // city keeps its old values until the next fetch.
                if (!mutex.WaitOne(nMutexTimeout, false)) { return; }
                try
                {
                    city.dTemperatureCelsius = result.Current;
                    city.sForecast = result.Forecast;
                    city.dRainfallMm = result.RainfallMM;
                    city.sIcon = result.Icon;
                    city.dtSunriseUtc = result.SunriseUtc;
                    city.dtSunsetUtc = result.SunsetUtc;

                    // A zero offset is treated as absent, so a response never sets an offset to 0.
                    // A nonzero offset flags the list for re-sorting in Update.
                    if (result.TimezoneMinutes != 0)
                    {
                        city.nTimezoneMinutes = result.TimezoneMinutes;
                        bTimezoneUpdated = true;
                    }
                    // Holds the provider of whichever response was stored last.
                    sAttribution = result.Provider;
                }
                catch (Exception ex)
                {
                    App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Redraws every row from the shared city data under the mutex. It first re-sorts the
        /// cities if a timezone changed, then fills rows 0..nCount-1, blanks the rest and realigns
        /// the columns.
        /// </summary>
        private void Update()
        {
            try
            {
                if (cities == null) { return; }

                // If the weather thread holds the lock for longer than the timeout, nothing is
                // redrawn on this tick.
                if (mutex.WaitOne(nMutexTimeout, false))
                {
                    try
                    {
                        // Sorting runs only when flagged and more than 5 seconds after the last
                        // sort, so bursts of responses cause one reorder. The rows then follow
                        // ascending offset, because row i always shows cities[i].
                        if (bTimezoneUpdated && DateTime.UtcNow - dtTimezoneUpdatedUtc > tsTimezoneUpdated)
                        {
                            dtTimezoneUpdatedUtc = DateTime.UtcNow;

                            IComparer sortObj = new Sort();
                            Array.Sort(cities, sortObj);
                            bTimezoneUpdated = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }

                    try
                    {
                        SetAttribution();

                        DateTime dtUtc = DateTime.UtcNow;
                        int i = 0;
                        // Only the first five cities are shown, and any further ones get no row.
                        int nCount = Math.Min(cities.Length, MaxCityCount);
                        for (i = 0; i < nCount; i++)
                        {
                            // A skipped entry leaves its row with whatever text was there from the
                            // previous pass.
                            if (cities[i] == null) { continue; }
                            if (string.IsNullOrEmpty(cities[i].sGuid)) { continue; }
                            if (string.IsNullOrEmpty(cities[i].sName)) { continue; }

                            string sTemp = "";
                            // sTemp stays empty when weather is off or no temperature has arrived,
                            // which blanks the temperature label.
                            if (bWeather)
                            {
                                if (cities[i].dTemperatureCelsius != null)
                                {
                                    sTemp = App.Temperature(cities[i].dTemperatureCelsius.Value, 0, true);
                                }
                                decimal dRainfall = 0;
                                if (cities[i].dRainfallMm != null)
                                {
                                    dRainfall = (decimal)cities[i].dRainfallMm;
                                    // Only positive amounts are passed on.
                                    if (dRainfall > 0)
                                    {
                                        App.Rainfall(dRainfall);
                                    }
                                }
                                decimal dSnowfall = 0;
                                if (cities[i].dSnowfallMm != null)
                                {
                                    dSnowfall = (decimal)cities[i].dSnowfallMm;
                                    if (dSnowfall > 0)
                                    {
                                        App.Rainfall(dSnowfall);
                                    }
                                }
                            }

                            // Day mode?
                            bool bDay = true;
                            // Day is assumed until both sun times are known.
                            if (cities[i].dtSunsetUtc != DateTime.MinValue && cities[i].dtSunriseUtc != DateTime.MinValue)
                            {
                                // Shifts the sun times and now by the city's offset and compares
                                // only the times of day. For example, with offset +60, sunrise at
                                // 06:00 UTC becomes 07:00; at 05:30 UTC it is 06:30 local, earlier
                                // than 07:00, so the row is drawn as night.
                                DateTime dtSunriseCity = cities[i].dtSunriseUtc.AddMinutes(cities[i].nTimezoneMinutes);
                                DateTime dtSunsetCity = cities[i].dtSunsetUtc.AddMinutes(cities[i].nTimezoneMinutes);
                                DateTime dtNowCity = DateTime.UtcNow.AddMinutes(cities[i].nTimezoneMinutes);
                                if (dtNowCity.TimeOfDay < dtSunriseCity.TimeOfDay || dtNowCity.TimeOfDay > dtSunsetCity.TimeOfDay) { bDay = false; }
                            }

                            // UTC rows always use black text. Other rows use dark text on white by
                            // day and white text on dark grey at night.
                            Brush brushFore = Brushes.Black;
                            if (cities[i].sName != "UTC")
                            {
                                brushFore = bDay ? brushNight : Brushes.White;
                            }

                            // Background
                            dynamic rc = (Rectangle)canvas.FindName("rc" + i.ToString());
                            if (rc != null)
                            {
                                // UTC rows get a fixed light fill regardless of day or night.
                                if (cities[i].sName == "UTC") { rc.Fill = new SolidColorBrush(Color.FromArgb(255, 204, 255, 255)); }
                                else { rc.Fill = bDay ? Brushes.White : brushNight; }
                            }

                            // City
                            dynamic label = (TextBlock)canvas.FindName("label" + i.ToString() + "name");
                            if (label != null)
                            {
                                label.Text = App.FormatCity(cities[i].sName);
                                label.Foreground = brushFore;
                            }

                            // Day
                            label = (TextBlock)canvas.FindName("label" + i.ToString() + "day");
                            if (label != null) 
                            {
                                // "ddd" gives the culture's abbreviated weekday of the shifted
                                // time, for example "Mon".
                                label.Text = dtUtc.AddMinutes(cities[i].nTimezoneMinutes).ToString("ddd");
                                label.Foreground = brushFore; 
                            }

                            // Time
                            label = (TextBlock)canvas.FindName("label" + i.ToString() + "time");
                            if (label != null)
                            {
                                // Uses the pattern from UpdateTimeFormat, lowercased. For example,
                                // an en-US culture yields "3:05p".
                                label.Text = dtUtc.AddMinutes(cities[i].nTimezoneMinutes).ToString(sShortTimeFormat).ToLower();
                                label.Foreground = brushFore;
                            }

                            try
                            {
                                // Weather icon
                                dynamic imageWeather = (Image)canvas.FindName("icon" + i.ToString() + "temp");
                                // An empty icon code leaves the previous image in place.
                                if (imageWeather != null && cities[i].sIcon != "")
                                {
                                    string sIcon = App.GetWeatherIcon(cities[i].sIcon);
                                    if (sIcon != "")
                                    {
                                        // Loads the mapped file name from the application's
                                        // embedded resources. A name that does not resolve throws,
                                        // and the catch below logs it and keeps the previous
                                        // image.
                                        BitmapImage bitmapIcon = new BitmapImage(new Uri("pack://application:,,,/MediaPlayer;component/Resources/" + sIcon));
                                        if (bitmapIcon != null)
                                        {
                                            imageWeather.Source = bitmapIcon;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                            }

                            // Temperature
                            label = (TextBlock)canvas.FindName("label" + i.ToString() + "temp");
                            if (label != null)
                            {
                                label.Text = sTemp;
                                label.Foreground = brushFore;
                            }

                            // Forecast
                            label = (TextBlock)canvas.FindName("label" + i.ToString() + "forecast");
                            if (label != null)
                            {
                                label.Foreground = brushFore;
                                // The forecast text is cleared on every pass, so it never shows
                                // the stored forecast.
                                label.Text = "";
                            }
                        } // for
                        // Continues from the first unused row index and blanks the text of every
                        // remaining row up to MaxCityCount.
                        for (; i < MaxCityCount; i++)
                        {
                            dynamic label = (TextBlock)canvas.FindName("label" + i.ToString() + "name");
                            if (label != null) { label.Text = ""; }
                            label = (TextBlock)canvas.FindName("label" + i.ToString() + "day");
                            if (label != null) { label.Text = ""; }
                            label = (TextBlock)canvas.FindName("label" + i.ToString() + "time");
                            if (label != null) { label.Text = ""; }
                            label = (TextBlock)canvas.FindName("label" + i.ToString() + "temp");
                            if (label != null) { label.Text = ""; }
                            label = (TextBlock)canvas.FindName("label" + i.ToString() + "forecast");
                            if (label != null) { label.Text = ""; }
                        }
                        // Runs after the texts change, because their widths determine the column
                        // positions.
                        SetCols();
                    }
                    catch (Exception ex)
                    {
                        App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                    mutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }
        #endregion

        /// <summary>
        /// Orders cities by ascending timezone offset. Null or non-city arguments compare as equal:
        /// a failed cast is caught and 0 is returned.
        /// </summary>
        private class Sort : IComparer
        {
            int IComparer.Compare(object oA, object oB)
            {
                try
                {
                    if (oA == null || oB == null) { return 0; }
                    PlayerCity cityA = (PlayerCity)oA;
                    PlayerCity cityB = (PlayerCity)oB;

                    if (cityA.nTimezoneMinutes < cityB.nTimezoneMinutes) { return -1; }
                    if (cityA.nTimezoneMinutes > cityB.nTimezoneMinutes) { return 1; }
                }
                catch (Exception) { }
                return 0;
            }
        }

        /// <summary>
        /// Re-reads the culture's time pattern, for example after a regional-settings change, and
        /// redraws at once.
        /// </summary>
        public void Refresh()
        {
            UpdateTimeFormat();
            Update();
        }

        /// <summary>
        /// Compacts the culture's short time pattern to a single AM/PM letter with no spaces. For
        /// example, "h:mm tt" becomes "h:mm t" and then "h:mmt", while "HH:mm" stays unchanged.
        /// </summary>
        private void UpdateTimeFormat()
        {
            DateTimeFormatInfo dateInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            sShortTimeFormat = dateInfo.ShortTimePattern;
            sShortTimeFormat = sShortTimeFormat.Replace("tt", "t").Trim();
            sShortTimeFormat = sShortTimeFormat.Replace(" ", "").Trim();
        }

        /// <summary>
        /// The refetch interval in whole minutes, held behind mutexInterval. The getter returns the
        /// 30-minute default if the lock is not obtained within the timeout.
        /// </summary>
        private int RequestIntervalMinutes
        {
            get
            {
                int nMinutes = WeatherMinutesDefault;
                if (mutexInterval.WaitOne(nMutexTimeout, false))
                {
                    try
                    {
                        nMinutes = (int)tsWeather.TotalMinutes;
                    }
                    catch (Exception ex)
                    {
                        App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                    mutexInterval.ReleaseMutex();
                }
                return nMinutes;
            }
            set
            {
                if (mutexInterval.WaitOne(nMutexTimeout, false))
                {
                    try
                    {
                        // Clamps the value into 15..1440. For example, 0 becomes 15, 2000 becomes
                        // 1440 and 60 stays 60. If the lock times out, the old interval stays.
                        int nValue = Math.Min(value, WeatherMinitesMaximum);
                        nValue = Math.Max(nValue, WeatherMinutesMinimum);
                        tsWeather = new TimeSpan(0, nValue, 0);
                    }
                    catch (Exception ex)
                    {
                        App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                    mutexInterval.ReleaseMutex();
                }
            }
        }

        private void SetAttribution()
        {
        }

        /// <summary>
        /// Sets the app's fullscreen background brush to black for any background mode.
        /// </summary>
        private void SetBackground()
        {
            if (background == ValneZa.Configuration.PlayerTrack.BackgroundMode.None)
            {
                App.SetFullscreenBackgroundBrush(Brushes.Black);
            }
            else
            {
                App.SetFullscreenBackgroundBrush(Brushes.Black);
            }
        }
    }
}
