/*
 * Keeps the player's playlist and media folder in step with the server every five minutes. Go
 * fetches the player configuration, and ParsePlayerConfig keeps its file list, FTP server,
 * password and download window in fields. AddToDownloadList marks which files are already on disk,
 * and Download fetches, stores and decrypts the rest. When the fetched configuration differs from
 * the last one applied, it is written into the local configuration, an update file is rewritten,
 * and RefreshPlaDir deletes media no longer listed and reports the kept ones to the server. Go
 * catches everything, so no exception reaches the Worker.
 */
using System.Collections.Specialized;
using System;
using System.Net.Http;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.Json;
using Newtonsoft.Json;
using static ValneZa.Configuration.Config;
using System.Reflection.Metadata;

namespace ValneZa.MediaCustomer
{
    class CheckMedia : Check
    {
        DateTime dtLastMediaUtc = DateTime.MinValue;
        
        readonly TimeSpan tsLastMedia = new TimeSpan(0, 5, 0);
        
        /// <summary>
        /// Pla1 content last applied, or read from the saved configuration on the first pass; each
        /// fetch is compared with it to decide whether the configuration must be written.
        /// </summary>
        string sPlayerConfig = "";
        
        /// <summary>
        /// Download window from the last parsed configuration; null lets downloads run at any time.
        /// </summary>
        Configuration.PlayerOnOffTimes downloadTimes;
        
        /// <summary>
        /// File list from the last parsed configuration; AddToDownloadList and Download set its
        /// bDownloaded and bDownloading flags.
        /// </summary>
        Configuration.PlayerFile[] files;
        
        string sMediaFtpServer = "";

        /// <summary>
        /// FTP password from the configuration, used with PlaSerial as the user name against
        /// sMediaFtpServer.
        /// </summary>
        string sPassword = "";

        /// <summary>
        /// Makes the first pass seed sPlayerConfig from the saved configuration, so a server
        /// configuration equal to the saved one is not written again after the service starts.
        /// </summary>
        bool bFirst = true;

        public CheckMedia(Worker parent) : base(parent)
        {
        }

