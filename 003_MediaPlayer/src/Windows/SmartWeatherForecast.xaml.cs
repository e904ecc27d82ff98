/*
 * Shows a weather forecast for the city of the current track as a canvas of white boxes: a heading
 * box with city, current temperature and condition, and a row or column of three or five day
 * boxes. Start finds or creates a per-city Data entry in al, keyed by the track's sMedia GUID,
 * builds the layout and calls Update. Update draws from that entry's cached forecast and, once the
 * request interval has passed and no request is in flight, starts WeatherThread. WeatherThread
 * fetches the JSON forecast, stores it in the entry and redraws if that city is still current. A
 * five-minute timer and SizeChanged both re-enter Update, and SizeChanged rebuilds the layout
 * first; the layout must exist before drawing, because SetLabel finds every element by its
 * registered name.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using ValneZa.API;
using ValneZa.Lib;
using ValneZa.Configuration;
using System.Net.Http;
using Newtonsoft.Json;
using WpfAnimatedGif;

namespace MediaPlayer.Windows
{
  public partial class SmartWeatherForecast : System.Windows.Controls.UserControl
  {
    /// <summary>
    /// Per-city cache, one per GUID in al, holding the last good forecast and the time of the last
    /// request, which gates new requests for that city.
    /// </summary>
    private class Data
    {
      /// <summary>
      /// Set true only once a forecast with Result true has been stored; until then SetLabel draws
      /// nothing for this city.
      /// </summary>
      public bool bInitialised = false;
      /// <summary>
      /// Stamped just before each request is sent. Its default minimum value makes the first Update
      /// for a new city always request.
      /// </summary>
      public DateTime dtLastRequestUtc { get; set; }
      public DateTime dtLastSuccessUtc { get; set; }
      public string sCity { get; set; } = "";
      public string sLanguage { get; set; } = "";
      public string sGuid { get; set; } = "";
      public WeatherForecast forecast = null;
      public ValneZa.API.Weather.WeatherType type;
    }

    private delegate void SetLabelDelegate(string sCity, string sTemp, string sCondition, string sAttribution, string sDate);

    bool bDebug = false;
    DispatcherTimer timer = new DispatcherTimer();
    /// <summary>
    /// Non-null from the moment a request starts until WeatherThread finishes; while set, Update
    /// starts no new request for any city.
    /// </summary>
    Thread threadUpdate = null;
    
    /// <summary>
    /// Minimum time between requests for one city. It starts at 30 minutes and is replaced, within
    /// 15 to 1440 minutes, by the interval each response carries.
    /// </summary>
    TimeSpan tsWeather = new TimeSpan(0, WeatherMinutesDefault, 0);
    const int WeatherMinutesDefault = 30;
    const int WeatherMinutesMinimum = 15;
    const int WeatherMitesMaximum = 1440;

    /// <summary>
    /// Provider of the last successful forecast; it is shared by all cities, not kept per city.
    /// </summary>
    string sAttribution = "";
    /// <summary>
    /// Icon of the current condition last drawn; the fullscreen background is chosen from it, so it
    /// stays from the previous city until a new forecast changes it.
    /// </summary>
    string sIcon = "";
    /// <summary>
    /// View type of the current track; Layout and both layout methods read it to build 3 boxes, or
    /// 5 for FiveDay.
    /// </summary>
    private ValneZa.API.Weather.WeatherType type;
    ValneZa.Configuration.PlayerTrack.BackgroundMode background;
    /// <summary>
    /// Holds Data entries, one per GUID, for the control's whole life; GetData searches it
    /// linearly.
    /// </summary>
    ArrayList al = new ArrayList();
    /// <summary>
    /// GUID of the city now shown; the timer, Refresh and WeatherThread all act on this one city.
    /// </summary>
    string sGuidCurrent = "";

    /// <summary>
    /// Guards tsWeather as written through RequestIntervalMinutes from the request's continuation
    /// thread.
    /// </summary>
    private Mutex mutexInterval = new Mutex(false, "ValneZa.MediaPlayer.SmartWeatherForecast.mutexInterval");
    /// <summary>
    /// Milliseconds to wait for the mutex; on timeout the setter drops the new interval and the
    /// getter returns the default.
    /// </summary>
    private int nMutexTimeout = 1000;

    /// <summary>
    /// Applies the app font to the attribution label and sets up, but does not start, the refresh
    /// timer.
    /// </summary>
    public SmartWeatherForecast()
    {
      InitializeComponent();

      if (labelAttribution.FontFamily.Source != App.FontFace) { labelAttribution.FontFamily = new System.Windows.Media.FontFamily(App.FontFace); }
      labelAttribution.FontSize = App.AttributionFontSize;

      // Ticks every 300000 ms, five minutes. Each tick only calls Update, which fetches only after
      // tsWeather (at least 15 minutes) has passed, so most ticks just redraw from the cache.
      timer.Interval = TimeSpan.FromMilliseconds(5 * 60 * 1000);
      timer.Tick += Timer_Tick;
    }

    /// <summary>
    /// Shows a track's city, reusing the cached entry if one exists. A reused entry keeps the city
    /// name, type and language it was created with; only the view type and background mode are
    /// taken from the new track.
    /// </summary>
    public void Start(ValneZa.Configuration.PlayerTrack track)
    {
      try
      {
        Data d = GetData(track.sMedia);
        if (d == null)
        {
          d = new Data();
          d.sGuid = track.sMedia;
          d.sCity = track.sName;
          d.type = (ValneZa.API.Weather.WeatherType)track.nSubType;
          d.sLanguage = track.sLanguage;
          al.Add(d);
        }

        // The current GUID and type must be set before Layout, which builds the box count from
        // type, and before Update redraws.
        sGuidCurrent = track.sMedia;
        type = (ValneZa.API.Weather.WeatherType)track.nSubType;
        background = track.background;
        
        // Uses sIcon from whatever forecast was drawn last, so the previous city's background can
        // show until this city's forecast is drawn.
        SetBackground();
        
        timer.Start();
        Visibility = Visibility.Visible;

        if (d != null)
        {
          // Layout runs before Update so the named text blocks exist when SetLabel looks them up.
          Layout();
          Update(d);
        }
        else { App.Log("Fail to add city exception", System.Diagnostics.EventLogEntryType.Error); }
      }
      catch (System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
    }

    /// <summary>
    /// Stops the refresh timer and hides the control through the dispatcher, so it can be called
    /// off the UI thread. A request already in flight still runs and may redraw the labels.
    /// </summary>
    public void Stop()
    {
      try
      {
        timer.Stop();
        Dispatcher.Invoke(() => {
          Visibility = Visibility.Collapsed;
        });        
      }
      catch (System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
    }

    /// <summary>
    /// Redraws the current city and may start a request if its interval has passed. An unknown
    /// current GUID makes GetData return null and Update return at once.
    /// </summary>
    public void Refresh()
    {
      Data d = GetData(sGuidCurrent); 
      Update(d);
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
      try
      {
        Data d = GetData(sGuidCurrent);
        Update(d);
      }
      catch (System.Exception ex) { App.Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error); }
    }

    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e) 
    {
      // Rebuilds the boxes from the new ActualWidth and ActualHeight, which removes the old text
      // blocks and their text.
      Layout(true);
      // The new boxes are filled from the forecast already held.
      Refresh();
    }

    private void SetFontSize()
    {
    }

    /// <summary>
    /// Redraws first, then decides whether to fetch. Example: last request at 10:00 with a
    /// 30-minute interval, so a call at 10:20 only redraws and a call at 10:30 starts a request.
    /// </summary>
    private void Update(Data d)
    {
      try
      {
        if (d == null) { return; }
        SetLabel(d);

        if ((DateTime.UtcNow - d.dtLastRequestUtc) < tsWeather) { return; } // waiting for interval to expire
        if (threadUpdate != null) { return; } // already working

        if (threadUpdate != null && threadUpdate.IsAlive) 
        { 
          return;
        }
        // The thread only runs WeatherThread up to its first await, so threadUpdate is cleared at
        // the end of WeatherThread, not when this thread exits.
        threadUpdate = new Thread(() => {
          WeatherThread(d);
        });
        threadUpdate.Start();
      }
      catch(System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
    }

    /// <summary>
    /// Requests the forecast for one city and stores it in that city's entry. Query values come
    /// from the entry and are appended as they are, with no URL encoding.
    /// </summary>
    async void WeatherThread(Data d)
    {
      try
      {
        if (d == null) { return; }

        string sUrl = "https://api.weatherfeed.example/api/media/GetWeatherForecast";
        sUrl += "?producttype=3";
        sUrl += "&version=" + App.Version;
        sUrl += "&cityguid=" + d.sGuid;
        sUrl += "&subtype=" + ((int)d.type).ToString();
        sUrl += "&language=" + d.sLanguage;

        // Stamped before sending, so a failed or empty response still makes Update wait a full
        // interval before trying again.
        d.dtLastRequestUtc = DateTime.UtcNow;

        using HttpClient httpClient = new HttpClient();
        httpClient.DefaultRequestHeaders.Add("User-Agent", App.UserAgent);
        using HttpResponseMessage response = await httpClient.GetAsync(sUrl);
        string sResponse = await response.Content.ReadAsStringAsync();

        if (sResponse != null && sResponse != "")
        {
          WeatherForecast f = JsonConvert.DeserializeObject<WeatherForecast>(sResponse);
          if (f != null)
          {
            // The server interval is applied even when Result is false. The setter clamps it: 5
            // becomes 15, 3000 becomes 1440, and 60 stays 60.
            RequestIntervalMinutes = f.IntervalMinutes;

            // Only a successful result replaces the cached forecast; otherwise the previous
            // forecast stays and is redrawn.
            if (f.Result)
            {
              d.forecast = f;
              d.bInitialised = true;

              sAttribution = f.Provider;
            }
          }
          // SetLabel and SetAttribution run whenever the body is non-empty, even if it did not
          // deserialize to a forecast. Only the city shown now is drawn.
          if (d.sGuid == sGuidCurrent) { SetLabel(d); }
          SetAttribution();
        }
      } 
      catch (System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }

      // This runs after the first await, possibly on a pool thread. Until it runs, every Update
      // returns before starting a request, so a city started meanwhile is requested now.
      threadUpdate = null;
      if (d != null && d.sGuid != sGuidCurrent) { Refresh(); }
    }

    /// <summary>
    /// Fills the named text blocks and icons of the current layout from an entry's forecast, doing
    /// the work synchronously on the application dispatcher so it can be called from the request
    /// thread. Nothing is drawn until the entry holds an initialised forecast with a day array.
    /// </summary>
    private void SetLabel(Data d)
    {
      try
      {
        if (d == null) { return; }
        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
          if (d.bInitialised && d.forecast != null && d.forecast.Forecast != null)
          {
            if (d.forecast.Current != null)
            {
              // The background is reloaded only when the current icon changes, not on every
              // redraw.
              if (d.forecast.Current.Icon != sIcon)
              {
                sIcon = d.forecast.Current.Icon;
                SetBackground();
              }

              System.Windows.Controls.TextBlock name = (System.Windows.Controls.TextBlock)canvas.FindName("name");
              if (name != null) 
              {
                // The heading reads city, current temperature with one decimal, then the condition
                // text.
                name.Text = App.FormatCity(d.sCity);
                name.Text += " " + App.Temperature(d.forecast.Current.Current, 1, true);
                name.Text += " " + d.forecast.Current.Forecast;
              }
            }

            // Elements are found by name, so a forecast with more days than the layout built (3,
            // or 5 for FiveDay) just skips the extra days, and one with fewer leaves the later
            // boxes unchanged.
            for (int i = 0; i < d.forecast.Forecast.Length; i++)
            {
              System.Windows.Controls.TextBlock day = (System.Windows.Controls.TextBlock)canvas.FindName("day" + i.ToString());
              if (day != null)
              {
                // Day names come from each day's UTC time shifted by the forecast's time zone
                // offset. Example: 23:00 UTC with an offset of 120 minutes gives 01:00, so the
                // next day's name is shown.
                DateTime dtTimezone = d.forecast.Forecast[i].UTC.AddMinutes(d.forecast.TimezoneMinutes);
                day.Text = App.DayOfTheWeek(d.sLanguage, dtTimezone);
              }

              System.Windows.Controls.TextBlock daytemp = (System.Windows.Controls.TextBlock)canvas.FindName("daytemp" + i.ToString());
              if (daytemp != null)
              {
                // Shows minimum to maximum in whole degrees.
                daytemp.Text = App.Temperature(d.forecast.Forecast[i].Minimum, 0, true) + " - " + App.Temperature(d.forecast.Forecast[i].Maximum, 0, true);
              }

              System.Windows.Controls.TextBlock dayforecast = (System.Windows.Controls.TextBlock)canvas.FindName("dayforecast" + i.ToString());
              if (dayforecast != null)
              {
                dayforecast.Text = Strings.SentenceCase(d.forecast.Forecast[i].Forecast);
              }

              System.Windows.Controls.TextBlock rainforecast = (System.Windows.Controls.TextBlock)canvas.FindName("rainforecast" + i.ToString());
              if (rainforecast != null) 
              {
                // The rain line is shown only for a positive amount and is cleared otherwise, so
                // text from an earlier forecast does not stay.
                if (d.forecast.Forecast[i].dRainfallMm > 0) { rainforecast.Text = App.Rain(d.sLanguage) + ": " + App.Rainfall(d.forecast.Forecast[i].dRainfallMm); } 
                else { rainforecast.Text = ""; }
              }

              System.Windows.Controls.TextBlock snowforecast = (System.Windows.Controls.TextBlock)canvas.FindName("snowforecast" + i.ToString());
              if (snowforecast != null) 
              { 
                // Snow amounts use the same Rainfall formatting as rain.
                if (d.forecast.Forecast[i].dSnowfallMm > 0) { snowforecast.Text = App.Snow(d.sLanguage) + ": " + App.Rainfall(d.forecast.Forecast[i].dSnowfallMm); } 
                else { snowforecast.Text = ""; }
              }
              
              // Its own try, so one bad icon is logged without stopping the days after it.
              try
              {
                System.Windows.Controls.Image icon = (System.Windows.Controls.Image)canvas.FindName("icon" + i.ToString());
                if (icon != null && d.forecast.Forecast[i].Icon != "")
                {
                  string sFile = App.GetWeatherGif(d.forecast.Forecast[i].Icon);
                  if (sFile != "")
                  {
                    // The GIF is read from the application's resources and loaded asynchronously,
                    // so an icon can appear after its day's text.
                    Uri uriIcon = new Uri("pack://application:,,,/MediaPlayer;component/Resources/" + sFile);
                    LoadImageInBackground(icon, uriIcon);
                  }
                }
              }
              catch (System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
            }
          }
        }));
      }
      catch (Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
    }


    /// <summary>
    /// Decodes the image on a pool thread and freezes it, so the UI thread can use it, then sets it
    /// as an animated source that repeats forever. Being async void, any failure is logged here and
    /// not passed to the caller.
    /// </summary>
    private async void LoadImageInBackground(Image image, Uri uri)
    {
      BitmapImage bitmapImage;
      try
      {
        bitmapImage = await Task.Run(() =>
        {
          var bitmap = new BitmapImage();
          bitmap.BeginInit();
          bitmap.UriSource = uri;
          bitmap.EndInit();
          bitmap.Freeze(); // Required to access from another thread
          return bitmap;
        });

        // Back on the UI thread, set the image source
        Dispatcher.Invoke(() =>
        {
          // Example: in-app dispatching keeps the decoded bitmap tied to the Image found by
          // SetLabel, even if a later layout has replaced that Image.
          if (bitmapImage != null) 
          { 
            ImageBehavior.SetAnimatedSource(image, bitmapImage); 
            ImageBehavior.SetRepeatBehavior(image, System.Windows.Media.Animation.RepeatBehavior.Forever);
          }
        });
      }
      catch (System.Exception e) 
      { 
        App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); 
      }
    }

    /// <summary>
    /// Returns the first entry whose GUID matches, or null when al is null or holds no match.
    /// </summary>
    private SmartWeatherForecast.Data GetData(string sGuid)
    {
      try
      {
        if (al == null) { return null; }
        for (int i = 0; i < al.Count; i++)
        {
          Data d = (Data)al[i];
          if (d != null && d.sGuid == sGuid) { return d; }
        }
      }
      catch (System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
      return null;
    }

    /// <summary>
    /// Request interval in minutes, read and written under mutexInterval; the getter returns 30 if
    /// the mutex is not taken within nMutexTimeout.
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
          catch (System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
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
            // Clamps to the 15 to 1440 minute range before storing. Example: 0 becomes 15.
            int nMinutes = Math.Min(value, WeatherMitesMaximum);
            nMinutes = Math.Max(nMinutes, WeatherMinutesMinimum);          
            tsWeather = new TimeSpan(0, nMinutes, 0);
          }
          catch (System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }        
          mutexInterval.ReleaseMutex();
        }
      }
    }

    /// <summary>
    /// Rebuilds the canvas for the current type and screen orientation. Names must be unregistered
    /// before the elements are built again, because RegisterName throws for a name already
    /// registered. With no cities in al it returns before clearing anything.
    /// </summary>
    private void Layout(bool bSizeChanged = false)
    {
      if (al == null || al.Count == 0) { return; }

      canvas.Children.Clear();
      if (canvas.FindName("labelname") != null) { canvas.UnregisterName("labelname"); }
      if (canvas.FindName("labelnameviewbox") != null) { canvas.UnregisterName("labelnameviewbox"); }

      int n = 3;
      if (type == ValneZa.API.Weather.WeatherType.FiveDay)
      {
        n = 5;
      }

      if (canvas.FindName("rclocation") != null) { canvas.UnregisterName("rclocation"); }
      if (canvas.FindName("name") != null) { canvas.UnregisterName("name"); }
      if (canvas.FindName("nameviewbox") != null) { canvas.UnregisterName("nameviewbox"); }
      // Names are removed only up to the current day count. Stale "3" and "4" entries from an
      // earlier FiveDay layout are skipped when the layout is rebuilt at 3 days.
      for (int i = 0; i < n; i++)
      {
        if (canvas.FindName("rc" + i.ToString()) != null) { canvas.UnregisterName("rc" + i.ToString()); }
        if (canvas.FindName("day" + i.ToString()) != null) { canvas.UnregisterName("day" + i.ToString()); }
        if (canvas.FindName("day" + i.ToString() + "viewbox") != null) { canvas.UnregisterName("day" + i.ToString() + "viewbox"); }
        if (canvas.FindName("daytemp" + i.ToString()) != null) { canvas.UnregisterName("daytemp" + i.ToString()); }
        if (canvas.FindName("daytemp" + i.ToString() + "viewbox") != null) { canvas.UnregisterName("daytemp" + i.ToString() + "viewbox"); }
        if (canvas.FindName("dayforecast" + i.ToString()) != null) { canvas.UnregisterName("dayforecast" + i.ToString()); }
        if (canvas.FindName("dayforecast" + i.ToString() + "viewbox") != null) { canvas.UnregisterName("dayforecast" + i.ToString() + "viewbox"); }
        if (canvas.FindName("rainforecast" + i.ToString()) != null) { canvas.UnregisterName("rainforecast" + i.ToString()); }
        if (canvas.FindName("rainforecast" + i.ToString() + "viewbox") != null) { canvas.UnregisterName("rainforecast" + i.ToString() + "viewbox"); }
        if (canvas.FindName("snowforecast" + i.ToString()) != null) { canvas.UnregisterName("snowforecast" + i.ToString()); }
        if (canvas.FindName("snowforecast" + i.ToString() + "viewbox") != null) { canvas.UnregisterName("snowforecast" + i.ToString() + "viewbox"); }
        if (canvas.FindName("icon" + i.ToString()) != null) { canvas.UnregisterName("icon" + i.ToString()); }
      }

      // Portrait screens stack the day boxes in a column; others place them in a row.
      if (App.IsPortraitScreen)
      {
        LayoutPortrait();
      }
      else
      {
        LayoutLandscape();
      }
    }

    /// <summary>
    /// Places the heading box and a row of n equal day boxes, all sized from the canvas. Example
    /// for 1000 x 500: side margin 100, gap 50, inset 25, heading 800 x 50 at (100, 25); the row
    /// starts at y 100, and for n 3 each box is 233.3 wide and 375 high, at x 100, 383.3 and 666.7.
    /// </summary>
    private void LayoutLandscape()
    {
      int n = 3;
      if (type == ValneZa.API.Weather.WeatherType.FiveDay)
      {
        n = 5;
      }

      // LocationRectangle spacings and sizing
      double nLocationPagePc = 10;
      double nLocationPageLeftPixels = canvas.ActualWidth * nLocationPagePc / 100;
      
      double nRectangleSpacingPc = 5;
      double nRectangleSpacing = canvas.ActualWidth * nRectangleSpacingPc / 100;
   
      double nRectangleInsetPc = 5;
      double nRectangleInset = canvas.ActualHeight * nRectangleInsetPc / 100;

      double nLocationHeightPc = 10;
      double nLocationHeight = canvas.ActualHeight * nLocationHeightPc / 100;


      // Weather Rectangle positions
      // location then row of rectangles going right
      Rectangle rclocation = new System.Windows.Shapes.Rectangle();
      rclocation.Width = canvas.ActualWidth - (2 * nLocationPageLeftPixels);
      rclocation.Height = nLocationHeight;
      rclocation.Name = "rclocation";
      rclocation.Fill = System.Windows.Media.Brushes.White;
      canvas.RegisterName(rclocation.Name, rclocation);

      double xLocation = nLocationPageLeftPixels;
      double yLocation = nRectangleInset;

      canvas.Children.Add(rclocation);

      // Left, Top
      Canvas.SetLeft(rclocation, xLocation);
      Canvas.SetTop(rclocation, yLocation);

      AddOutput("name", xLocation, yLocation, rclocation.Width, rclocation.Height);

      // rectangle depending on how many days
      double yRow = nLocationHeight + (2 * nRectangleInset);
      double xRectangle = (canvas.ActualWidth - (2 * nLocationPageLeftPixels) - ((n - 1) * nRectangleSpacing)) / n;
      double yRectangle = canvas.ActualHeight - yRow - nRectangleInset;

      for (int i = 0; i < n; i++)
      {
        Rectangle rc = new System.Windows.Shapes.Rectangle();
        rc.Width = xRectangle;
        rc.Height = yRectangle;
        rc.Name = "rc" + i.ToString();
        rc.Fill = System.Windows.Media.Brushes.White;
        canvas.RegisterName(rc.Name, rc);

        double x = nLocationPageLeftPixels + (i * (xRectangle + nRectangleSpacing));
        double y = yRow;

        canvas.Children.Add(rc);

        // Left, Top
        Canvas.SetLeft(rc, x);
        Canvas.SetTop(rc, y);

        // Five text lines, each one inset high, are stacked from one inset below the box top: day,
        // temperatures, forecast, rain, snow.
        AddOutput("day" + i.ToString(), x, y + nRectangleInset, rc.Width, nRectangleInset, bBold: true);
        AddOutput("daytemp" + i.ToString(), x, y + nRectangleInset + nRectangleInset, rc.Width, nRectangleInset);
        AddOutput("dayforecast" + i.ToString(), x, y + nRectangleInset + nRectangleInset + nRectangleInset, rc.Width, nRectangleInset);
        AddOutput("rainforecast" + i.ToString(), x, y + nRectangleInset + nRectangleInset + nRectangleInset + nRectangleInset, rc.Width, nRectangleInset);
        AddOutput("snowforecast" + i.ToString(), x, y + nRectangleInset + nRectangleInset + nRectangleInset + nRectangleInset + nRectangleInset, rc.Width, nRectangleInset);

        double xIcon = x;
        // The icon gets a height equal to the box width and sits at the bottom of the box; with
        // the example numbers its top is 141.7 below the box top.
        double yIcon = y + yRectangle - rc.Width;
        AddIcon("icon" + i.ToString(), xIcon, yIcon, rc.Width);
      }
    }

    /// <summary>
    /// Places the heading box and a column of n day boxes. Example for 500 x 1000: margin 50, gap
    /// 25, inset 50, heading 400 x 100 at (50, 50); boxes start at y 200, each 400 wide and, for n
    /// 3, (1000 - 200 - 100 - 50) / 3 = 216.7 high, spaced 266.7 apart.
    /// </summary>
    private void LayoutPortrait()
    {
      int n = 3;
      if (type == ValneZa.API.Weather.WeatherType.FiveDay)
      {
        n = 5;
      }

      // LocationRectangle spacings and sizing
      double nLocationPagePc = 10;
      double nLocationPageLeftPixels = canvas.ActualWidth * nLocationPagePc / 100;

      double nRectangleSpacingPc = 5;
      double nRectangleSpacing = canvas.ActualWidth * nRectangleSpacingPc / 100;

      double nRectangleInsetPc = 5;
      double nRectangleInset = canvas.ActualHeight * nRectangleInsetPc / 100;

      double nLocationHeightPc = 10;
      double nLocationHeight = canvas.ActualHeight * nLocationHeightPc / 100;


      // Weather Rectangle positions
      // location then column of rectangles going down
      Rectangle rclocation = new System.Windows.Shapes.Rectangle();
      rclocation.Width = canvas.ActualWidth - 2 * nLocationPageLeftPixels;
      rclocation.Height = nLocationHeight;
      rclocation.Name = "rclocation";
      rclocation.Fill = System.Windows.Media.Brushes.White;
      canvas.RegisterName(rclocation.Name, rclocation);

      double xLocation = nLocationPageLeftPixels;
      double yLocation = nRectangleInset;

      canvas.Children.Add(rclocation);

      // Left, Top
      Canvas.SetLeft(rclocation, xLocation);
      Canvas.SetTop(rclocation, yLocation);

      AddOutput("name", xLocation, yLocation, rclocation.Width, rclocation.Height);

      // rectangle depending on how many days
      double xRow = nLocationHeight + (2 * nRectangleInset);
      double xRectangle = canvas.ActualWidth - 2 * nLocationPageLeftPixels;
      double yRectangle = (canvas.ActualHeight - xRow - ((n - 1) * nRectangleInset) - nRectangleInset) / n;

      for (int i = 0; i < n; i++)
      {
        Rectangle rc = new System.Windows.Shapes.Rectangle();
        rc.Width = xRectangle;
        rc.Height = yRectangle;
        rc.Name = "rc" + i.ToString();
        rc.Fill = System.Windows.Media.Brushes.White;
        canvas.RegisterName(rc.Name, rc);

        double x = nLocationPageLeftPixels;
        double y = xRow + (i * (yRectangle + nRectangleInset));

        canvas.Children.Add(rc);

        // Left, Top
        Canvas.SetLeft(rc, x);
        Canvas.SetTop(rc, y);

        // Only day, temperature and forecast lines are built here, so SetLabel finds no rain or
        // snow blocks and skips them in portrait.
        AddOutput("day" + i.ToString(), x, y, rc.Width, nRectangleInset);
        AddOutput("daytemp" + i.ToString(), x, y + nRectangleInset, rc.Width, nRectangleInset);
        // The forecast text shares the temperature line, shifted right by two margins.
        AddOutput("dayforecast" + i.ToString(), x + nLocationPageLeftPixels + nLocationPageLeftPixels, y + nRectangleInset, rc.Width, nRectangleInset);

        double xIcon = x + nRectangleSpacing;
        double yIcon = y + nRectangleInset;
        double iyIcon = rc.Height - nRectangleSpacing;
        // The icon starts one gap in and one inset down, with a height one gap less than the box
        // height.
        AddIcon("icon" + i.ToString(), xIcon, yIcon, iyIcon);
      }
    }

    /// <summary>
    /// Adds an Image of the given height at (x, y) and registers its name so SetLabel can find it;
    /// the width follows from the image once a source is set.
    /// </summary>
    private void AddIcon(string sName, double x, double y, double cy, bool bRight = false)
    {
      try 
      {
        Image icon = new Image();
        icon.Name = sName;
        icon.Height = cy;

        // Left, Top
        Canvas.SetLeft(icon, x);
        Canvas.SetTop(icon, y);

        canvas.Children.Add(icon);
        canvas.RegisterName(icon.Name, icon);
      }
      catch(System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
    }

    private void Image_MediaEnded(object sender, RoutedEventArgs e)
    {
      // Rewinds the MediaElement that raised the event to its start.
      MediaElement m = (MediaElement)sender;
      m.Position = TimeSpan.FromSeconds(0);
    }

    /// <summary>
    /// Adds a Viewbox of cx by cy at (x, y) holding a named TextBlock. The Viewbox scales the text
    /// to fit the box, so font size follows the layout. Both the Viewbox and the TextBlock are
    /// registered, which is why Layout unregisters both names.
    /// </summary>
    private void AddOutput(string sName, double x, double y, double cx, double cy, bool bRight = false, bool bBold = false)
    {
      try 
      {
        Viewbox vb = new Viewbox();
        vb.Name = sName + "viewbox";
        vb.Width = cx;
        vb.Height = cy;
        canvas.Children.Add(vb);
        canvas.RegisterName(vb.Name, vb);

        // Left, Top
        if (!bRight) { Canvas.SetLeft(vb, x); }
        Canvas.SetTop(vb, y);

        System.Windows.Controls.TextBlock label = new System.Windows.Controls.TextBlock();
        label.Name = sName;
        label.Foreground = System.Windows.Media.Brushes.Black;
        label.Background = System.Windows.Media.Brushes.Transparent;
        if (label.FontFamily.Source != App.FontFace) { label.FontFamily = new System.Windows.Media.FontFamily(App.FontFace); }
        if (bBold) { label.FontWeight = FontWeights.Bold; }
        if (label.FontFamily.Source != App.FontFace) { label.FontFamily = new System.Windows.Media.FontFamily(App.FontFace); }
        if (bRight) { label.TextAlignment = TextAlignment.Right; }

        label.Margin = new Thickness(4, 2, 4, 2);

        vb.Child = label;
        canvas.RegisterName(label.Name, label);
      }
      catch (System.Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
    }

    /// <summary>
    /// Shows the provider of the last successful forecast with a trailing space; before any success
    /// it shows just the space.
    /// </summary>
    private void SetAttribution()
    {
      try
      {
        base.Dispatcher.Invoke(new Action(() => {
          labelAttribution.Visibility = Visibility.Visible;
          labelAttribution.Content = sAttribution + " ";
        }));   
      }
      catch (Exception e) { App.Log(e.ToString(), System.Diagnostics.EventLogEntryType.Error); }
    }

    /// <summary>
    /// Sets the fullscreen background: black when the track's mode is None, otherwise media chosen
    /// from the current icon, or black when no file matches that icon, as with an empty icon before
    /// any forecast.
    /// </summary>
    private void SetBackground()
    {
      if (background == PlayerTrack.BackgroundMode.None)
      {
        App.SetFullscreenBackgroundBrush(System.Windows.Media.Brushes.Black);
      } 
      else
      {
        string sFile = App.GetWeatherBackground(sIcon);
        if (sFile != "") 
        { 
          App.SetFullscreenBackgroundMedia(sFile); 
        }
        else 
        { 
          App.SetFullscreenBackgroundBrush(System.Windows.Media.Brushes.Black); 
        }
      }
    }
  }
}
