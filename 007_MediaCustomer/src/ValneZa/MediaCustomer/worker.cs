/*
 * Windows background service that loads the company and player identity from the ValneZa
 * configuration, then runs four check objects on a timer until the host stops it. The constructor
 * reads the config once and hands itself to each check, and the checks read the identity and host
 * back through the public properties. While any identity value is still empty, the loop re-reads
 * the config on each pass and waits 15 seconds between passes, then waits 60 seconds. Log writes
 * to the Windows event log and also posts errors to the server; SetPlayerStatus and
 * IsTheWebsiteOnline call the same server API.
 */
using System.Diagnostics;
using Lib = ValneZa.Lib;
using C = ValneZa.Configuration;
using System.Net;
using Newtonsoft.Json;
using API = ValneZa.API;
using Task = System.Threading.Tasks.Task;

namespace ValneZa.MediaCustomer
{
    /// <summary>
    /// Hosted service whose ExecuteAsync loop drives the heartbeat, media, backup and WebView2
    /// checks, and which also serves as their logging and server-reporting gateway.
    /// </summary>
    public class Worker : BackgroundService
    {
        private readonly CheckHeartbeat           heartbeat;
        private readonly CheckWebView2            webView2;
        private readonly CheckMedia               media;
        private readonly CheckBackup              backup;
        //
        public const     string ServiceName       = "ValneZa Media Customer";
        /// <summary>
        /// Delay in milliseconds between passes while the company serial, company key or player
        /// serial is still empty.
        /// </summary>
        private const    int    TimerInstall      = 15_000;
        /// <summary>
        /// Delay in milliseconds between passes once all three identity values are loaded.
        /// </summary>
        private const    int    TimerNormal       = 60_000;
        /// <summary>
        /// Default API base address, used by Host unless the environment variable overrides it.
        /// </summary>
        private const    string sHost             = "https://api.signage.example";

        //
        protected        string sComSerial            = "";
        /// <summary>
        /// Stay empty until LoadConfig reads a config file, and an empty value keeps the loop on
        /// the install timer.
        /// </summary>
        protected        string sComKey               = "";
        protected        string sPlaSerial            = "";
        //
        private          int    nTimer                = TimerInstall;
        /// <summary>
        /// Its Source is set to ServiceName in the constructor before the first Log call writes an
        /// entry.
        /// </summary>
        private readonly EventLog eventLog             = new EventLog();
        /// <summary>
        /// Static, so every Worker instance shares it; LoadConfig fills it from the config and
        /// stores the current time on first install.
        /// </summary>
        private static   DateTime dtCustomerInstallUTC = DateTime.MinValue;
        private static   DateTime dtCustomerStartUTC   = DateTime.MinValue;

        // ! Refer to EventType.cs !
        public enum EventType
        {
            // Player Media Events 18001-18999
            MediaPlayerEventPlayerBoot = 18001,
            /// <summary>
            /// Values follow on from 18001 in steps of one, so PlayerHalt is 18002 and
            /// PlayerSleeping is 18015; SetPlayerStatus sends the number as an int.
            /// </summary>
            MediaPlayerEventPlayerHalt,
            MediaPlayerEventPlayerStart,
            MediaPlayerEventPlayerStop,
            MediaPlayerEventPlayerIdle,             //  5 Saying "Keeping Alive"
            MediaPlayerEventAlbumStart,
            MediaPlayerEventAlbumFinish,
            MediaPlayerEventTrackStart,
            MediaPlayerEventTrackFinish,
            MediaPlayerEventConfigUpdate,           // 10
            MediaPlayerEventMediaUpdate,
            MediaPlayerEventPlayerUpdateError,
            MediaPlayerEventPlayerUpdateOk,
            MediaPlayerEventPlayerEventLog,
            MediaPlayerEventPlayerSleeping,         // 15
        }