        public void Go()
        {
            // Runs at most every five minutes; the stamp is set before the work, so a failing pass
            // is not retried sooner.
            if (DateTime.UtcNow - dtLastMediaUtc < tsLastMedia) return;
            dtLastMediaUtc = DateTime.UtcNow;

            try
            {
                // Both folders are created if missing, because downloads land in FullPathTmp and
                // are then moved into FullPathMedia.
                if (!Directory.Exists(Configuration.Config.FullPathMedia))
                    Directory.CreateDirectory(Configuration.Config.FullPathMedia);
                if (!Directory.Exists(Configuration.Config.FullPathTmp))
                    Directory.CreateDirectory(Configuration.Config.FullPathTmp);

                if (bFirst)
                {
                    sPlayerConfig = GetCurrentPlaylist();

                    bFirst = false;
                }

                string sNewPlayerConfig = GetPlayerConfig(parent.ComSerial, parent.PlaSerial);
                // The fetch returns an empty string on any failure or invalid response, so text
                // that is empty once the <PlaN> wrapper is removed is reported as an update error,
                // and the pass ends before anything is parsed or downloaded; sTemp is also the
                // form compared with, and stored in, sPlayerConfig.
                string sTemp = sNewPlayerConfig.Replace("<PlaN>", "").Replace("</PlaN>", "");
                if (sTemp == "")
                {
                    parent.SetPlayerStatus(Worker.EventType.MediaPlayerEventPlayerUpdateError, 0, 0, 0);
                    return;
                }

                ParsePlayerConfig(sNewPlayerConfig);
                parent.SetPlayerStatus(Worker.EventType.MediaPlayerEventConfigUpdate, 0, 0, 0);

                // The presence check and downloads run on every pass that has a parsed
                // configuration, not only when it changed, so files missing or altered on disk are
                // fetched again.
                AddToDownloadList();

                Download();

                // Create a backup in case a download has failed.
                Configuration.Config plaConfig = new Configuration.Config(parent.Log);
                // The backup runs before the comparison, so it happens on unchanged passes too.
                Configuration.Config.ConfigState configState = plaConfig.BackupConfig(Configuration.Config.ConfigType.Pla);

                // Same as the last applied content: only the OK status is sent, and nothing is
                // written, signalled or cleaned up.
                if (sTemp == sPlayerConfig)
                {
                    parent.SetPlayerStatus(Worker.EventType.MediaPlayerEventPlayerUpdateOk, 0, 0, 0);
                    return;
                }

                // A config that could not be written is not taken as applied, so the next pass
                // writes it again.
                if (!CopyPlayerConfigToValneZaConfig(sNewPlayerConfig))
                {
                    parent.SetPlayerStatus(Worker.EventType.MediaPlayerEventPlayerUpdateError, 0, 0, 0);
                    return;
                }

                sPlayerConfig = sTemp;

                parent.SetPlayerStatus(Worker.EventType.MediaPlayerEventPlayerUpdateOk, 0, 0, 0);

                // The update file is written before RefreshPlaDir, which reads the file list back
                // from the saved configuration, not from the fetched text.
                SignalUpdatedPlayList();

                RefreshPlaDir();
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Replace renames every "PlaN" in the text, tags included, to "Pla1", so LoadXml reads it
        /// under that name; "&lt;PlaN&gt;...&lt;/PlaN&gt;" becomes "&lt;Pla1&gt;...&lt;/Pla1&gt;".
        /// If a step throws, fields not yet assigned keep their values from the previous pass.
        /// </summary>
        private void ParsePlayerConfig(string sNewPlayerConfig)
        {
            try
            {
                sNewPlayerConfig = sNewPlayerConfig.Replace("PlaN", "Pla1");

                Configuration.Config plaConfig = new Configuration.Config(parent.Log);
                plaConfig.LoadXml(sNewPlayerConfig);

                files = plaConfig.PlayerFiles();
                this.sPassword = plaConfig.Password;
                this.sMediaFtpServer = plaConfig.MediaFtpServer;
                downloadTimes = plaConfig.PlayerDownloadTimes();
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Decides for each file whether it is present: the decrypted sPlay file must exist, then
        /// the encrypted sFile copy, and the copy's size and local creation time must equal nSize
        /// and dt from the configuration.
        /// </summary>
        private void AddToDownloadList()
        {
            try
            {
                if (files == null) return;

                for (int i = 0; i < files.Length; i++)
                {
                    Configuration.PlayerFile pf = files[i];

                    if (!string.IsNullOrEmpty(pf.sPlay))
                    {
                        string sToDownload = Path.Combine(Configuration.Config.FullPathMedia, pf.sPlay);
                        if (!File.Exists(sToDownload))
                        {
                            pf.bDownloaded = false;
                            continue;
                        }

                        string sFilename = Path.Combine(Configuration.Config.FullPathMedia, pf.sFile);
                        // A missing encrypted copy is downloaded again, and the other files are
                        // still checked.
                        if (!File.Exists(sFilename))
                        {
                            pf.bDownloaded = false;
                            continue;
                        }
                        long nSize = new FileInfo(sFilename).Length;
                        DateTime dt = File.GetCreationTime(sFilename);
                        DateTime dtUtc = File.GetCreationTimeUtc(sFilename);

                        // Download stamps a fetched copy's creation time with pf.dt, which lets
                        // this test pass on later passes; for example a copy of 1048576 bytes
                        // created at dt is marked downloaded, while 1048577 bytes or another time
                        // marks it for download.
                        if (pf.nSize == nSize && pf.dt == dt)
                            pf.bDownloaded = true;
                        else
                            pf.bDownloaded = false;
                    }
                    else
                    {
                        // Entries with an empty sPlay are only logged, and their bDownloaded flag
                        // is left as it was.
                        parent.Log("AddToDownloadList Empty file name sFile[" + pf.sFile + "] nSize[" + pf.nSize.ToString() + "] dt[" + pf.dt.ToString("yyyy-MM-dd HH:mm:ss") + "]", EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                parent.Log("AddToDownloadList " + ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Strips the &lt;PlaN&gt; wrapper, puts the rest in place of the saved Pla1 section
        /// through ReplacePla1 and returns what Save returns; the result is false when the
        /// configuration cannot be opened or any step throws, and Close runs once Open has
        /// succeeded.
        /// </summary>
        private bool CopyPlayerConfigToValneZaConfig(string sPlayerConfig)
        {
            bool bSaved = false;
            try
            {
                Configuration.Config plaConfig = new Configuration.Config(parent.Log);
                if (plaConfig.Open(false))
                {
                    try
                    {
                        sPlayerConfig = sPlayerConfig.Replace("<PlaN>", "");
                        sPlayerConfig = sPlayerConfig.Replace("</PlaN>", "");
                        plaConfig.ReplacePla1(sPlayerConfig);
                        bSaved = plaConfig.Save();
                    }
                    catch (Exception ex)
                    {
                        parent.Log(ex.ToString(), EventLogEntryType.Error);
                    }
                    plaConfig.Close();
                }
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
            return bSaved;
        }

        /// <summary>
        /// Returns the saved Pla1 content, or an empty string when the configuration cannot be
        /// opened or reading fails; an empty result means the first fetched configuration is always
        /// written.
        /// </summary>
        private string GetCurrentPlaylist()
        {
            try
            {
                string sPlaylist = "";
                Configuration.Config plaConfig = new Configuration.Config(parent.Log);
                if (plaConfig.Open(false))
                {
                    try
                    {
                        sPlaylist = plaConfig.GetPla1();
                    }
                    catch (Exception ex)
                    {
                        parent.Log(ex.ToString(), EventLogEntryType.Error);
                    }
                    plaConfig.Close();
                }
                return sPlaylist;
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
            return "";
        }

        /// <summary>
        /// Runs the async fetch on a thread-pool thread and blocks until it finishes, so Go stays
        /// synchronous; exceptions are logged and give an empty string, which Go reports as an
        /// update error.
        /// </summary>
        private string GetPlayerConfig(string sComSerial, string sPlaSerial)
        {
            try
            {
                string sReturnValue =
                        Task.Run(() => this.GetPlayerConfigAsync(parent.Host, sComSerial, sPlaSerial)).GetAwaiter().GetResult();

                return sReturnValue;
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
            return "";
        }

        private async Task<string> GetPlayerConfigAsync(string sHost, string sComSerial, string sPlaSerial)
        {
            string sReturnValue = "";
            try
            {
                string url = sHost + "/api/media/GetPlayerConfig";
                url = url + "?comSerial=" + sComSerial;
                url = url + "&plaSerial=" + sPlaSerial;
                // lastUpdateUtc always carries DateTime.MinValue, formatted as "0001-01-01
                // 00:00:00".
                url = url + "&lastUpdateUtc=" + DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss");

                using var httpClient = new HttpClient();
                var response = await httpClient.GetAsync(url);
                string result = await response.Content.ReadAsStringAsync();
                result = result.Trim();
                // A body that is not wrapped in <PlaN>...</PlaN> after trimming, or that contains
                // any of the case-sensitive markers below, becomes an empty string; the HTTP
                // status code itself is not checked.
                if (!result.StartsWith(@"<PlaN>") || !result.EndsWith(@"</PlaN>"))
                    result = "";

                if (result.Contains("DOCTYPE") || result.Contains("Runtime error") || result.Contains("Offline") || 
                    result.Contains("<body") || result.Contains("<div") || result.Contains("<script"))
                {
                    result = "";
                }
                sReturnValue = result;
            }
            catch (Exception)
            {
                // Network or read failures are not logged here; they also give an empty string.
                sReturnValue = "";
            }
            return sReturnValue;
        }

        private void Download()
        {
            if (files == null) return;

            try
            {
                Boolean bDownload = false;
                // With no window parsed, downloads may run at any time; otherwise IsOnNow decides,
                // and outside the window the whole pass downloads nothing.
                if (this.downloadTimes == null)
                {
                    bDownload = true;
                }
                else
                {
                    bDownload = this.downloadTimes.IsOnNow();
                }

                if (!bDownload)
                {
                    return;
                }

                // Only one download attempt per file at a time.
                for (int i = 0; i < files.Length; i++)
                {
                    Configuration.PlayerFile pf = files[i];
                    // Files are fetched one after another on this thread, so one pass lasts as
                    // long as all its downloads.
                    if (!pf.bDownloaded && !pf.bDownloading)
                    {
                        this.parent.Log("Download [" + pf.sFile + "] download required", EventLogEntryType.Information);
                        Download(pf);
                    }
                }

            }
            catch (Exception ex)
            {
                this.parent.Log("Download.1. " + ex.ToString(), EventLogEntryType.Error);
            }
        }

        
        /// <summary>
        /// Fetches one encrypted file by FTP into the temp folder, moves it into the media folder,
        /// stamps it with pf.dt and writes its decrypted form under sPlay.
        /// </summary>
        private void Download(Configuration.PlayerFile pf)
        {
            try
            {
                string sFileName = Path.GetFileNameWithoutExtension(pf.sFile);
                // Names ending in "-th" before the extension, such as "clip-th.moh", are never
                // downloaded, and their flags are not changed.
                if (sFileName.EndsWith("-th"))
                {
                    return;
                }

                string server = parent.PlaSerial; 
                string sMediaFile = pf.sFile;
                // CombineInFolder throws if a name from the server resolves outside the folder;
                // the catch below logs it, and the file is skipped for this pass.
                string sTemp = CombineInFolder(Configuration.Config.FullPathTmp, pf.sFile);
                string sDestination = CombineInFolder(Configuration.Config.FullPathMedia, pf.sFile);

                // A temp file left from an earlier attempt is removed before the FTP download
                // writes to that path.
                if (File.Exists(sTemp))
                    File.Delete(sTemp);

                FtpLib2.FTP ftp = new FtpLib2.FTP();
                // Logs in to sMediaFtpServer with PlaSerial as the user and the configured
                // password, and reads sFile into sTemp.
                bool bOk = FtpLib2.FTP.Get(sMediaFtpServer, true, false, server, this.sPassword, sMediaFile, sTemp, parent.Log);

                parent.Log("Download [" + pf.sFile + "] b[" + bOk.ToString() + "]", EventLogEntryType.Information);

                pf.bDownloading = bOk;
                if (bOk)
                {
                    if (File.Exists(sDestination))
                        File.Delete(sDestination);
                    // The move happens only after a successful download, so a failed attempt
                    // leaves the existing copy in the media folder untouched.
                    File.Move(sTemp, sDestination);
                    // All three timestamps are set to pf.dt, so AddToDownloadList's creation-time
                    // test matches this copy later.
                    File.SetCreationTime(sDestination, pf.dt);
                    File.SetLastWriteTime(sDestination, pf.dt);
                    File.SetLastAccessTime(sDestination, pf.dt);

                    string sMedia = CombineInFolder(Configuration.Config.FullPathMedia, pf.sPlay);
                    if (File.Exists(sMedia))
                        File.Delete(sMedia);

                    string password = parent.ComKey;
                    Lib.CryptMoh crypt = new Lib.CryptMoh();
                    byte[] cipherTextBytes = File.ReadAllBytes(sDestination);
                    byte[] plainTextBytes = null;
                    // Decrypts with the Worker's ComKey; the plain bytes are written under sPlay
                    // only when Decrypt returns true with data, otherwise sPlay stays missing,
                    // which AddToDownloadList counts as not downloaded.
                    if (crypt.Decrypt(password, cipherTextBytes, ref plainTextBytes, false))
                    {
                        if (plainTextBytes != null)
                            File.WriteAllBytes(sMedia, plainTextBytes);
                    }
                    pf.bDownloaded = true;
                }
            }
            catch (Exception ex)
            {
                parent.Log("Download.2 pf.sPlay[" + pf.sPlay + "]" + ex.ToString(), EventLogEntryType.Error);
                parent.Log("Download.2 pf.sFile[" + pf.sFile + "]" + ex.ToString(), EventLogEntryType.Error);
                parent.Log("Download.2 pf.nSize[" + pf.nSize.ToString() + "]" + ex.ToString(), EventLogEntryType.Error);
                parent.Log("Download.2 pf.dt[" + pf.dt.ToString("yyyy-MM-dd HH:mm:ss") + ex.ToString(), EventLogEntryType.Error);
                parent.Log("Download.2 " + ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Combines folder and name, and throws IOException unless the full resolved path lies
        /// inside the folder, compared case-insensitively; an empty folder means the current
        /// directory. For example folder C:\Media with name ..\x.moh resolves to C:\x.moh and
        /// throws, and a rooted name such as D:\x.moh replaces the folder in Path.Combine and
        /// throws as well.
        /// </summary>
        private static string CombineInFolder(string sFolder, string sName)
        {
            string sPath = Path.Combine(sFolder, sName);
            string sFullFolder = Path.GetFullPath(string.IsNullOrEmpty(sFolder) ? "." : sFolder);
            // The trailing separator keeps a sibling path such as C:\MediaOld\a.moh from passing
            // as inside C:\Media.
            if (!Path.EndsInDirectorySeparator(sFullFolder))
                sFullFolder += Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(sPath).StartsWith(sFullFolder, StringComparison.OrdinalIgnoreCase))
                throw new IOException("File name [" + sName + "] is not inside folder [" + sFolder + "]");
            return sPath;
        }

        /// <summary>
        /// Overwrites valneza.config.update in FullPathToData2 with the current UTC time as text;
        /// failures are only logged, and the configuration already saved stays in place.
        /// </summary>
        private void SignalUpdatedPlayList()
        {
            try
            {
                string sConfigUpdate = Path.Combine(Configuration.Config.FullPathToData2, "valneza.config.update");
                File.WriteAllText(sConfigUpdate, DateTime.UtcNow.ToString());
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Reads the needed files from the saved //Pla1 section, deletes media-folder files that
        /// are not listed or are older than their listed dt, and POSTs the remaining .moh files to
        /// Host + "/api/media/UpdatePlayerMedia", logging the reply. If the saved list cannot be
        /// read, nothing is deleted or sent.
        /// </summary>
        private void RefreshPlaDir()
        {
            try
            {
                // Check for unused media and send them to the API.
                try
                {
                    Configuration.PlayerFile[] needFiles = null;
                    Configuration.Config plaConfig = new Configuration.Config(parent.Log);

                    if (plaConfig.Open(false))
                    {
                        try
                        {
                            needFiles = plaConfig.ParseFiles("//Pla1");
                        }
                        catch (Exception ex)
                        {
                            parent.Log(ex.ToString(), EventLogEntryType.Error);
                        }
                        plaConfig.Close();
                    }

                    if (needFiles != null)
                    {
                        List<ValneZa.API.PlayerMediaData> listPlayerMediaData = new List<API.PlayerMediaData>();

                        string sDir = Configuration.Config.FullPathMedia;
                        // Only the top level of the media folder is scanned.
                        string[] files = System.IO.Directory.GetFiles(sDir);
                        if (files != null)
                        {
                            for (int i = 0; i < files.Length; i++)
                            {
                                string sPathFilename = files[i];
                                string sFilename = Path.GetFileName(files[i]);
                                // Files prefixed "ValneZa-" are never deleted or reported.
                                if (sFilename.StartsWith("ValneZa-"))
                                    continue; // Skip
                                if (sFilename == "." || sFilename == "..")
                                    continue; // Skip

                                Configuration.PlayerFile foundPlayerFile = null;
                                // Names are compared without extensions, so both clip.moh and
                                // clip.mp4 count as needed when the list holds clip.moh.
                                bool bNeedIt = DoWeNeedTheFile(needFiles, sFilename, out foundPlayerFile);

                                if (bNeedIt)
                                {
                                    FileInfo fi = new FileInfo(sPathFilename);
                                    if (foundPlayerFile != null)
                                    {
                                        // A copy created before the listed dt counts as outdated
                                        // and is deleted below; for example a file created at
                                        // 10:00 when dt is 12:00 on the same day.
                                        if (fi.CreationTime < foundPlayerFile.dt)
                                            bNeedIt = false;
                                    }

                                    if (bNeedIt)
                                    {
                                        // Only files with the exact lower-case extension .moh are
                                        // reported, once per base name, with their local creation
                                        // time and their length cast to int.
                                        if (Path.GetExtension(sPathFilename) == ".moh")
                                        {
                                            string sFile_without_moh = Path.GetFileNameWithoutExtension(sPathFilename);

                                            if (!DoWeHaveData(listPlayerMediaData, sFile_without_moh))
                                            {
                                                ValneZa.API.PlayerMediaData data = new API.PlayerMediaData();
                                                data.Media = sFile_without_moh;
                                                data.Timestamp = fi.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                                                data.Size = (int)fi.Length;

                                                listPlayerMediaData.Add(data);
                                            }
                                        }
                                    }
                                }

                                // A failed delete is logged for that file, and the scan goes on.
                                if (!bNeedIt)
                                {
                                    try
                                    {
                                        File.Delete(sPathFilename);
                                    }
                                    catch (Exception ex)
                                    {
                                        this.parent.Log(ex.ToString(), EventLogEntryType.Error);
                                    }
                                }
                            }

                            // Send the media list to the policeman.
                            string sUrl = this.parent.Host + "/api/media/UpdatePlayerMedia";

                            ValneZa.API.PlayerMedia pla = new ValneZa.API.PlayerMedia();
                            pla.comSerial = parent.ComSerial;
                            pla.plaSerial = this.parent.PlaSerial;
                            // The list is sent even when it is empty.
                            pla.playerMediaData = listPlayerMediaData.ToArray();    

                            NameValueCollection outgoingQueryString = new NameValueCollection();
                            using WebClient webClient = new WebClient();
                            string json = webClient.UploadString(sUrl, "POST", JsonConvert.SerializeObject(pla));

                            parent.Log(json, EventLogEntryType.Information);
                        }
                    }
                }
                catch (Exception ex)
                {
                    parent.Log(ex.ToString(), EventLogEntryType.Error);
                }
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Returns true when a listed sFile has the same name without extension (case-sensitive),
        /// with found set to that entry; a null list or an exception also returns true with found
        /// null, so such files are kept.
        /// </summary>
        private bool DoWeNeedTheFile(Configuration.PlayerFile[] need, string sFile, out Configuration.PlayerFile found)
        {
            found = null;
            try
            {
                if (need == null) return true;

                string file1 = Path.GetFileNameWithoutExtension(sFile);
                for (int i = 0; i < need.Length; i++)
                {
                    string file2 = Path.GetFileNameWithoutExtension(need[i].sFile);
                    if (file2 == file1)
                    {
                        found = need[i];
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
            return true;
        }

        /// <summary>
        /// Linear search by Media name that keeps duplicate base names out of the upload list; a
        /// null list or an exception returns false.
        /// </summary>
        private bool DoWeHaveData(List<ValneZa.API.PlayerMediaData> mediaData, string sFileName)
        {
            try
            {
                if (mediaData == null) return false;
                for (int i = 0; i < mediaData.Count; i++)
                {
                    if (mediaData[i].Media == sFileName)
                        return true;
                }
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
            return false;
        }
    }
}
