/*
 * Starts the player and holds its shared state: OnStartup stamps the start time, version and user
 * agent, then LoadConfig copies the player config into the public statics that MainWindow and the
 * screens read, with the Install dialog shown first when no legal config exists. Log is the one
 * logging path, writing to the local event log and sending errors, and any line asked for, to the
 * server in the background. The other static helpers serve the screens: font fitting for labels
 * and text blocks, background changes through MainWindow, RSS loading, and unit, language and icon
 * lookups for the weather screens. mutexOnDemand guards ondemand between LoadConfig and
 * MainWindow.OnLoadOnDemand.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceModel.Syndication;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using ValneZa.Configuration;
using ValneZa.Lib;

namespace MediaPlayer
{
    /// <summary>
    /// Start of the player: loads the config into the statics the screens read, shows Install
    /// when there is no legal config, then opens the main window.
    /// </summary>
    public partial class App : Application
    {
        #region Variables

        /// <summary>
        /// Also used as the event log source name, which OnStartup sets.
        /// </summary>
        public const string ServiceName = "ValneZa Media Player";

        /// <summary>
        /// One event log shared by every Log call; its Source is only set in OnStartup.
        /// </summary>
        private static readonly EventLog eventLog = new EventLog();

        // Identity and versions
        public static string Version = "";
        /// <summary>
        /// Built in OnStartup from Version and sent as the User-Agent header by LoadRSS.
        /// </summary>
        public static string UserAgent = "";
        /// <summary>
        /// Base of the server endpoints; Log posts each remote line to its /api/log/Log path.
        /// </summary>
        public static string RootAPI = "https://api.signage-service.example";
        public static string CacheName = "cache";
        /// <summary>
        /// ComSerial and PlaSerial are copied from the config by LoadConfig and tag every remote
        /// log line; they stay empty until then.
        /// </summary>
        public static string ComSerial = "";
        public static string PlaSerial = "";
        public static string PlaName = "";
        /// <summary>
        /// Result of the last LoadConfig: true only when the player config passed IsTheConfigLegal,
        /// either directly or after a restore.
        /// </summary>
        public static bool ConfigExists = false;
        public static DateTime PlayerStartUTC = DateTime.MinValue;
        /// <summary>
        /// Read from the config; when the config holds none, the first LoadConfig stamps the
        /// current time and writes it back.
        /// </summary>
        public static DateTime PlayerInstallUTC = DateTime.MinValue;

        // Player state
        public static bool IsPortraitScreen = false;
        /// <summary>
        /// A fraction from 0 to 1: LoadConfig divides the config's percent volume by 100, so 75
        /// becomes 0.75.
        /// </summary>
        public static double Volume = 1.0;
        /// <summary>
        /// False while outside the on/off times; MainWindow.Timer_Tick keeps it in step, and
        /// nothing plays while it is false.
        /// </summary>
        public static bool On = true;
        public static Config.ClockMode clock = Config.ClockMode.None;
        public static bool Ticker = false;
        public static int TickerType = 0;
        public static bool Diagnostic = false;
        /// <summary>
        /// Milliseconds that LoadConfig and MainWindow.OnLoadOnDemand wait for mutexOnDemand before
        /// giving up without touching ondemand.
        /// </summary>
        public static int nMutexTimeout = 1000;
        public static Mutex mutexOnDemand = new Mutex();
        /// <summary>
        /// Both lists start empty, and LoadConfig turns a null list from the config into an empty
        /// array, so callers can read Length directly.
        /// </summary>
        public static PlayerOnDemand[] ondemand = new PlayerOnDemand[0];
        public static PlayerTrack[] tracks = new PlayerTrack[0];
        /// <summary>
        /// Null means no on/off schedule; MainWindow then treats the player as always on.
        /// </summary>
        public static PlayerOnOffTimes onOff = null;
        public static Config.TemperatureUnits temperatureUnits = Config.TemperatureUnits.Celsius;
        public static Config.RainfallUnits rainfallUnits = Config.RainfallUnits.Millimeters;

        // Layout
        public static string FontFace = "Segoe UI";
        public static double AttributionFontSize = 12;
        public static double MainWindowMarginCxPercent = 5;
        public static double MainWindowMarginCyPercent = 5;
        public static double MainWindowMarginCxInternalPercent = 2;
        public static double MainWindowMarginCyInternalPercent = 2;

        // Ticker
        public static Color TickerForeground = Colors.White;
        public static Color TickerBackground = Colors.Black;
        /// <summary>
        /// Percent, 0 to 100, as the ticker reads it.
        /// </summary>
        public static double TickerOpacity = 50;
        /// <summary>
        /// Empty when the config's text ticker is switched off; the two RSS URLs below follow the
        /// same rule.
        /// </summary>
        public static string TickerText = "";
        public static string TickerRss1Url = "";
        public static int TickerRss1Count = 0;
        public static string TickerRss2Url = "";
        public static int TickerRss2Count = 0;
        public static double TickerBackgroundHeightPercent = 0.06;
        public static double TickerForegroundHeightPercent = 0.7;
        public static string TickerDateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        // RSS
        public static TimeSpan tsRssFeedRenewal = new TimeSpan(0, 15, 0);

        #endregion Variables

        #region Start

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                PlayerStartUTC = DateTime.UtcNow;
                // Set before the first Log below so its event log entries have a source.
                eventLog.Source = ServiceName;
                Version = Etc.AppVersion(Environment.ProcessPath);
                UserAgent = "ValneZa-MediaPlayer/" + Version;
                // Decided once, from the primary screen at start.
                IsPortraitScreen = SystemParameters.PrimaryScreenHeight > SystemParameters.PrimaryScreenWidth;
                Log("Starting...", EventLogEntryType.Information);

                // With no legal config the Install dialog runs modally and the config is read
                // again, but the main window opens whatever that second read returns.
                if (!LoadConfig())
                {
                    new MediaPlayer.Windows.Install().ShowDialog();
                    LoadConfig();
                }

                MainWindow = new MainWindow();
                // From here on, closing the main window ends the program.
                ShutdownMode = ShutdownMode.OnMainWindowClose;
                MainWindow.Show();
            }
            catch (Exception ex)
            {
                // Logged as an error, so it is also sent to the server, and then the program ends.
                Log(ex.ToString(), EventLogEntryType.Error);
                Shutdown();
            }
        }

        /// <summary>
        /// Copies the config into the statics; a config that is not legal is first restored from a
        /// legal backup. Returns whether a legal config exists.
        /// </summary>
        public static bool LoadConfig()
        {
            try
            {
                Config config = new Config(Log);
                ConfigExists = config.IsTheConfigLegal(Config.ConfigType.Pla);
                // RestoreConfig runs only when the live config fails and the check with true
                // passes; the live config is then checked again, so a restore that still fails
                // leaves ConfigExists false.
                if (!ConfigExists && config.IsTheConfigLegal(Config.ConfigType.Pla, true))
                {
                    config.RestoreConfig(Config.ConfigType.Pla);
                    ConfigExists = config.IsTheConfigLegal(Config.ConfigType.Pla);
                }
                // Open is tried even when no legal config exists, and the statics change only when
                // it succeeds; either way the value returned is ConfigExists.
                if (config.Open(false))
                {
                    // An exception here leaves the statics assigned before it with their new
                    // values and the later ones unchanged; Close still runs because the catch
                    // swallows it.
                    try
                    {
                        ComSerial = config.CompanySerial;
                        PlaSerial = config.PlayerSerial;
                        PlaName = config.PlayerName;
                        PlayerInstallUTC = config.InstallUtcGet(true);
                        // First start: no install time is stored, so now is recorded and saved,
                        // and later loads read it back.
                        if (PlayerInstallUTC == DateTime.MinValue)
                        {
                            PlayerInstallUTC = DateTime.UtcNow;
                            config.InstallUtcSet(PlayerInstallUTC);
                        }
                        Volume = config.PlayerVolume / 100.0;
                        clock = config.Clock;
                        Diagnostic = config.Diagnostic;
                        temperatureUnits = config.Temperature;
                        rainfallUnits = config.Rainfall;

                        Ticker = config.Ticker;
                        TickerType = config.TickerType;
                        // Each ticker source that is switched off is blanked so the ticker only
                        // has to test for an empty string; the counts are copied as they are.
                        TickerText = config.TickerTextOn ? config.TickerText : "";
                        TickerRss1Url = config.TickerRss1On ? config.TickerRss1Url : "";
                        TickerRss1Count = config.TickerRss1Count;
                        TickerRss2Url = config.TickerRss2On ? config.TickerRss2Url : "";
                        TickerRss2Count = config.TickerRss2Count;
                        TickerForeground = ToMediaColor(config.TickerForeColor);
                        TickerBackground = ToMediaColor(config.TickerBackColor);
                        // The config holds a fraction (0.5) or a percent ("30%").
                        double dOpacity = config.TickerOpacity;
                        // Values up to 1 count as fractions, so 0.5 becomes 50 and 1 becomes 100,
                        // while 30 stays 30.
                        TickerOpacity = dOpacity <= 1 ? dOpacity * 100 : dOpacity;

                        tracks = config.PlayerTracks() ?? new PlayerTrack[0];
                        onOff = config.PlayerOnOffTimes();
                        // ondemand is swapped only while holding mutexOnDemand, so OnLoadOnDemand
                        // never reads it mid-change; if the wait times out, the old lists stay.
                        if (mutexOnDemand.WaitOne(nMutexTimeout, false))
                        {
                            ondemand = config.PlayerOnDemands() ?? new PlayerOnDemand[0];
                            mutexOnDemand.ReleaseMutex();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), EventLogEntryType.Error);
                    }
                    config.Close();
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
            return ConfigExists;
        }

        #endregion Start

        #region Log

        /// <summary>
        /// Defaults to the Error type, so a one-argument call is written locally and also sent to
        /// the server.
        /// </summary>
        public static void Log(string sEvent)
        {
            Log(sEvent, EventLogEntryType.Error, true, false);
        }

        /// <summary>
        /// Local only, unless type is Error.
        /// </summary>
        public static void Log(string sEvent, EventLogEntryType type)
        {
            Log(sEvent, type, true, false);
        }

        /// <summary>
        /// Writes to the event log; errors, and whatever bRemote asks for, also go to the server
        /// log in the background.
        /// </summary>
        public static void Log(string sEvent, EventLogEntryType type, bool bLocal, bool bRemote)
        {
            try
            {
                // A failed local write is swallowed, so logging never throws to the caller.
                if (bLocal)
                {
                    Debug.WriteLine(sEvent);
                    eventLog.WriteEntry(sEvent, type);
                }
            }
            catch (Exception)
            {
                // Nothing we can really do
            }

            // Errors go remote even when bRemote is false.
            if ((bRemote == true) || (type == EventLogEntryType.Error))
            {
                // The values are copied into apiLog now, on the calling thread, so the upload
                // reports the serials and version as they were at the moment of the call.
                ValneZa.API.Log apiLog = new ValneZa.API.Log();
                apiLog.sEvent = sEvent;
                apiLog.type = type;
                apiLog.sComSerial = ComSerial;
                apiLog.sPlaSerial = PlaSerial;
                apiLog.sVersion = Version;
                // Fire and forget on the thread pool: the caller does not wait, and nothing
                // reports whether the post arrived.
                Task.Run(() =>
                {
                    try
                    {
                        var wc = new WebClient();
                        wc.UploadString(RootAPI + "/api/log/Log", "POST", JsonConvert.SerializeObject(apiLog));
                    }
                    catch (Exception)
                    {
                        // Don't log to remote - it would just create looping errors
                    }
                });
            }
        }

        #endregion Log

        #region Layout

        /// <summary>
        /// Fits the label's font to cx by cy (0, 0: the label's own size) times fScale, in width,
        /// height or both; sets it and returns it.
        /// </summary>
        public static float CalcSize(Label label, float fScale, bool bWidth, bool bHeight, double cx, double cy)
        {
            try
            {
                // Both zero means measure the label itself, less its padding on each side.
                if (cx == 0 && cy == 0)
                {
                    cx = label.ActualWidth - label.Padding.Left - label.Padding.Right;
                    cy = label.ActualHeight - label.Padding.Top - label.Padding.Bottom;
                }
                string sText = label.Content == null ? "" : label.Content.ToString();
                // Empty text or no room leaves the font as it is and returns it.
                if (sText == "" || cx <= 0 || cy <= 0)
                {
                    return (float)label.FontSize;
                }
                // Text size grows in proportion to the font size, so one measure at 100 gives the fit.
                FormattedText text = new FormattedText(sText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch), 100,
                    Brushes.Black, VisualTreeHelper.GetDpi(label).PixelsPerDip);
                // Starts at MaxValue so each enabled axis can only lower it; with neither axis
                // enabled it stays MaxValue and the font is kept below.
                double dSize = double.MaxValue;
                if (bWidth)
                {
                    // Example: text 400 wide at size 100, with cx 800 and fScale 0.9, gives 100 ×
                    // 800 × 0.9 / 400 = 180.
                    dSize = Math.Min(dSize, 100 * cx * fScale / text.Width);
                }
                if (bHeight)
                {
                    // Example: text 133 high at size 100, with cy 200 and fScale 0.9, gives about
                    // 135, so with both axes enabled the smaller value, 135, is used.
                    dSize = Math.Min(dSize, 100 * cy * fScale / text.Height);
                }
                // A fit below size 1 is rejected and the current font is kept.
                if (dSize == double.MaxValue || dSize < 1)
                {
                    return (float)label.FontSize;
                }
                label.FontSize = dSize;
                return (float)dSize;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
            return (float)label.FontSize;
        }

        /// <summary>
        /// Sets the largest font at which the wrapped text fits cx by cy times fScale.
        /// </summary>
        public static void CalcSize(TextBlock textBlock, double cx, double cy, float fScale)
        {
            try
            {
                if (string.IsNullOrEmpty(textBlock.Text) || cx <= 0 || cy <= 0)
                {
                    return;
                }
                // The typeface and DPI do not change during the search, so they are built once,
                // outside the loop.
                Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
                double dPixelsPerDip = VisualTreeHelper.GetDpi(textBlock).PixelsPerDip;
                // Binary search over font sizes 1 to 500: dLo is the largest size known to fit (or
                // 1 if none does) and dHi the smallest found too big. The gap halves on each pass,
                // so about ten measures bring it within 0.5.
                double dLo = 1;
                double dHi = 500;
                while (dHi - dLo > 0.5)
                {
                    double dSize = (dLo + dHi) / 2;
                    FormattedText text = new FormattedText(textBlock.Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                        typeface, dSize, Brushes.Black, dPixelsPerDip);
                    // With MaxTextWidth set, the text wraps at the scaled width before it is
                    // measured.
                    text.MaxTextWidth = cx * fScale;
                    if (text.Width <= cx * fScale && text.Height <= cy * fScale)
                        dLo = dSize;
                    else
                        dHi = dSize;
                }
                // dLo rather than the last midpoint, so the size set is one that passed the test.
                textBlock.FontSize = dLo;
                // The text wraps at the width it was measured at.
                textBlock.MaxWidth = cx * fScale;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Copies alpha as well as the three colour channels from the System.Drawing color the
        /// config holds to the WPF type.
        /// </summary>
        public static Color ToMediaColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Both helpers pass through to the MainWindow that OnStartup created, which makes the
        /// change on its dispatcher.
        /// </summary>
        public static void SetFullscreenBackgroundMedia(string sFile)
        {
            ((MainWindow)Current.MainWindow).SetBackgroundMedia(sFile);
        }

        public static void SetFullscreenBackgroundBrush(Brush brush)
        {
            ((MainWindow)Current.MainWindow).SetBackgroundBrush(brush);
        }

        /// <summary>
        /// UtcNow rounded to the nearest quarter hour.
        /// </summary>
        public static DateTime GetUTCToNearest15Minutes()
        {
            // Adds half a quarter hour and then truncates to a whole quarter: 10:07 gives 10:00,
            // 10:08 gives 10:15, and exactly 10:07:30 rounds up to 10:15.
            long nQuarter = TimeSpan.FromMinutes(15).Ticks;
            return new DateTime((DateTime.UtcNow.Ticks + nQuarter / 2) / nQuarter * nQuarter, DateTimeKind.Utc);
        }

        #endregion Layout

        #region RSS

        public class Feed
        {
            public string Title { get; set; } = "";
            public string Provider { get; set; } = "";
            /// <summary>
            /// An image shown in place of the text when not empty.
            /// </summary>
            public string ImgSrc { get; set; } = "";
            public DateTime PubDate { get; set; } = DateTime.MinValue;
        }

        /// <summary>
        /// The first nCount items of the feed at sUrl, or null when it cannot be read.
        /// </summary>
        public static Feed[] LoadRSS(string sUrl, int nCount)
        {
            try
            {
                using HttpClient client = new HttpClient();
                // Uses the UserAgent built in OnStartup.
                client.DefaultRequestHeaders.Add("User-Agent", UserAgent);
                // Blocks until the download ends; running it through Task.Run keeps the awaits
                // inside GetStringAsync off the calling thread's context, so a call from the UI
                // thread does not deadlock.
                string sXml = Task.Run(() => client.GetStringAsync(sUrl)).GetAwaiter().GetResult();
                SyndicationFeed feed = SyndicationFeed.Load(XmlReader.Create(new StringReader(sXml)));
                // Every item carries the feed's own title as its provider.
                string sProvider = feed.Title == null ? "" : feed.Title.Text;
                // Takes only the first nCount items, or fewer if the feed is shorter; an item
                // without a publish date gets DateTime.MinValue.
                return feed.Items.Take(nCount).Select(item => new Feed
                {
                    Title = item.Title == null ? "" : item.Title.Text,
                    Provider = sProvider,
                    ImgSrc = ImageOf(item),
                    PubDate = item.PublishDate.UtcDateTime,
                }).ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, network or parse, is logged as an error and reported by returning
                // null rather than an empty array.
                Log("LoadRSS [" + sUrl + "] " + ex.ToString(), EventLogEntryType.Error);
            }
            return null;
        }

        // An image enclosure, else a media:content image, else "".
        private static string ImageOf(SyndicationItem item)
        {
            // An enclosure link counts only when its media type begins with image.
            SyndicationLink link = item.Links.FirstOrDefault(l => l.RelationshipType == "enclosure"
                && l.MediaType != null && l.MediaType.StartsWith("image"));
            if (link != null)
            {
                return link.Uri.ToString();
            }
            // Falls back to a content element in the media RSS namespace named here.
            SyndicationElementExtension content = item.ElementExtensions.FirstOrDefault(x => x.OuterName == "content"
                && x.OuterNamespace == "http://search.yahoo.com/mrss/");
            if (content != null)
            {
                XElement element = content.GetObject<XElement>();
                // A missing medium attribute counts as an image, but a url attribute is required.
                if (((string)element.Attribute("medium") ?? "image") == "image" && element.Attribute("url") != null)
                {
                    return (string)element.Attribute("url");
                }
            }
            return "";
        }

        #endregion RSS

        #region Weather

        /// <summary>
        /// dCelsius in the config's units, with nDecimals decimals, and the unit when bUnit is set.
        /// </summary>
        public static string Temperature(decimal dCelsius, int nDecimals, bool bUnit = false)
        {
            decimal dValue = dCelsius;
            string sUnit = "°C";
            // Any other unit value falls through to Celsius.
            switch (temperatureUnits)
            {
                case Config.TemperatureUnits.Fahrenheit:
                    dValue = Etc.CelsiusToFahrenheit(dCelsius);
                    sUnit = "°F";
                    break;
                case Config.TemperatureUnits.Kelvin:
                    // Example: 20 °C gives 293.15 K and, below, (20 + 273.15) × 9 / 5 = 527.67 °R.
                    dValue = dCelsius + 273.15m;
                    sUnit = "K";
                    break;
                case Config.TemperatureUnits.Rankine:
                    dValue = (dCelsius + 273.15m) * 9 / 5;
                    sUnit = "°R";
                    break;
            }
            // Math.Round on a decimal rounds halves to even, so 2.5 with 0 decimals gives "2"; the
            // F format then pads to exactly nDecimals places, so 21 with 1 decimal gives "21.0".
            string s = Math.Round(dValue, nDecimals).ToString("F" + nDecimals.ToString());
            return bUnit ? s + sUnit : s;
        }

        public static string Rainfall(decimal dMm)
        {
            if (rainfallUnits == Config.RainfallUnits.Inches)
            {
                // Example: 12.7 mm gives 0.5 in; the 0.## format drops trailing zeros, so 25.4 mm
                // gives "1 in".
                return Math.Round(dMm / 25.4m, 2).ToString("0.##") + " in";
            }
            // Example: 3.04 mm rounds to 3.0 and prints as "3 mm".
            return Math.Round(dMm, 1).ToString("0.#") + " mm";
        }

        /// <summary>
        /// Unknown or null language codes fall back to English; Snow follows the same rule.
        /// </summary>
        public static string Rain(string sLanguage)
        {
            switch (sLanguage)
            {
                case "el": return "Βροχή";
                case "fr": return "Pluie";
                case "it": return "Pioggia";
            }
            return "Rain";
        }

        public static string Snow(string sLanguage)
        {
            switch (sLanguage)
            {
                case "el": return "Χιόνι";
                case "fr": return "Neige";
                case "it": return "Neve";
            }
            return "Snow";
        }

        public static string DayOfTheWeek(string sLanguage, DateTime dt)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // An unknown language name makes GetCultureInfo throw CultureNotFoundException, which
            // is caught, and the current culture is kept.
            try
            {
                if (!string.IsNullOrEmpty(sLanguage))
                {
                    culture = CultureInfo.GetCultureInfo(sLanguage);
                }
            }
            catch (CultureNotFoundException)
            {
            }
            return culture.DateTimeFormat.GetDayName(dt.DayOfWeek);
        }

        public static string FormatCity(string sCity)
        {
            // Null becomes empty; for example " new york " gives "New York".
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase((sCity ?? "").Trim());
        }

        // OpenWeather icon codes are "01d" to "50n"; day and night share one picture.
        private static readonly string[] asWeatherCodes = { "01", "02", "03", "04", "09", "10", "11", "13", "50" };

        private static string WeatherCode(string sIconCode)
        {
            // Takes the first two characters and accepts them only if listed: "10n" gives "10",
            // while null, a one-character code or "05d" give "".
            string sCode = (sIconCode ?? "").Length >= 2 ? sIconCode.Substring(0, 2) : "";
            return asWeatherCodes.Contains(sCode) ? sCode : "";
        }

        public static string GetWeatherIcon(string sIconCode)
        {
            string sCode = WeatherCode(sIconCode);
            return sCode == "" ? "" : "weather-" + sCode + ".png";
        }

        public static string GetWeatherGif(string sIconCode)
        {
            string sCode = WeatherCode(sIconCode);
            return sCode == "" ? "" : "weather-" + sCode + ".gif";
        }

        /// <summary>
        /// The background file for the conditions, or "" for black.
        /// </summary>
        public static string GetWeatherBackground(string sIconCode)
        {
            // Listed codes share pictures: 02 to 04 use the clouds picture and 09 to 11 the rain
            // picture; an unknown code gives the empty string.
            switch (WeatherCode(sIconCode))
            {
                case "01": return "weather-clear.jpg";
                case "02":
                case "03":
                case "04": return "weather-clouds.jpg";
                case "09":
                case "10":
                case "11": return "weather-rain.jpg";
                case "13": return "weather-snow.jpg";
                case "50": return "weather-mist.jpg";
            }
            return "";
        }

        #endregion Weather
    }
}
