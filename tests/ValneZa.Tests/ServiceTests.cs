/*
 * Runs the Worker end to end in a fresh working folder that ServiceRun sets up with a local HTTP
 * API and SFTP server, then checks what one round leaves behind. Each test builds its own
 * ServiceRun and calls Round with a condition on the POSTed requests or on files. It then asserts
 * on those requests, the files in the folder and config values read back through ReadConfig. The
 * WorkingFolder collection runs these tests one at a time because they share the process working
 * directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using ValneZa.Configuration;
using ValneZa.MediaCustomer;
using Xunit;

namespace ValneZa.Tests
{
    [Collection("WorkingFolder")]
    public class ServiceTests
    {
        /// <summary>
        /// Opens a separate Config, asserts that the open succeeded, and closes it even when read
        /// throws, so it is closed again before the next Worker or read.
        /// </summary>
        private static T ReadConfig<T>(Func<Config, T> read)
        {
            Config cfg = new Config(null);
            Assert.True(cfg.Open());
            try { return read(cfg); } finally { cfg.Close(); }
        }

        [Fact]
        public void StartLoadsTheConfigAndStampsTheInstallTimeOnce()
        {
            using ServiceRun run = new ServiceRun();
            // Only constructing a Worker, without starting it, is expected to load the three
            // serials from the copied sample config and to write InstallUtc within the last
            // minute.
            Worker worker = new Worker();
            Assert.Equal(ServiceRun.ComSerial, worker.ComSerial);
            Assert.Equal(ServiceRun.ComKey, worker.ComKey);
            Assert.Equal(ServiceRun.PlaSerial, worker.PlaSerial);
            DateTime dtInstall = DateTime.Parse(ReadConfig(cfg => cfg.GetString("Company", "InstallUtc")));
            Assert.InRange(dtInstall, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);

            // A second Worker must leave the stored InstallUtc unchanged, so the stamp is written
            // only once.
            new Worker();
            Assert.Equal(dtInstall, DateTime.Parse(ReadConfig(cfg => cfg.GetString("Company", "InstallUtc"))));
        }

        [Fact]
        public void HeartbeatPostsTheSerialsThenItsStatusAndNotesTheTime()
        {
            using ServiceRun run = new ServiceRun();
            // The round stops once status 18008 is posted; it must be the first status and must
            // follow a Heartbeat POST that carries both serials and the type "Pla".
            run.Round(() => run.Statuses().Contains(18008));
            JsonElement heartbeat = run.Requests().First(r => r.sPath == "/api/update/Heartbeat").body;
            Assert.Equal(ServiceRun.ComSerial, heartbeat.GetProperty("comSerial").GetString());
            Assert.Equal(ServiceRun.PlaSerial, heartbeat.GetProperty("serial").GetString());
            Assert.Equal("Pla", heartbeat.GetProperty("type").GetString());
            Assert.Equal(18008, run.Statuses().First());
            // LastHeartbeat is compared with local time, unlike InstallUtc, which is checked
            // against UTC.
            DateTime dtHeartbeat = DateTime.Parse(ReadConfig(cfg => cfg.GetString("UpdateSet", "LastHeartbeat")));
            Assert.InRange(dtHeartbeat, DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void MediaSyncFetchesAndDecryptsTheMediaSavesThePlaylistAndPrunes()
        {
            using ServiceRun run = new ServiceRun();
            // stale.png is seeded so the prune step has a file that is not in the playlist to
            // remove.
            Directory.CreateDirectory("uploads");
            File.WriteAllText("uploads/stale.png", "old");
            run.Round(() => run.Requests().Any(r => r.sPath == "/api/media/UpdatePlayerMedia"));

            byte[] abPhoto = File.ReadAllBytes("uploads/photo1.png");
            // The PNG signature and the RIFF header show that the fetched media was decrypted; the
            // .moh itself is expected to stay in uploads beside the decrypted file.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, abPhoto.Take(4));
            Assert.Equal("RIFF", File.ReadAllText("uploads/chime1.wav").Substring(0, 4));
            Assert.Equal(10856, new FileInfo("uploads/photo1.moh").Length);
            Assert.False(File.Exists("uploads/stale.png"));
            // The player config from the API is expected to leave valneza.config.update, its
            // password and its two tracks in the config.
            Assert.True(File.Exists("valneza.config.update"));
            Assert.Equal("Sample-Pass-1", ReadConfig(cfg => cfg.Password));
            Assert.Equal(2, ReadConfig(cfg => cfg.PlayerTracks().Length));
            // After the heartbeat status, exactly 18010 and then 18013 must be posted, in that
            // order.
            Assert.Equal(new[] { 18010, 18013 }, run.Statuses().Where(n => n != 18008));
            JsonElement media = run.Requests().Last(r => r.sPath == "/api/media/UpdatePlayerMedia").body;
            Assert.Equal(ServiceRun.PlaSerial, media.GetProperty("plaSerial").GetString());
            // The names are sorted before comparing, so the order of the report is not asserted.
            Assert.Equal(new[] { "chime1", "photo1" },
                media.GetProperty("playerMediaData").EnumerateArray().Select(d => d.GetProperty("Media").GetString()).OrderBy(s => s));
        }

        [Fact]
        public void AnErrorReachesTheRemoteLog()
        {
            using ServiceRun run = new ServiceRun(ServiceRun.PlayerConfig.Replace("Sample-Pass-1", "wrong-pass"));
            string sExpected = "SFTP::Get - Not connected to " + ServiceRun.PlaSerial + "@127.0.0.1";
            run.Round(() => run.Requests().Any(r => r.sPath == "/api/log/Log" && r.body.GetProperty("sEvent").GetString() == sExpected));
            JsonElement log = run.Requests().First(r => r.sPath == "/api/log/Log" && r.body.GetProperty("sEvent").GetString() == sExpected).body;
            Assert.Equal(1, log.GetProperty("type").GetInt32());
            Assert.Equal(ServiceRun.ComSerial, log.GetProperty("sComSerial").GetString());
            Assert.Equal(ServiceRun.PlaSerial, log.GetProperty("sPlaSerial").GetString());
            Assert.False(File.Exists("uploads/photo1.png"));
        }

        [Fact]
        public void BackupCopiesTheConfigAsItStandsAfterTheRound()
        {
            using ServiceRun run = new ServiceRun();
            // The round waits until the backup names photo1.moh, so the copy must be taken after
            // the playlist was saved.
            run.Round(() => File.Exists("valneza.config.bak") && File.ReadAllText("valneza.config.bak").Contains("photo1.moh"));
            Assert.Equal(File.ReadAllText("valneza.config"), File.ReadAllText("valneza.config.bak"));
        }

        [Fact]
        public void WebView2CleanEmptiesTheCacheFolder()
        {
            using ServiceRun run = new ServiceRun();
            // A nested folder and a top-level file are seeded; enumerating webview2cache would
            // throw if the folder itself were removed, so only its contents must go.
            Directory.CreateDirectory("webview2cache/EBWebView/Default");
            File.WriteAllText("webview2cache/EBWebView/Default/Cookies", "c");
            File.WriteAllText("webview2cache/Local State", "s");
            run.Round(() => !Directory.EnumerateFileSystemEntries("webview2cache").Any());
            Assert.Empty(Directory.EnumerateFileSystemEntries("webview2cache"));
        }

        [Fact]
        public void APlayerConfigNotWrappedInPlaNGivesUpdateErrorAndChangesNothing()
        {
            using ServiceRun run = new ServiceRun("<html><body>Offline</body></html>");
            run.Round(() => run.Statuses().Contains(18012));
            Assert.Equal(new[] { 18008, 18012 }, run.Statuses());
            Assert.False(File.Exists("valneza.config.update"));
            Assert.Empty(Directory.GetFiles("uploads"));
            Assert.Equal("", ReadConfig(cfg => cfg.Password));
        }
    }
}