        /// <summary>
        /// LoadConfig runs before the checks are built, so each check gets a Worker whose identity
        /// properties already hold whatever the config supplied. If anything throws, the error is
        /// logged and the remaining checks stay null, which ExecuteAsync tolerates through its null
        /// tests.
        /// </summary>
        public Worker()
        {
            try
            {
                this.eventLog.Source = ServiceName;
                Log("Starting...", EventLogEntryType.Information);
                //
                dtCustomerStartUTC = DateTime.UtcNow;
                //
                LoadConfig();
                //
                heartbeat = new CheckHeartbeat  (this);
                media     = new CheckMedia      (this);
                backup    = new CheckBackup     (this);
                webView2  = new CheckWebView2   (this);
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Each pass settles the delay first, then runs the checks in order. An exception stops the
        /// remaining checks for that pass but not the loop, and the delay still applies before the
        /// next pass.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Log("Started", EventLogEntryType.Information);
            //
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // If it's not yet installed, load config every 15s
                    if ((  String.IsNullOrEmpty(sComSerial)) 
                         || (String.IsNullOrEmpty(sComKey)) 
                         || (String.IsNullOrEmpty(sPlaSerial)))
                    {
                        LoadConfig();
                        nTimer = TimerInstall;
                    }
                    else
                    {
                        // On the poll timer
                        nTimer = TimerNormal;
                    }
                    //
                    if (heartbeat != null)
                    {
                        // The four checks run one after another on this loop, so a slow check
                        // delays the checks after it and the start of the next wait.
                        heartbeat.Go();
                    }
                    //
                    if (media != null)
                    {
                        media.Go();
                    }
                    //
                    if (backup != null)
                    {
                        backup.Go();
                    }
                    //
                    if (webView2 != null)
                    {
                        webView2.Go();
                    }
                }
                catch (Exception ex)
                {
                    Log( ex.ToString(), EventLogEntryType.Error );
                }

                // The stopping token cancels the wait itself, so shutdown does not have to sit out
                // a full 60 seconds.
                await Task.Delay( nTimer, stoppingToken );
            }
            Log("Stopping...", EventLogEntryType.Information);
        }

