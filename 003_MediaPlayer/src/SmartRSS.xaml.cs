/*
 * Shows an RSS feed one item at a time, either as a picture or as a line of text ending with its
 * source, over a backdrop chosen by the track's subtype. Start copies the track settings, fetches
 * the feed when due, draws item 0 and starts a timer whose ticks step through the rows. UpdateFeed
 * refetches only after App.tsRssFeedRenewal has passed, and it rewinds to the first row. Once the
 * last row has been passed, the Done flag turns on, and the host can poll it through the
 * mutex-guarded property. Stop halts the timer and hides the control.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using static ValneZa.API.Etc;
using ValneZa.Configuration;
using System.Windows.Media.Imaging;

namespace MediaPlayer;
/// <summary>
/// Interaction logic for SmartRSS.xaml
/// </summary>
public partial class SmartRSS : UserControl
{
    private static bool bDebug = false;
    //--------------------------------------------------------------------------
    private DispatcherTimer timer = new DispatcherTimer();
    private string sMedia = "";
    private string sLastMedia = "";
    /// <summary>
    /// Rows from the last fetch that did not throw; null until then. Null or empty makes Done
    /// report true and makes OneItem show a fixed error text.
    /// </summary>
    App.Feed[] rows = null;
    private uint position = 0;
    private int nTweetCount = 0;
    private RSSType type;

    /// <summary>
    /// Backing field of Done; the rest of the class reads and writes it only through the property.
    /// </summary>
    private bool bDone = false;

    /// <summary>
    /// Time of the last fetch; MinValue makes the next UpdateFeed fetch at once.
    /// </summary>
    private DateTime dtFeedUtc = DateTime.MinValue;
    //--------------------------------------------------------------------------
    private string sName = "";

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    private Mutex mutex = new Mutex(false, "ValneZa.MediaPlayer.SmartRSS.WPF");
    /// <summary>
    /// Milliseconds that Done waits for the mutex declared above; because that mutex is named,
    /// every instance using the name shares one lock.
    /// </summary>
    private int nMutexTimeout = 1000;
    //--------------------------------------------------------------------------

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public SmartRSS()
    {
        try
        {
            InitializeComponent();

            label.Text = "";

            Unloaded += SmartRSS_Unloaded;

            // The handler is removed again in SmartRSS_Unloaded, which also stops the timer.
            timer.Tick += Timer_Tick;
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public void SmartRSS_Unloaded(object sender, RoutedEventArgs e)
    {
        try
        {
            timer.Stop();
            timer.Tick -= Timer_Tick;
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public void Start(PlayerTrack track)
    {
        try
        {
            SetFontSize();

            // Cleared first so that a feed which finished on an earlier run plays again; the
            // getter still reports true if the rows turn out empty.
            Done = false;

            nTweetCount = track.nTweetCount;
            sMedia = track.sMedia;
            type = (RSSType)track.nSubType;
            sName = track.sName;
            // The track gives seconds per item; for example, 8 becomes an 8000 ms tick.
            timer.Interval = TimeSpan.FromMilliseconds(track.nTweetDuration * 1000);

            // A different feed address clears the fetch time so UpdateFeed fetches now; the same
            // address reuses the held rows until renewal is due.
            if (sLastMedia != sMedia)
            {
                dtFeedUtc = DateTime.MinValue;
            }

            SetBackground();
            UpdateFeed();
            sLastMedia = sMedia;
            position = 0;
            // The first item is drawn now; the first tick comes one interval later and moves on to
            // row 1.
            OneItem(0);
            timer.Start();

            Visibility = Visibility.Visible;
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public void Stop()
    {
        try
        {
            timer.Stop();

            // The hide runs through the dispatcher on the UI thread.
            Dispatcher.Invoke(() =>
            {
                Visibility = Visibility.Collapsed;
            });
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public bool Done
    {
        get
        {
            bool bDone = false;
            // If the mutex is not acquired within nMutexTimeout, the getter returns false and the
            // setter leaves the field unchanged. The local bDone shadows the field, which is
            // reached as this.bDone.
            if (mutex.WaitOne(nMutexTimeout, false))
            {
                try
                {
                    // An empty or missing feed counts as finished, and the flag stays set after
                    // the check.
                    if ((rows == null) || (rows.Length == 0))
                    {
                        this.bDone = true;
                    }
                    bDone = this.bDone;
                }
                catch (Exception ex)
                {
                    App.Log(ex.ToString());
                }
                mutex.ReleaseMutex();
            }
            return bDone;
        }
        set
        {
            if (mutex.WaitOne(nMutexTimeout, false))
            {
                try
                {
                    this.bDone = value;
                }
                catch (Exception ex)
                {
                    App.Log(ex.ToString());
                }
                mutex.ReleaseMutex();
            }
        }
    }
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void SetFontSize()
    {
        Dispatcher.Invoke(() =>
        {
            // Fits the label's font to the grid's current size through App.CalcSize, run on the UI
            // thread.
            App.CalcSize(label, grid.ActualWidth, grid.ActualHeight, 0.8f);
        });
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    private void Timer_Tick(object? sender, EventArgs e)
    {
        try
        {
            // Saved so that a change after UpdateFeed shows a fresh fetch has happened.
            DateTime dtFeedLastUtc = dtFeedUtc;
            UpdateFeed();
            if (rows == null)
            {
                return;
            }

            // Wrapping past the last item marks the feed done and stops further items being drawn
            // until Start resets the flag. A renewed feed starts at its first item.
            if (dtFeedUtc == dtFeedLastUtc)
            {
                position++;
            }
            // Example with 3 rows: ticks move the position 0, 1, 2; the next tick makes it 3,
            // which is past the end, so Done is set, the position returns to 0 and nothing new is
            // drawn, leaving the last item on screen.
            if (position >= rows.Length)
            {
                Done = true;
                position = 0;
            }
            if (!Done)
            {
                OneItem(position);
            }
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void UpdateFeed()
    {
        // The timestamp is set before GetFeed, so a fetch that fails also waits a full renewal
        // interval before the next try.
        if (DateTime.UtcNow - dtFeedUtc < App.tsRssFeedRenewal)
        {
            return;
        }
        dtFeedUtc = DateTime.UtcNow;

        GetFeed();
        position = 0;
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void OneItem(uint position)
    {
        try
        {
            if ((rows == null) || (rows.Length == 0))
            {
                label.Text = "Unable to load feed";
                return;
            }

            // A row with an image source shows the picture and hides the text; an empty ImgSrc
            // shows the title text instead.
            if (rows[position].ImgSrc != "")
            {
                image.Visibility = Visibility.Visible;
                label.Visibility = Visibility.Collapsed;

                // The item's publication time, to the minute, goes into a query parameter named
                // App.CacheName. "?" starts a query, and "&" extends one the address already has,
                // so the address changes whenever PubDate changes.
                string s = rows[position].PubDate.ToString("yyyyMMddHHmm");
                string img = rows[position].ImgSrc;
                if (img.Contains("?"))
                {
                    img += "&";
                }
                else
                {
                    img += "?";
                }
                img += App.CacheName + "=" + s;

                BitmapImage myBitmapImage = new BitmapImage(new Uri(img));
                image.Source = myBitmapImage;
            }
            else
            {
                image.Visibility = Visibility.Collapsed;
                label.Visibility = Visibility.Visible;

                // Example: the title " Rain ahead " becomes "Rain ahead."; then the provider, or
                // sName when the provider is empty, is added and ends with a period, as in "Rain
                // ahead. Weather desk.".
                string text = rows[position].Title;
                text = text.Trim();
                if (!text.EndsWith("."))
                {
                    text += ".";
                }
                if (rows[position].Provider != "")
                {
                    text += " " + rows[position].Provider;
                }
                else
                {
                    text += " " + sName;
                }
                if (!text.EndsWith("."))
                {
                    text += ".";
                }

                label.Text = text;

                SetFontSize();
            }
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void GetFeed()
    {
        try
        {
            // A throw here leaves rows as they were, so the last rows that loaded keep playing.
            rows = App.LoadRSS(sMedia, nTweetCount);
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        try
        {
            Resize();
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    private void Resize()
    {
        try
        {
            // Margins are percentages of the control's size. Example: at 1920 by 1080 with 5 and 3
            // percent, the outer border is 96 left and right and 32.4 top and bottom; the inner
            // label border uses the Internal percentages the same way.
            double cx = (this.ActualWidth * App.MainWindowMarginCxPercent) / 100;
            double cy = (this.ActualHeight * App.MainWindowMarginCyPercent) / 100;
            border.BorderThickness = new Thickness(cx, cy, cx, cy);

            cx = (this.ActualWidth * App.MainWindowMarginCxInternalPercent) / 100;
            cy = (this.ActualHeight * App.MainWindowMarginCyInternalPercent) / 100;
            borderLabel.BorderThickness = new Thickness(cx, cy, cx, cy);
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    protected override void OnRender(DrawingContext drawingContext)
    {
        try
        {
            base.OnRender(drawingContext);
            // The font is refitted on every render pass, so a layout change also resizes the text.
            SetFontSize();
        }
        catch (Exception ex)
        {
            App.Log(ex.ToString());
        }
    }
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public void Refresh()
    {
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    void SetBackground()
    {
        // Each listed subtype sets a named backdrop file; any other value, including a number cast
        // from the track that matches no member, falls back to plain black.
        switch (type)
        {
        case RSSType.GradientBlue: // base
            App.SetFullscreenBackgroundMedia("gradient-4.jpg");
            break;

        case RSSType.News:
            App.SetFullscreenBackgroundMedia("news-red.mp4");
            break;

        case RSSType.GradientOrange:
            App.SetFullscreenBackgroundMedia("gradient-1.jpg");
            break;

        case RSSType.GradientRed:
            App.SetFullscreenBackgroundMedia("gradient-2.jpg");
            break;

        default:
            App.SetFullscreenBackgroundBrush(Brushes.Black);
            break;
        }
    }
}
