/*
 * Every fifteen minutes reports this player to the server. Go throttles the calls. SendHeartbeat
 * reads the player volume from the local configuration, gathers network details, build versions
 * and uptime into a Heartbeat, and POSTs it as JSON to Host + "/api/update/Heartbeat".
 * SetLastHeartbeat then writes the local time into the configuration. Each step opens and closes
 * its own Config and logs exceptions to the Worker instead of throwing, so a failed send still
 * lets the heartbeat time be stored.
 */
using System;
using System.Net;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text.Json;
using Newtonsoft.Json;
using System.Reflection;
using System.IO;

namespace ValneZa.MediaCustomer
{
    class CheckHeartbeat : Check
    {
        DateTime dtLastHeartbeatUtc = DateTime.MinValue;

        readonly TimeSpan tsLastHeartbeat = new TimeSpan(0, 15, 0);

        public CheckHeartbeat(Worker parent) : base(parent)
        {
        }

        public void Go()
        {
            // The throttle uses UTC, and the MinValue start makes the first call send at once; the
            // stamp is taken before sending, so a failed send waits the full fifteen minutes.
            if (DateTime.UtcNow - this.dtLastHeartbeatUtc < tsLastHeartbeat) return;
            this.dtLastHeartbeatUtc = DateTime.UtcNow;

            SendHeartbeat();
            SetLastHeartbeat();
        }

        private void SendHeartbeat()
        {
            try
            {
                // Lets see if we can fetch the volume of the MediaPlayer.
                Int32 nVolume = 0;
                Configuration.Config plaConfig = new Configuration.Config(parent.Log);
                // If the configuration cannot be opened, the heartbeat reports volume 0; a failing
                // PlayerVolume read is logged and also leaves 0, and Close still runs.
                if (plaConfig.Open(false))
                {
                    try
                    {
                        nVolume = plaConfig.PlayerVolume;
                    }
                    catch (Exception ex)
                    {
                        parent.Log(ex.ToString(), EventLogEntryType.Error);
                    }
                    plaConfig.Close();
                }

                // API Heartbeat
                string sUrl = parent.Host + "/api/update/Heartbeat";

                string puredns1 = "";
                string puredns2 = "";
                Lib.Etc.GetDnsAddress(out puredns1, out puredns2);

                ValneZa.API.Heartbeat hb = new ValneZa.API.Heartbeat();
                hb.comSerial = parent.ComSerial;
                hb.serial = parent.PlaSerial;
                hb.type = "Pla";
                hb.ip = Lib.Etc.LocalIpAddress();
                hb.gateway = Lib.Etc.GetDefaultGateway();
                hb.dns1 = puredns1;
                hb.dns2 = puredns2;
                hb.mac = Lib.Etc.MacAddress();
                hb.hostname = Environment.MachineName;
                hb.buildVersionCustomer = GetApplicationVersion();
                // Player and watchdog versions come from the FileVersion of those executables in
                // FullPathToExe2; a missing file or any error gives an empty string.
                hb.buildVersionPlayer = GetApplicationVersion(Path.Combine(Configuration.Config.FullPathToExe2, "MediaPlayer.exe"));
                hb.buildVersionWatchdog = GetApplicationVersion(Path.Combine(Configuration.Config.FullPathToExe2, "MediaWatchdog.exe"));
                hb.volume = nVolume;
                hb.uname = Environment.OSVersion.VersionString;
                // Uptime is whole seconds since the Worker's StartUtc, cut off by the cast; for
                // example 2 h 30 min 10.7 s gives 9010.
                TimeSpan ts = DateTime.UtcNow - parent.StartUtc;
                hb.uptime = (int)ts.TotalSeconds;

                NameValueCollection outgoingQueryString = new NameValueCollection();
                using WebClient webClient = new WebClient();
                string json = webClient.UploadString(sUrl, "POST", JsonConvert.SerializeObject(hb));

                // Reached only if UploadString returned without throwing; the response body is not
                // read.
                parent.SetPlayerStatus(Worker.EventType.MediaPlayerEventTrackStart, 0, 0, 0);
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Stores local time (DateTime.Now), not UTC, and runs even when the send failed; nothing
        /// is written if the configuration cannot be opened.
        /// </summary>
        private void SetLastHeartbeat()
        {
            Configuration.Config plaConfig = new Configuration.Config(parent.Log);
            if (plaConfig.Open(false))
            {
                try
                {
                    plaConfig.Heartbeat = DateTime.Now;
                }
                catch (Exception ex)
                {
                    parent.Log(ex.ToString(), EventLogEntryType.Error);
                }
                plaConfig.Close();
            }
        }


        private string GetApplicationVersion()
        {
            try
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                if (executingAssembly != null)
                {
                    var ver = executingAssembly.GetName().Version;
                    string sVer = "";
                    if (ver != null)
                    {
                        sVer = ver.ToString();
                        return sVer;
                    }
                }
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
            return "";
        }

        private string GetApplicationVersion(string sPathToExe)
        {
            try
            {
                if (File.Exists(sPathToExe))
                {
                    FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(sPathToExe);
                    if (fileVersionInfo != null && fileVersionInfo.FileVersion != null)
                        return fileVersionInfo.FileVersion;
                }
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
            return "";
        }
    }
}
