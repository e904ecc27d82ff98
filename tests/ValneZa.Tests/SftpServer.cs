/*
 * Finds the repository root and runs the SFTP server script under bash for a user, a password and
 * a new temp home folder. It returns that home so tests can seed or inspect remote files.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ValneZa.Tests
{
    /// <summary>
    /// Starts the SFTP stand-in (stubs/sftp/start.sh) for a user whose home is a new temp folder.
    /// </summary>
    public static class SftpServer
    {
        public const string Password = "Secret1";

        public static string RepoRoot
        {
            get
            {
                // Climbs from the test binaries until ValneZa.sln is found; with no such folder
                // above, Parent reaches null and the next FullName throws.
                DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "ValneZa.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string Start(string sUser, string sPassword = Password)
        {
            string sHome = Directory.CreateTempSubdirectory(sUser + "-").FullName;
            ProcessStartInfo info = new ProcessStartInfo("bash") { RedirectStandardError = true };
            foreach (string s in new[] { Path.Combine(RepoRoot, "stubs", "sftp", "start.sh"), sUser, sPassword, sHome })
                info.ArgumentList.Add(s);
            using Process process = Process.Start(info);
            // stderr is read to the end before WaitForExit so the script cannot block on a full
            // pipe; on a nonzero exit, that text becomes the assertion message.
            string sError = process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, sError);
            return sHome;
        }
    }
}
