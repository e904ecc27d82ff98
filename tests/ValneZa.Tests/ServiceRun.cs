using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using ValneZa.MediaCustomer;
using Xunit;

namespace ValneZa.Tests
{
    /// <summary>
    /// A data folder holding the sample valneza.config as the working directory, the API stand-in
    /// on loopback answering the given player config, and the SFTP stand-in serving the sample
    /// media to the sample player; Round starts a Worker as the host does and stops it once the
    /// test's condition holds.
    /// </summary>
    public sealed class ServiceRun : IDisposable
    {
        public static readonly string Sample = Path.Combine(SftpServer.RepoRoot, "stubs", "sample");
        public const string PlaSerial = "pla20260001";
        public const string ComSerial = "CS-20260001";
        public const string ComKey = "7KQ2M-9XWD4-HTM8P-LN3RV-B6YCE";
        public static readonly string PlayerConfig = File.ReadAllText(Path.Combine(Sample, "PlayerConfig.xml"));

        public readonly WorkingFolder Folder = new WorkingFolder();
        private readonly string sApiData = Directory.CreateTempSubdirectory("api-").FullName;
        private readonly string sSftpHome;
        private readonly WebApplication api;

        public ServiceRun(string sPlayerConfig = null)
        {
            File.Copy(Path.Combine(Sample, "valneza.config"), "valneza.config");
            File.WriteAllText(Path.Combine(sApiData, "PlayerConfig.xml"), sPlayerConfig ?? PlayerConfig);
            api = ApiServer.Build(new[] { "0", sApiData });
            api.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("VALNEZA_API_HOST", api.Urls.First());
            sSftpHome = SftpServer.Start(PlaSerial, "Sample-Pass-1");
            foreach (string sFile in Directory.GetFiles(Path.Combine(Sample, "media")))
                File.Copy(sFile, Path.Combine(sSftpHome, Path.GetFileName(sFile)));
        }

        public void Round(Func<bool> bDone)
        {
            Worker worker = new Worker();
            worker.StartAsync(CancellationToken.None).GetAwaiter().GetResult();
            DateTime dtGiveUp = DateTime.UtcNow.AddSeconds(60);
            while (!bDone() && DateTime.UtcNow < dtGiveUp)
                Thread.Sleep(100);
            // The round ends before the stop is seen.
            worker.StopAsync(CancellationToken.None).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The POSTs the API stand-in received so far: path and parsed body.
        /// </summary>
        public List<(string sPath, JsonElement body)> Requests()
        {
            string sLog = Path.Combine(sApiData, "requests.log");
            if (!File.Exists(sLog))
                return new List<(string, JsonElement)>();
            return File.ReadAllLines(sLog).Select(s => JsonDocument.Parse(s).RootElement)
                .Select(e => (e.GetProperty("path").GetString(), JsonDocument.Parse(e.GetProperty("body").GetString()).RootElement))
                .ToList();
        }

        public IEnumerable<int> Statuses()
        {
            return Requests().Where(r => r.sPath == "/api/media/SetPlayerStatus").Select(r => r.body.GetProperty("eventType").GetInt32());
        }

        public void Dispose()
        {
            api.StopAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("VALNEZA_API_HOST", null);
            Folder.Dispose();
            Directory.Delete(sApiData, true);
            Directory.Delete(sSftpHome, true);
        }
    }
}
