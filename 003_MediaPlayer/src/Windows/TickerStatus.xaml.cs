/*
 * Drives a status light (the `fill` shape) and its tooltip to show whether a network ping succeeds
 * and whether configuration values are present. A one-second DispatcherTimer calls Update. Update
 * collapses the control once 30 seconds have passed since the last Reset, and otherwise calls
 * StatusButtonFlash. That method runs at most once per second. It starts a background ping when
 * the ping interval is due, colors the light green or red from the last ping result, and blinks it
 * against black while a serial value or the config is missing. Unloading stops and detaches the
 * timer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.NetworkInformation;

using ValneZa.Lib;
using ValneZa.MediaLib;
using MediaPlayer;
using WpfAnimatedGif;

namespace MediaPlayer.Windows
{
  public partial class TickerStatus : UserControl
  {
    /// <summary>
    /// Throttle state for StatusButtonFlash; bStatusOn flips on each blinking step to alternate
    /// color and black.
    /// </summary>
    private DateTime dtStatusFlashUtc   = DateTime.MinValue;
    private TimeSpan tsStatusFlash      = new TimeSpan(0, 0, 1);
    private bool     bStatusOn          = false;
    private bool     bStatusFlash       = false;

    /// <summary>
    /// bPing is written by the background ping task and read on the UI thread; it stays false, so
    /// the light stays red, until a ping first succeeds.
    /// </summary>
    private DateTime dtPingUtc          = DateTime.MinValue;
    private TimeSpan tsPing             = new TimeSpan(0, 0, 1);
    private bool     bPing              = false;

    /// <summary>
    /// Because the window starts at construction, the control collapses about 30 seconds after
    /// creation unless Reset is called.
    /// </summary>
    private DateTime dtStatusHideUtc    = DateTime.UtcNow;
    private TimeSpan tsStatusHide       = new TimeSpan(0, 0, 30);

    DispatcherTimer timer = new DispatcherTimer();

    public TickerStatus()
    {
      InitializeComponent();

      // Runs once before the first tick so the light and tooltip are set immediately rather than a
      // second later.
      Update();

      this.Unloaded += new RoutedEventHandler(SmartClock_Unloaded);

      timer.Interval = TimeSpan.FromSeconds(1);
      timer.Tick += Timer_Tick;
      timer.Start();
    }
    //-----------------------------
    // Routed Event Handlers
    //-----------------------------
    public void SmartClock_Unloaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // Stopping and unhooking the timer keeps it from calling Update on an unloaded control.
        timer.Stop();
        timer.Tick -= Timer_Tick;
      }
      catch (Exception ex)
      {
        App.Log(ex.ToString(), EventLogEntryType.Error);
      }
    }
    //-----------------------------
    // Public
    //-----------------------------
    public void Reset()
    {
      // Restarting the window before showing the control keeps the next Update from collapsing it
      // at once.
      dtStatusHideUtc = DateTime.UtcNow;
      this.Visibility = Visibility.Visible;
    }
    private void Timer_Tick(object sender, EventArgs e)
    {
      Update();
    }
    //-----------------------------
    // Class
    //-----------------------------
    private void Update()
    {
      try
      {
        if (this.Visibility == Visibility.Visible)
        {
          // For example, if the control is shown at 12:00:00, the first tick after 12:00:30
          // collapses it; while collapsed, no flashing or pings happen until Reset.
          if (DateTime.UtcNow - dtStatusHideUtc > tsStatusHide)
          {
            this.Visibility = Visibility.Collapsed;
          }
        }

        if (this.Visibility == Visibility.Visible)
        {
          StatusButtonFlash();
        }
      }
      catch (Exception ex)
      {
        App.Log(ex.ToString(), EventLogEntryType.Error);
      }
    }
    private void StatusButtonFlash()
    {
      if (DateTime.UtcNow - dtStatusFlashUtc < tsStatusFlash)
      {
        return;
      }

      dtStatusFlashUtc = DateTime.UtcNow;

      // Recomputed every step, so the ping interval can change while running; a result of zero
      // makes every step start a ping.
      int iSecs = Etc.SecondsBetweenPings(App.PlayerInstallUTC, App.PlayerStartUTC);

      tsPing            = new TimeSpan(0, 0, 0, iSecs);

      // Ping waits for its reply, so it runs off the UI thread, once per interval; the light shows
      // its result from the next step on.
      if (DateTime.UtcNow - dtPingUtc >= tsPing)
      {
        System.Threading.Tasks.Task.Run(() => bPing = Ping());
        dtPingUtc = DateTime.UtcNow;
      }
      Color cOn   = Color.FromArgb(255, 0, 255, 0);
      Color cOff  = Color.FromArgb(255, 255, 0, 0);
      Color cStatus = Color.FromArgb(255, 0, 0, 0);


      if (bPing)
      {
        cStatus = cOn;
      }
      else
      {
        cStatus = cOff;
      }

      // Blinking marks missing configuration: an empty ComSerial or PlaSerial, or no config.
      bStatusFlash = false;
      if ( App.ComSerial     == "" ||
            App.PlaSerial     == "" ||
            App.ConfigExists == false)
      {
        bStatusFlash = true;
      }

      if (bStatusFlash)
      {
        if (bStatusOn)
        {
          SetBrush(cStatus);
        }
        else
        {
          SetBlack();
        }
        bStatusOn = !bStatusOn;
        if (cStatus == cOn)
        {
          this.ToolTip = "Internet ok, no install key";
        }
        else
        {
          this.ToolTip = "No internet, no install key";
        }
      }
      else
      {
        SetBrush(cStatus);
        if (cStatus == cOn)
        {
          this.ToolTip = "Internet ok, install key ok";
        }
        else
        {
          this.ToolTip = "No internet, install key ok";
        }
      }
      // The tooltip is reassigned above on every step that passes the throttle, so the hint is
      // appended only once.
      this.ToolTip = this.ToolTip?.ToString() + "\n" + "Press F11 to toggle full screen mode";
    }
    private bool Ping()
    {
      // Any exception from creating or sending the ping counts as no connection, the same as a
      // reply status other than Success.
      try
      {
        using Ping ping = new Ping();
        PingReply reply = ping.Send("api.valneza.example");
        if (reply.Status == IPStatus.Success)
        {
          return true;
        }
      }
      catch
      {

      }
      return false;
    }
    //-----------------------------
    // Utility
    //-----------------------------
    private void SetBrush(Color color)
    {

      SolidColorBrush scb = new SolidColorBrush();
      scb.Color = color;
      fill.Fill = scb;
    }
    /// <summary>
    /// Black is the off half of the blink.
    /// </summary>
    private void SetBlack()
    {
      SolidColorBrush scb = new SolidColorBrush();
      scb.Color = Color.FromArgb(255, 0, 0, 0);
      fill.Fill = scb;
    }
    private void Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      
    }
  }
}