        /// <summary>
        /// Opens the config, copies the three identity strings and the install time, and closes it
        /// again. The inner catch means Close still runs when a property read throws. A failed Open
        /// only logs an error and leaves the previous values in place.
        /// </summary>
        void LoadConfig()
        {
            try
            {
                C::Config cConfig = new C::Config( new Lib::LogDelegate(this.Log) );
                if (cConfig.Open( false ))
                {
                    try
                    {
                        sComSerial              = cConfig.CompanySerial;
                        sComKey                 = cConfig.CompanyKey;
                        sPlaSerial              = cConfig.PlayerSerial;
                        dtCustomerInstallUTC    = cConfig.InstallUtcGet(true);
                        // A missing install time reads back as MinValue, so the first successful
                        // load stamps the current UTC time and writes it into the config for later
                        // runs.
                        if (dtCustomerInstallUTC == DateTime.MinValue)
                        {
                            dtCustomerInstallUTC = DateTime.UtcNow;
                            cConfig.InstallUtcSet(dtCustomerInstallUTC);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), EventLogEntryType.Error);
                    }
                    cConfig.Close();
                }
                else
                {
                    Log( "Failed to open valneza.config", EventLogEntryType.Error );
                }
            }
            catch (Exception ex)
            {
                Log( ex.ToString(), EventLogEntryType.Error );
            }
        }

        /// <summary>
        /// Local logging goes to Debug output and the event log, and its failures are ignored. The
        /// server post happens when bRemote is set or the entry is an Error, so an error is posted
        /// even when the two-argument overload passes false. It sends the current serials, which
        /// may still be empty.
        /// </summary>
        public void Log(string sEvent, EventLogEntryType type, bool bLocal = true, bool bRemote = false)
        {
            // LOCAL - EVENT LOG
            try
            {
                if (bLocal)
                {
                    Debug.WriteLine( sEvent );
                    if (eventLog != null)
                    {
                        eventLog.WriteEntry( sEvent, type );
                    }
                }
            }
            catch (Exception)
            {
                // Nothing we can really do
            }

            // REMOTE - SERVER LOG
            if ((bRemote == true) || (type == EventLogEntryType.Error))
            {
                try
                {
                    string       uri      = Host + "/api/log/Log";
                    API::Log     apiLog   = new API::Log();
                    apiLog.sEvent         = sEvent;
                    apiLog.type           = type;
                    apiLog.sComSerial     = sComSerial;
                    apiLog.sPlaSerial     = sPlaSerial;
                    //
                    using var wc = new WebClient();
                    string HtmlResult = wc.UploadString(uri, "POST", JsonConvert.SerializeObject(apiLog));
                }
                catch (Exception)
                {
                    // Don't log to remote - it would just create looping errors
                }
            }
        }

        /// <summary>
        /// Calls with exactly two arguments bind to this overload, which always logs locally and
        /// leaves the server post to the error rule.
        /// </summary>
        public void Log(string sEvent, EventLogEntryType type)
        {
            try
            {
                Log(sEvent, type, true, false);
            }
            catch (Exception)
            {
                // Nothing we can do
            }
        }

        // DateTime
        public DateTime StartUtc
        {
            get
            {
                return dtCustomerStartUTC;
            }
        }
        // Serial
        public string ComSerial
        {
            get
            {
                return sComSerial;
            }
        }
        // Key
        public string ComKey
        {
            get
            {
                return sComKey;
            }
        }
        // Serial
        public string PlaSerial
        {
            get
            {
                return sPlaSerial;
            }
        }
        // URL: the setting VALNEZA_API_HOST, when set, points the service at another host
        public string Host
        {
            get
            {
                // Read on every access, so a non-empty VALNEZA_API_HOST replaces the built-in host
                // for each request.
                string sSetting = Environment.GetEnvironmentVariable("VALNEZA_API_HOST");
                if (!String.IsNullOrEmpty(sSetting))
                {
                    return sSetting;
                }
                return sHost;
            }
        }

        // REPORT EVENTS
        public void SetPlayerStatus(EventType nEventValue, int nAlbumDbId = 0, int nWindowDbId = 0, int nTrackDbId = 0)
        {
            try
            {
                string               uri             = Host + "/api/media/SetPlayerStatus";
                API::PlayerStatus    apiPlayerStatus = new API::PlayerStatus();
                apiPlayerStatus.comSerial      = ComSerial;
                apiPlayerStatus.plaSerial      = PlaSerial;
                apiPlayerStatus.windowDbId     = nWindowDbId;
                apiPlayerStatus.albumDbId      = nAlbumDbId;
                apiPlayerStatus.trackDbId      = nTrackDbId;
                apiPlayerStatus.eventType      = (int) nEventValue;
                // Local time rather than UTC, unlike the other timestamps this class keeps.
                apiPlayerStatus.localDateTime  = DateTime.Now;
                //
                using var wc = new WebClient();
                string HtmlResult = wc.UploadString(uri, "POST", JsonConvert.SerializeObject(apiPlayerStatus));
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        // HEARTBEAT
        public bool IsTheWebsiteOnline(bool bGet)
        {
            try
            {
                if (!bGet)
                {
                    return true; // Attempt to always live and NEVER download online videos
                }
                //
                string sGetUtcTime = GetUtcTime();
                DateTime dtGetUtc = DateTime.MinValue;
                //
                if ((DateTime.TryParse(sGetUtcTime, out dtGetUtc)) 
                    && (dtGetUtc != DateTime.MinValue) )
                {
                    return true; // Alive
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }
            return false; // Dead
        }

        // UTC TIME FUNCTION
        string GetUtcTime()
        {
            try
            {
                // Runs the async request on a thread-pool task and blocks this thread until it
                // returns, so callers get a plain string.
                string sGetUtcTime = Task.Run(() => GetUtcTimeAsync(Host)).GetAwaiter().GetResult();
                return sGetUtcTime;
            }
            catch (Exception ex)
            {
                Log( ex.ToString(), EventLogEntryType.Error );
            }
            return "";
        }

        // UTC WEB ASYNC FUNCTION
        async Task<string> GetUtcTimeAsync(string sHost)
        {
            string sGetUtcTime = "";
            try
            {
                string                  uri                    = sHost + "/api/update/GetUtcTime";
                using System.Net.Http.HttpClient client         = new System.Net.Http.HttpClient();
                using System.Net.Http.HttpResponseMessage response = await client.GetAsync(uri);
                //
                sGetUtcTime                                     = await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
            }
            return sGetUtcTime;
        }

    } // Worker

} // Namespace
