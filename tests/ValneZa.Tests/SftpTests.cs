/*
 * Exercises FTP.Get and SFTP's List, Get, Put and Delete against the local SFTP server on
 * 127.0.0.1. xUnit makes a new instance per test, so each test gets a fresh remote home and local
 * folder. Remote writes straight into the server's home and backdates files, so listing order and
 * age-based deletes can be checked. Dispose clears the static FtpBase.LogDelegate and deletes both
 * folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ValneZa.FtpLib2;
using Xunit;

namespace ValneZa.Tests
{
    [Collection("WorkingFolder")]
    public class SftpTests : IDisposable
    {
        private const string User = "ftptest";
        private readonly string sHome = SftpServer.Start(User);
        private readonly string sLocal = Directory.CreateTempSubdirectory("local-").FullName;
        private readonly List<string> log = new List<string>();

        public void Dispose()
        {
            FtpBase.LogDelegate = null;
            Directory.Delete(sHome, true);
            Directory.Delete(sLocal, true);
        }

        private static void AssertClosed(string sLocalFile)
        {
            // FileShare.None throws while any other handle is open, and FileMode.Open throws if
            // the file is absent, so this requires the file to exist and be released.
            using (new FileStream(sLocalFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        /// <summary>
        /// Header rows start with "sl"; column 2 is the remote address, where hex 0016 is port 22,
        /// and column 3 is the state, where 01 means established.
        /// </summary>
        private static int SessionsOpen()
        {
            // Established connections from this machine to an SSH port (.NET's sockets are IPv6).
            return File.ReadAllLines("/proc/net/tcp").Concat(File.ReadAllLines("/proc/net/tcp6"))
                .Where(s => !s.TrimStart().StartsWith("sl"))
                .Select(s => s.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Count(a => a[2].EndsWith(":0016") && a[3] == "01");
        }

        private void Remote(string sName, string sText, int nDaysOld)
        {
            string sPath = Path.Combine(sHome, sName);
            File.WriteAllText(sPath, sText);
            // The modification time is set nDaysOld days back, which drives both the listing order
            // and the deletes by age.
            File.SetLastWriteTimeUtc(sPath, DateTime.UtcNow.AddDays(-nDaysOld));
        }

        [Fact]
        public void FtpGetFetchesOneFileOverSftp()
        {
            Remote("clip1.moh", "media bytes", 0);
            string sLocalFile = Path.Combine(sLocal, "clip1.moh");
            List<string> logGiven = new List<string>();
            // A successful fetch must deliver the exact bytes and log nothing through the
            // delegate.
            Assert.True(FTP.Get("127.0.0.1", true, false, User, SftpServer.Password, "clip1.moh", sLocalFile,
                                (sEvent, type) => logGiven.Add(sEvent)));
            Assert.Equal("media bytes", File.ReadAllText(sLocalFile));
            Assert.Empty(logGiven);
        }

        [Fact]
        public void FtpGetWithAWrongPasswordFailsAndLogsThroughItsDelegate()
        {
            Remote("clip1.moh", "media bytes", 0);
            List<string> logGiven = new List<string>();
            Assert.False(FTP.Get("127.0.0.1", true, false, User, "wrong", "clip1.moh", Path.Combine(sLocal, "x"),
                                 (sEvent, type) => logGiven.Add(type + " " + sEvent)));
            // The delegate is expected to receive the failure with an Error type and the user@host
            // text.
            Assert.Contains(logGiven, s => s.StartsWith("Error SFTP::Get - Not connected to " + User + "@127.0.0.1"));
        }

        [Fact]
        public void ListGivesTheFolderOldestFirst()
        {
            Remote("new.moh", "n", 1);
            Remote("old.moh", "old", 3);
            // Files aged 3 and 1 days must list oldest first; size 3 is the length of "old", and a
            // null or empty fifth argument must give the same names.
            FtpDirList[] list = SFTP.List(0, 0, "127.0.0.1", User, SftpServer.Password, null, ".");
            FtpDirList[] files = list.Where(f => !f.IsDir).ToArray();
            Assert.Equal(new[] { "old.moh", "new.moh" }, files.Select(f => f.FileName));
            Assert.Equal(3, files[0].FileSize);
            Assert.StartsWith("-rw", files[0].Flags);
            Assert.Equal(list.Select(f => f.FileName), SFTP.List(0, 0, "127.0.0.1", User, SftpServer.Password, "", ".").Select(f => f.FileName));
        }

        [Fact]
        public void GetSeveralFetchesEachAndLogsTheMissingOne()
        {
            // The delegate is static, which is why Dispose resets it, so later tests do not log
            // into this list.
            FtpBase.LogDelegate = (sEvent, type) => log.Add(type + " " + sEvent);
            Remote("a.moh", "aaa", 0);
            Remote("b.moh", "bb", 0);
            FileGet[] files = new[] { "a.moh", "missing.moh", "b.moh" }
                .Select(s => new FileGet { sRemoteFilename = s, sLocalFilename = Path.Combine(sLocal, s) }).ToArray();
            SFTP.Get(0, 0, "127.0.0.1", User, SftpServer.Password, null, "", files);
            // The missing file is marked false without stopping b.moh; nTransferred is the 3 bytes
            // of "aaa".
            Assert.Equal(new[] { true, false, true }, files.Select(f => f.bTransferred));
            Assert.Equal(3, files[0].nTransferred);
            Assert.Equal("bb", File.ReadAllText(Path.Combine(sLocal, "b.moh")));
            Assert.Contains(log, s => s.StartsWith("Error SFTP::Get - Error getting [missing.moh]"));
            // The failed fetch is expected to leave missing.moh behind locally, closed.
            AssertClosed(Path.Combine(sLocal, "missing.moh"));
        }

        [Fact]
        public void GetForARoutedCompanyMarksOnlyTheFetchedFiles()
        {
            Remote("a.moh", "aaa", 0);
            FileGet[] files = new[] { "a.moh", "missing.moh" }
                .Select(s => new FileGet { sRemoteFilename = s, sLocalFilename = Path.Combine(sLocal, s) }).ToArray();
            // With 18 as the first argument, only the file that exists is expected to be marked,
            // with its 3 bytes.
            SFTP.Get(18, 0, "127.0.0.1", User, SftpServer.Password, null, "", files);
            Assert.Equal(new[] { true, false }, files.Select(f => f.bTransferred));
            Assert.Equal(3, files[0].nTransferred);
        }

        [Fact]
        public void PutUploadsAndDeleteRemovesByListAndByAge()
        {
            string sUpload = Path.Combine(sLocal, "up.txt");
            File.WriteAllText(sUpload, "up");
            Assert.True(SFTP.Put("127.0.0.1", User, SftpServer.Password, sUpload, "up.moh"));
            Assert.Equal("up", File.ReadAllText(Path.Combine(sHome, "up.moh")));
            // An upload into a remote folder that does not exist must fail and still release the
            // local file.
            Assert.False(SFTP.Put("127.0.0.1", User, SftpServer.Password, sUpload, "nofolder/up.moh"));
            AssertClosed(sUpload);

            FileDelete[] delete = new[] { new FileDelete { sRemoteFilename = "up.moh" } };
            // The ref-array overload removes up.moh; the single-name overload then fails on the
            // absent file and must not leave an extra established SSH connection.
            Assert.True(SFTP.Delete(0, 0, "127.0.0.1", User, SftpServer.Password, null, "", ref delete));
            Assert.False(File.Exists(Path.Combine(sHome, "up.moh")));
            int nSessions = SessionsOpen();
            Assert.False(SFTP.Delete(0, 0, "127.0.0.1", User, SftpServer.Password, null, "up.moh"));
            Assert.True(SessionsOpen() <= nSessions);

            Remote("old1.moh", "1", 10);
            Remote("old2.moh", "2", 9);
            Remote("recent.moh", "3", 1);
            // Files aged 10 and 9 days are removed and the 1-day-old one is kept, and the call
            // returns the count 2.
            Assert.Equal(2, SFTP.Delete(0, 0, "127.0.0.1", User, SftpServer.Password, null, ".", 5, -1));
            Assert.Equal(new[] { "recent.moh" }, Directory.GetFiles(sHome).Select(Path.GetFileName));
        }
    }
}
