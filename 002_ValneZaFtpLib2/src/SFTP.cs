/*
 * Wraps SSH.NET's SftpClient in static calls that list, download, upload and delete files on an
 * SFTP server, opening a fresh session for every call. Login uses the private key text when one is
 * given and the password otherwise; the download and delete methods retry once with
 * keyboard-interactive login when the first connect throws and a password is present. Company ids
 * accepted by UseNewCalls send List, the FileGet[] Get and the single-path Delete to their 2
 * variants, which wrap more steps in try blocks and dispose the client. Most failures are written
 * through Log with the caller's company and pbu ids and reported as return values, empty arrays or
 * FileGet flags rather than exceptions; there is no shared state, so calls need no particular
 * order.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Renci.SshNet;
using Renci.SshNet.Common;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using Renci.SshNet.Sftp;

namespace ValneZa.FtpLib2
{
    /// <summary>
    /// Holds only static methods, so callers pass server, user and credentials on every call and no
    /// connection survives from one call to the next. Public methods build their own SftpClient and
    /// choose key or password login the same way. Log is the shared sink for failures, tagged with
    /// the company and pbu ids the caller passes.
    /// </summary>
    public class SFTP : FtpBase
    {
        /// <summary>
        /// Lists one remote folder. Only the company ids accepted by UseNewCalls go to List2.
        /// Entries are returned oldest first by LastWriteTime. A null or empty key selects password
        /// login. If the connection fails, an empty array is returned, never null.
        /// </summary>
        public static FtpDirList[] List(int nComId, int nPbuId, string sServer, string sUsername, string sPassword,
                                        string sPrivateSSHKey, string sPath)
        {
            // The List2 route can return null when an exception reaches its outer catch, whereas
            // the code below returns an array on every path.
            if (UseNewCalls(nComId))
                return List2(nComId, nPbuId, sServer, sUsername, sPassword, sPrivateSSHKey, sPath);

            // Untyped buffer for the entries, converted to a typed FtpDirList[] only after the
            // session has ended.
            var arFiles = new ArrayList();

            var sTmpRsa = (string) null;
            SftpClient oSFTP = null;
            // The key text itself, not a file path, is parsed by LoadPrivateKey; if parsing
            // throws, the client stays null and the failure is logged in the catch below.
            if (sPrivateSSHKey != null && sPrivateSSHKey != "")
            {
                try
                {
                    oSFTP = new SftpClient(sServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                }
                catch (Exception ex)
                {
                    Log(
                        "SFTP::List - Error creating temporary RSA key file - " + ex,
                        EventLogEntryType.Error, nComId, nPbuId);
                }
            }
            else
                oSFTP = new SftpClient(sServer, sUsername, sPassword);

            try
            {
                // With a null client from a failed key load, this call throws as well, so both
                // failures end in the logged catch and then in the not-connected branch.
                oSFTP.Connect();
            }
            catch (Exception ex)
            {
                Log(
                    "SFTP::List - Error connecting to " + sUsername + "@" + sServer + " - " + ex,
                    EventLogEntryType.Error, nComId, nPbuId);
            }
            // List makes only one connection attempt with the chosen credentials; there is no
            // keyboard-interactive retry as in Get and Delete.
            if (oSFTP == null || !oSFTP.IsConnected)
            {
                Log("SFTP::List - Not connected to " + sUsername + "@" + sServer,
                    EventLogEntryType.Error, nComId, nPbuId);
                if (sTmpRsa != null)
                {
                    try
                    {
                        File.Delete(sTmpRsa);
                    }
                    catch (Exception ex)
                    {
                        Log("SFTP::List - Error deleting SSH key file " + sTmpRsa + " - " + ex,
                            EventLogEntryType.Warning, nComId, nPbuId);
                    }
                }
                // A connection failure gives a zero-length array, which a caller cannot tell apart
                // from an empty folder by the result alone.
                return new FtpDirList[0];
            }

            try
            {
                // ListDirectory is called first and OrderBy then sorts its whole sequence, oldest
                // LastWriteTime first, when the foreach starts. The listing holds whatever entries
                // the server returns, directories among them, and IsDir tells them apart.
                var files = oSFTP.ListDirectory(sPath).OrderBy(file => file.LastWriteTime);

                foreach (SftpFile file in files)
                {
                    var oDir = new FtpDirList();
                    oDir.FileName = file.Name;
                    oDir.FileSize = file.Length;
                    oDir.IsDir = file.IsDirectory;
                    // CreateTime is filled from LastWriteTime, the modification time the server
                    // reports; no separate creation time is read.
                    oDir.CreateTime = file.LastWriteTime;
                    // Flags gets a ten-character permission string such as drwxr-xr-x built by
                    // AttrbutesToString.
                    oDir.Flags = AttrbutesToString(file.Attributes);
                    arFiles.Add(oDir);
                }
            }
            catch (Exception ex)
            {
                Log(
                    "SFTP::List - Error listing files on " + sUsername + "@" + sServer + "/" + sPath +
                    " - " + ex, EventLogEntryType.Error, nComId, nPbuId);
                // Clearing drops the entries added before the failure, so a listing error yields
                // an empty array rather than a partial one.
                arFiles.Clear();
            }

            // Reached after both a successful and a failed listing, because the listing error is
            // caught above. The client is disconnected here but not disposed, unlike in List2.
            oSFTP.Disconnect();

            if (sTmpRsa != null)
            {
                try
                {
                    File.Delete(sTmpRsa);
                }
                catch (Exception ex)
                {
                    Log("SFTP::List - Error deleting SSH key file " + sTmpRsa + " - " + ex,
                        EventLogEntryType.Warning, nComId, nPbuId);
                }
            }

            // ToArray with the element type produces a FtpDirList[]; an empty buffer gives a
            // zero-length array.
            return (FtpDirList[]) arFiles.ToArray(typeof (FtpDirList));
        }

        /// <summary>
        /// Performs the same oldest-first listing as List, but with connect, list, disconnect and
        /// dispose all inside one outer try, and it disposes the client after use. It returns the
        /// entries, or an empty array when the key could not be parsed, the client did not connect
        /// or the listing failed. Null comes back only when an exception escapes to the outer
        /// catch, such as one thrown by Disconnect or Dispose.
        /// </summary>
        public static FtpDirList[] List2(int nComId, int nPbuId, string sServer, string sUsername, string sPassword,
                                         string sPrivateSSHKey, string sPath)
        {
            try
            {
                var arFiles = new ArrayList();

                var sTmpRsa = (string) null;
                SftpClient oSFTP = null;
                if (sPrivateSSHKey != null && sPrivateSSHKey != "")
                {
                    try
                    {
                        oSFTP = new SftpClient(sServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                    }
                    catch (Exception ex)
                    {
                        Log("SFTP::List2 - 1 Error creating temporary RSA key file - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }
                }
                else
                    oSFTP = new SftpClient(sServer, sUsername, sPassword);

                // A failed key load leaves the client null; this block is then skipped and an
                // empty array is returned without any connection attempt.
                if (oSFTP != null)
                {
                    try
                    {
                        oSFTP.Connect();
                        // If IsConnected is false after Connect returns, nothing is listed and
                        // nothing is logged, so the result is simply empty.
                        if (oSFTP.IsConnected)
                        {
                            try
                            {
                                var files = oSFTP.ListDirectory(sPath).OrderBy(file => file.LastWriteTime);

                                if (files != null)
                                {
                                    foreach (SftpFile file in files)
                                    {
                                        var oDir = new FtpDirList();
                                        oDir.FileName = file.Name;
                                        oDir.FileSize = file.Length;
                                        oDir.IsDir = file.IsDirectory;
                                        oDir.CreateTime = file.LastWriteTime;
                                        oDir.Flags = AttrbutesToString(file.Attributes);
                                        arFiles.Add(oDir);
                                    }
                                    files = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log(
                                    "SFTP::List2 - 2 Error listing files on " + sUsername + "@" + sServer +
                                    "/" + sPath + " - " + ex, EventLogEntryType.Error, nComId, nPbuId);
                                arFiles.Clear();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches connect errors and anything else thrown in the block outside the
                        // inner listing try; the message names only the server.
                        Log("SFTP::List2 - 3 sServer[" + sServer + "] " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }

                    // Runs after success and after a caught connect or listing error. If
                    // Disconnect or Dispose throws, control jumps to the outer catch, the
                    // collected entries are discarded and null is returned.
                    oSFTP.Disconnect();

                    oSFTP.Dispose();
                    oSFTP = null;
                }

                if (sTmpRsa != null)
                {
                    try
                    {
                        File.Delete(sTmpRsa);
                    }
                    catch (Exception ex)
                    {
                        Log(
                            "SFTP::List2 - 4 Error deleting SSH key file " + sTmpRsa + " - " + ex,
                            EventLogEntryType.Warning, nComId, nPbuId);
                    }
                }

                return (FtpDirList[]) arFiles.ToArray(typeof (FtpDirList));
            }
            catch (Exception ex)
            {
                Log("SFTP::List2 - 5 " + ex, EventLogEntryType.Error, nComId, nPbuId);
            }
            // Only the outer catch reaches this line, so callers of List2 must handle null as well
            // as an empty array.
            return null;
        }

        /// <summary>
        /// Lists at most nFirst entries of one folder, and returns null only from the outer catch,
        /// as List2 does. Take is applied to the server's own order before any sorting, so with
        /// bOrderWriteTime set only those first entries are sorted by LastWriteTime. For example,
        /// with nFirst 2 and a server order of c, a, b, the result is c and a ordered by time, and
        /// b is never seen. Without the flag, server order is kept. An nFirst of zero or less gives
        /// an empty array.
        /// </summary>
        public static FtpDirList[] List2First(int nComId, int nPbuId, string sServer, string sUsername, string sPassword,
                                              string sPrivateSSHKey, string sPath, int nFirst,
                                              bool bOrderWriteTime = false)
        {
            try
            {
                var arFiles = new ArrayList();
                var sTmpRsa = (string) null;
                SftpClient oSFTP = null;
                if (sPrivateSSHKey != null && sPrivateSSHKey != "")
                {
                    try
                    {
                        oSFTP = new SftpClient(sServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                    }
                    catch (Exception ex)
                    {
                        Log("SFTP::List2First - 1 Error creating temporary RSA key file - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }
                }
                else
                    oSFTP = new SftpClient(sServer, sUsername, sPassword);

                if (oSFTP != null)
                {
                    try
                    {
                        oSFTP.Connect();
                        if (oSFTP.IsConnected)
                        {
                            try
                            {
                                // Declared as IEnumerable so that both branches, the plain Take
                                // and the ordered one, fit one variable.
                                IEnumerable<ISftpFile> files = null;

                                if (bOrderWriteTime)
                                    files = oSFTP.ListDirectory(sPath).Take(nFirst).OrderBy(file => file.LastWriteTime);
                                else
                                    files = oSFTP.ListDirectory(sPath).Take(nFirst);
                                if (files != null)
                                {
                                    foreach (SftpFile file in files)
                                    {
                                        var oDir = new FtpDirList();
                                        oDir.FileName = file.Name;
                                        oDir.FileSize = file.Length;
                                        oDir.IsDir = file.IsDirectory;
                                        oDir.CreateTime = file.LastWriteTime;
                                        oDir.Flags = AttrbutesToString(file.Attributes);
                                        arFiles.Add(oDir);
                                    }
                                    files = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Log(
                                    "SFTP::List2First - 2 Error listing files on " + sUsername + "@" + sServer +
                                    "/" + sPath + " - " + ex, EventLogEntryType.Error, nComId, nPbuId);
                                arFiles.Clear();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("SFTP::List2First - 3 sServer[" + sServer + "] " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }

                    // As in List2, an exception from Disconnect or Dispose discards the entries
                    // and returns null through the outer catch.
                    oSFTP.Disconnect();

                    oSFTP.Dispose();
                    oSFTP = null;
                }

                if (sTmpRsa != null)
                {
                    try
                    {
                        File.Delete(sTmpRsa);
                    }
                    catch (Exception ex)
                    {
                        Log(
                            "SFTP::List2First - 4 Error deleting SSH key file " + sTmpRsa + " - " + ex,
                            EventLogEntryType.Warning, nComId, nPbuId);
                    }
                }

                return (FtpDirList[]) arFiles.ToArray(typeof (FtpDirList));
            }
            catch (Exception ex)
            {
                Log("SFTP::List2First - 5 " + ex, EventLogEntryType.Error, nComId, nPbuId);
            }
            return null;
        }

        /// <summary>
        /// Builds a ten-character Unix-style mode string: a type mark, then read, write and execute
        /// for owner, group and others, with a dash for each flag that is not set. A directory with
        /// owner rwx and group and others r-x gives drwxr-xr-x. A plain file readable and writable
        /// only by its owner gives -rw-------. Only directories get a type letter; every other
        /// entry starts with a dash.
        /// </summary>
        private static string AttrbutesToString(SftpFileAttributes attr)
        {
            string s = "";
            s += attr.IsDirectory ? "d" : "-";
            s += attr.OwnerCanRead ? "r" : "-";
            s += attr.OwnerCanWrite ? "w" : "-";
            s += attr.OwnerCanExecute ? "x" : "-";
            s += attr.GroupCanRead ? "r" : "-";
            s += attr.GroupCanWrite ? "w" : "-";
            s += attr.GroupCanExecute ? "x" : "-";
            s += attr.OthersCanRead ? "r" : "-";
            s += attr.OthersCanWrite ? "w" : "-";
            s += attr.OthersCanExecute ? "x" : "-";
            return s;
        }

        /// <summary>
        /// Takes the key text itself, not a file name. The text is encoded as UTF-8 into a memory
        /// stream and parsed by PrivateKeyFile, and the stream is disposed when the using block
        /// ends, after the constructor has read it. No passphrase is passed. Parse errors propagate
        /// to the callers, which log them and leave their client null.
        /// </summary>
        private static PrivateKeyFile LoadPrivateKey(string sPrivateSSHKey)
        {
            using (var oKey = new MemoryStream(Encoding.UTF8.GetBytes(sPrivateSSHKey)))
                return new PrivateKeyFile(oKey);
        }


        /// <summary>
        /// Downloads one remote file to a local path and returns true only when the local file
        /// opened and DownloadFile returned without an exception. Connection failures return false
        /// before the local file is touched. A non-empty sRemoteDir is joined to sRemoteFile with a
        /// slash, so in and a.txt become in/a.txt. An empty sRemoteDir uses sRemoteFile as given.
        /// </summary>
        public static bool Get(int nComId, int nPbuId, string sServer,
                               string sUsername, string sPassword,
                               string sPrivateSSHKey, string sRemoteDir, string sRemoteFile,
                               string sLocalFile)
        {
            bool bRet = true;

            var sTmpRsa = (string) null;
            SftpClient oSFTP = null;
            // Null and empty key both select password login here, as in List.
            if (sPrivateSSHKey != null && sPrivateSSHKey != "")
            {
                try
                {
                    oSFTP = new SftpClient(sServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                }
                catch (Exception ex)
                {
                    Log("SFTP::Get - Error creating temporary RSA key file - " + ex,
                        EventLogEntryType.Error, nComId, nPbuId);
                }
            }
            else
                oSFTP = new SftpClient(sServer, sUsername, sPassword);

            // At this point only a failed key load can leave the client null; the method then
            // returns false without trying to connect.
            if (oSFTP == null)
            {
                Log("SFTP::Get - Error initialising SFTP client - ",
                    EventLogEntryType.Error, nComId, nPbuId);
                return false;
            }

            try
            {
                // The first attempt uses the credentials chosen above. If it throws and a password
                // exists, the catch rebuilds the client for keyboard-interactive login. With no
                // password, the exception is dropped here and the IsConnected check below reports
                // the failure.
                oSFTP.Connect();
            }
            catch
            {
                if (sPassword != null && sPassword != "")
                {
                    // The first client never connected, because Connect threw; it is disconnected
                    // and dropped before a new one replaces it. The first attempt's exception is
                    // not logged, only the second attempt's.
                    oSFTP.Disconnect();
                    oSFTP = null;
                    // A failed key login also reaches this point when a password was passed, so
                    // giving both a key and a password results in a key attempt followed by a
                    // keyboard-interactive attempt.
                    var keyInteractive = new KeyboardInteractiveAuthenticationMethod(sUsername);
                    // The handler fills every prompt whose text contains Password:, ignoring case,
                    // with sPassword. Any other prompt is left without a response, so a second
                    // question in the same exchange gets no answer.
                    keyInteractive.AuthenticationPrompt +=
                        (object o, AuthenticationPromptEventArgs e) =>
                        {
                            foreach (AuthenticationPrompt prompt in e.Prompts)
                            {
                                if (prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) !=
                                    -1)
                                    prompt.Response = sPassword;
                            }
                        };
                    // ConnectionInfo carries only the keyboard-interactive method, so the second
                    // attempt does not repeat the plain password or the key method.
                    oSFTP = new SftpClient(new ConnectionInfo(sServer, sUsername, keyInteractive));
                    try
                    {
                        oSFTP.Connect();
                    }
                    catch (Exception ex)
                    {
                        Log(
                            "SFTP::Get - Error connecting to " + sUsername + "@" + sServer + " - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }
                }
            }

            // Covers a null client and a second attempt that failed or was never made because the
            // password was empty; the method gives up here without touching the local file.
            if (oSFTP == null || !oSFTP.IsConnected)
            {
                Log("SFTP::Get - Not connected to " + sUsername + "@" + sServer,
                    EventLogEntryType.Error, nComId, nPbuId);
                return false;
            }

            try
            {
                // FileMode.Create creates the file or truncates an existing one before the
                // download starts, so a failed download leaves an empty or partial local file
                // behind while the method returns false.
                var oFile = new FileStream(sLocalFile, FileMode.Create);

                if (oFile != null)
                {
                    try
                    {
                        // Only an empty string counts as no folder here, and the slash is always
                        // inserted. This overload does not trim the folder or check for a trailing
                        // slash, unlike the FileGet[] Get.
                        if (sRemoteDir != "")
                            oSFTP.DownloadFile(sRemoteDir + "/" + sRemoteFile, oFile);
                        else
                            oSFTP.DownloadFile(sRemoteFile, oFile);
                    }
                    catch (Exception ex)
                    {
                        Log(
                            "SFTP::Get - Error downloading " + sRemoteFile + " from " + sUsername + "@" + sServer +
                            " - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                        // A download error still falls through to closing the stream and
                        // disconnecting; only the return value records it.
                        bRet = false;
                    }
                    // Close and Dispose run after both success and a caught download error, so the
                    // local handle is released before the session ends.
                    oFile.Close();
                    oFile.Dispose();
                    oFile = null;
                }
            }
            catch (Exception ex)
            {
                Log("SFTP::Get - Error opening " + sLocalFile + " - " + ex,
                    EventLogEntryType.Error, nComId, nPbuId);
                // Reached when the local file cannot be opened, for example because its folder is
                // missing or it cannot be written; the remote file is then never read.
                bRet = false;
            }

            // Disconnect sits outside any try, so an exception from it leaves the method instead
            // of returning bRet.
            oSFTP.Disconnect();

            if (sTmpRsa != null)
            {
                try
                {
                    File.Delete(sTmpRsa);
                }
                catch (Exception ex)
                {
                    Log(
                        "SFTP::Get - Error deleting SSH key file " + sUsername + ".rsa.tmp - " + ex,
                        EventLogEntryType.Warning, nComId, nPbuId);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Downloads a batch of files over one connection and fills in bTransferred and
        /// nTransferred on each FileGet whose download succeeds. A failure on one file is logged
        /// and the loop moves on, so the caller checks bTransferred per entry; the method returns
        /// nothing. Entries are not reset first, so an entry that fails keeps whatever values it
        /// arrived with.
        /// </summary>
        public static void Get(int nComId, int nPbuId, string sServer,
                               string sUsername, string sPassword,
                               string sPrivateSSHKey, string sRemoteDir, FileGet[] aFileGet)
        {
            // Get2 builds remote paths without trimming or checking for a trailing slash, so the
            // same sRemoteDir can give different paths on the two routes.
            if (UseNewCalls(nComId))
            {
                Get2(nComId, nPbuId, sServer, sUsername, sPassword, sPrivateSSHKey, sRemoteDir, aFileGet);
                return;
            }

            var sTmpRsa = (string) null;
            SftpClient oSFTP = null;
            if (sPrivateSSHKey != null && sPrivateSSHKey != "")
            {
                try
                {
                    oSFTP = new SftpClient(sServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                }
                catch (Exception ex)
                {
                    Log("SFTP::Get - Error creating temporary RSA key file - " + ex,
                        EventLogEntryType.Error, nComId, nPbuId);
                }
            }
            else
                oSFTP = new SftpClient(sServer, sUsername, sPassword);

            // As in the single-file Get, a null client here means the key could not be parsed; no
            // entry is marked and nothing is downloaded.
            if (oSFTP == null)
            {
                Log("SFTP::Get - Error initialising SFTP client - ",
                    EventLogEntryType.Error, nComId, nPbuId);
                return;
            }

            // Uses the same two-stage login as the single-file Get: when Connect throws and the
            // password is non-empty, the connection is retried once with keyboard-interactive
            // login.
            try
            {
                oSFTP.Connect();
            }
            catch
            {
                if (sPassword != null && sPassword != "")
                {
                    oSFTP.Disconnect();
                    oSFTP = null;
                    var keyInteractive = new KeyboardInteractiveAuthenticationMethod(sUsername);
                    keyInteractive.AuthenticationPrompt +=
                        (object o, AuthenticationPromptEventArgs e) =>
                        {
                            foreach (AuthenticationPrompt prompt in e.Prompts)
                            {
                                if (prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) !=
                                    -1)
                                    prompt.Response = sPassword;
                            }
                        };
                    oSFTP = new SftpClient(new ConnectionInfo(sServer, sUsername, keyInteractive));
                    try
                    {
                        oSFTP.Connect();
                    }
                    catch (Exception ex)
                    {
                        Log("SFTP::Get - Error connecting to " + sUsername + "@" + sServer + " - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }
                }
            }

            if (oSFTP == null || !oSFTP.IsConnected)
            {
                Log("SFTP::Get - Not connected to " + sUsername + "@" + sServer,
                    EventLogEntryType.Error, nComId, nPbuId);
                return;
            }

            try
            {
                // Files are fetched in array order over the same session; a failure on one file
                // does not close the connection for the rest.
                for (int n = 0; n < aFileGet.Length; ++n)
                {
                    // Starts empty so the log line below can still be built when the error comes
                    // from opening the local file, before the remote path is known.
                    string sFile = "";
                    try
                    {
                        // The using declaration disposes the stream when the try block ends,
                        // including when DownloadFile throws, so no local handle stays open into
                        // the next iteration. FileMode.Create truncates an existing local file
                        // first.
                        using var fileDest = new FileStream(aFileGet[n].sLocalFilename, FileMode.Create);

                        // The folder is trimmed and given a trailing slash only when one is
                        // missing: out, out/ and " out " all give out/x.csv for x.csv. A folder
                        // made only of spaces counts as no folder.
                        if (sRemoteDir.Trim() != "")
                        {
                            sFile = sRemoteDir.Trim();
                            if (!sFile.EndsWith("/"))
                                sFile += "/";
                            sFile += aFileGet[n].sRemoteFilename;
                        }
                        else
                            sFile = aFileGet[n].sRemoteFilename;

                        oSFTP.DownloadFile(sFile, fileDest);
                        // The local stream's length after the download is taken as the transferred
                        // byte count. It is read before Close because Length needs an open stream.
                        aFileGet[n].nTransferred = fileDest.Length;
                        fileDest.Close();
                        // Set last, so bTransferred is true only after the download and the Close
                        // have both returned.
                        aFileGet[n].bTransferred = true;
                    }
                    catch (Exception ex)
                    {
                        Log(
                            "SFTP::Get - Error getting [" + sFile + "] from [" + sUsername + "@" + sServer +
                            "] to [" + aFileGet[n].sLocalFilename + "] nTransferred[" +
                            aFileGet[n].nTransferred.ToString() + "] nOffset[" +
                            aFileGet[n].nOffset.ToString() + "] " + ex, EventLogEntryType.Error, nComId, nPbuId);
                    }
                }

                // The catch below also receives errors thrown by the loop outside the per-file
                // try, such as reading Length of a null aFileGet; in that case Disconnect is
                // skipped.
                oSFTP.Disconnect();
            }
            catch (Exception ex)
            {
                Log(
                    "SFTP::Get - Error disconnecting from " + sUsername + "@" + sServer + " - " + ex,
                    EventLogEntryType.Error, nComId, nPbuId);
            }

            if (sTmpRsa != null)
            {
                try
                {
                    File.Delete(sTmpRsa);
                }
                catch (Exception ex)
                {
                    Log(
                        "SFTP::Get - Error deleting SSH key file " + sUsername + ".rsa.tmp - " + ex,
                        EventLogEntryType.Warning, nComId, nPbuId);
                }
            }
        }

        /// <summary>
        /// Batch download used for the UseNewCalls company ids; results go into the same FileGet
        /// fields as Get. Every stage has its own try, and two outer layers catch everything else,
        /// so nothing is thrown to the caller. Whenever a client was built, it is disconnected and
        /// disposed, even after a failed connect.
        /// </summary>
        public static void Get2(int nComId, int nPbuId, string sServer,
                                string sUsername, string sPassword,
                                string sPrivateSSHKey, string sRemoteDir, FileGet[] aFileGet)
        {
            try
            {
                var sTmpRsa = (string) null;

                try
                {
                    SftpClient oSFTP = null;
                    if (sPrivateSSHKey != null && sPrivateSSHKey != "")
                    {
                        try
                        {
                            oSFTP = new SftpClient(sServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                        }
                        catch (Exception ex)
                        {
                            Log("SFTP::Get2 - 1 Error creating temporary RSA key file - " + ex,
                                EventLogEntryType.Error, nComId, nPbuId);
                        }
                    }
                    else
                        oSFTP = new SftpClient(sServer, sUsername, sPassword);

                    // Like Get, this returns without marking any entry when the key could not be
                    // parsed.
                    if (oSFTP == null)
                    {
                        Log("SFTP::Get2 - 2 Error initialising SFTP client - ",
                            EventLogEntryType.Error, nComId, nPbuId);
                        return;
                    }

                    // Uses the same connect-then-keyboard-interactive fallback as Get. With an
                    // empty password the first exception is dropped, and the not-connected branch
                    // below logs the failure instead.
                    try
                    {
                        oSFTP.Connect();
                    }
                    catch
                    {
                        if (sPassword != null && sPassword != "")
                        {
                            oSFTP.Disconnect();
                            oSFTP = null;
                            var keyInteractive = new KeyboardInteractiveAuthenticationMethod(sUsername);
                            keyInteractive.AuthenticationPrompt +=
                                (object o, AuthenticationPromptEventArgs e) =>
                                {
                                    foreach (AuthenticationPrompt prompt in e.Prompts)
                                    {
                                        if (
                                            prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) !=
                                            -1)
                                            prompt.Response = sPassword;
                                    }
                                };
                            oSFTP = new SftpClient(new ConnectionInfo(sServer, sUsername, keyInteractive));
                            try
                            {
                                oSFTP.Connect();
                            }
                            catch (Exception ex)
                            {
                                Log("SFTP::Get2 - 3 Error connecting to " + sUsername + "@" + sServer + " - " + ex,
                                    EventLogEntryType.Error, nComId, nPbuId);
                            }
                        }
                    }

                    // A client that exists but did not connect gets the 7 log line and is still
                    // disconnected and disposed below.
                    if (oSFTP != null)
                    {
                        if (oSFTP.IsConnected)
                        {
                            try
                            {
                                for (int n = 0; n < aFileGet.Length; ++n)
                                {
                                    try
                                    {
                                        // FileMode.Create truncates the local file before the
                                        // download. A failure to open the file for one entry is
                                        // caught by the 5 handler, and the loop moves on.
                                        var fileDest = new FileStream(
                                            aFileGet[n].sLocalFilename, FileMode.Create);

                                        if (fileDest != null)
                                        {
                                            try
                                            {
                                                // An empty sRemoteDir means the remote name is used
                                                // as given. Otherwise one slash is inserted, without
                                                // checking for one already there.
                                                if (sRemoteDir != "")
                                                    oSFTP.DownloadFile(
                                                        sRemoteDir + "/" + aFileGet[n].sRemoteFilename,
                                                        fileDest);
                                                else
                                                    oSFTP.DownloadFile(aFileGet[n].sRemoteFilename, fileDest);
                                                // nTransferred and bTransferred are updated only
                                                // when DownloadFile returns normally.
                                                aFileGet[n].nTransferred = fileDest.Length;
                                                aFileGet[n].bTransferred = true;
                                            }
                                            catch (Exception ex)
                                            {
                                                Log(
                                                    "SFTP::Get2 - 4 " + ex,
                                                    EventLogEntryType.Error, nComId, nPbuId);
                                            }
                                            // Close and Dispose run after both success and a
                                            // caught download error, so each local handle is
                                            // released before the next file is opened.
                                            fileDest.Close();
                                            fileDest.Dispose();
                                            fileDest = null;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log("SFTP::Get2 - 5 " + ex, EventLogEntryType.Error,
                                            nComId, nPbuId);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Log("SFTP::Get2 - 6 " + ex, EventLogEntryType.Error, nComId, nPbuId);
                            }
                        }
                        else
                            Log("SFTP::Get2 - 7 Not connected to " + sUsername + "@" + sServer,
                                EventLogEntryType.Error, nComId, nPbuId);

                        // Runs whether or not the client connected. An exception here goes to the
                        // 8 handler and skips Dispose.
                        oSFTP.Disconnect();
                        oSFTP.Dispose();
                        oSFTP = null;
                    }
                }
                catch (Exception ex)
                {
                    Log("SFTP::Get2 - 8 " + ex, EventLogEntryType.Error, nComId, nPbuId);
                }

                if (sTmpRsa != null)
                {
                    try
                    {
                        File.Delete(sTmpRsa);
                    }
                    catch (Exception ex)
                    {
                        Log("SFTP::Get2 - 9 Error deleting SSH key file " + sUsername + ".rsa.tmp - " + ex,

                            EventLogEntryType.Warning, nComId, nPbuId);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("SFTP::Get2 - 10 " + ex, EventLogEntryType.Error, nComId, nPbuId);
            }
        }

        /// <summary>
        /// Single-file overload with no separate folder. It passes an empty sRemoteDir, so
        /// sRemoteFile is used exactly as given, and it returns the same bool.
        /// </summary>
        public static bool Get(int nComId, int nPbuId, string sServer, string sUsername,
                               string sPassword,
                               string sPrivateSSHKey, string sRemoteFile, string sLocalFile)
        {
            return Get(nComId, nPbuId, sServer, sUsername, sPassword, sPrivateSSHKey, "", sRemoteFile,
                       sLocalFile);
        }

        /// <summary>
        /// Uploads one local file using password login only; there is no key or
        /// keyboard-interactive path, and nothing is logged. The third UploadFile argument allows
        /// an existing remote file to be overwritten. Any exception, whether from connecting,
        /// opening the local file or uploading, becomes false. The using declarations dispose the
        /// stream and the client when the method ends.
        /// </summary>
        public static bool Put(string sServer, string sUsername,
                               string sPassword, string sLocalFile, string sRemoteFile)
        {
            bool bRet = true;

            using SftpClient oSFTP = new SftpClient(sServer, sUsername, sPassword);

            try
            {
                oSFTP.Connect();
                // FileMode.Open requires the local file to exist; a missing file throws, and the
                // method returns false.
                using var oFile = new FileStream(sLocalFile, FileMode.Open);
                oSFTP.UploadFile(oFile, sRemoteFile, true);

                oFile.Close();
                oSFTP.Disconnect();
            }
            catch
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Deletes each entry's sRemoteFilename over one session. Returns false if the key could
        /// not be parsed, no connection was made, or any delete, the disconnect or the catch-all
        /// failed. A failed delete does not stop the rest of the batch.
        /// </summary>
        public static bool Delete(int nComId, int nPbuId, string sSFTPServer,
                                  string sUsername, string sPassword,
                                  string sPrivateSSHKey, string sRemoteDir, ref FileDelete[] aSFD)
        {
            bool bRet = true;

            var sTmpRsa = (string) null;
            SftpClient oSFTP = null;

            try
            {
                if (sPrivateSSHKey != null && sPrivateSSHKey != "")
                {
                    try
                    {
                        oSFTP = new SftpClient(sSFTPServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                    }
                    catch (Exception ex)
                    {
                        // Records the failure early, although with a null client the check below
                        // returns false anyway.
                        bRet = false;
                        Log(
                            "SFTP::Delete - exception Error creating temporary RSA key file - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }
                }
                else
                    oSFTP = new SftpClient(sSFTPServer, sUsername, sPassword);

                if (oSFTP == null)
                {
                    Log("SFTP::Delete - exception Error initialising SFTP client - ",
                        EventLogEntryType.Error, nComId, nPbuId);
                    return false;
                }

                try
                {
                    oSFTP.Connect();
                }
                catch
                {
                    if (sPassword != null && sPassword != "")
                    {
                        oSFTP.Disconnect();
                        oSFTP = null;
                        var keyInteractive = new KeyboardInteractiveAuthenticationMethod(sUsername);
                        keyInteractive.AuthenticationPrompt +=
                            (object o, AuthenticationPromptEventArgs e) =>
                            {
                                foreach (AuthenticationPrompt prompt in e.Prompts)
                                {
                                    if (
                                        prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) !=
                                        -1)
                                        prompt.Response = sPassword;
                                }
                            };
                        oSFTP = new SftpClient(new ConnectionInfo(sSFTPServer, sUsername, keyInteractive));
                        try
                        {
                            oSFTP.Connect();
                        }
                        catch (Exception ex)
                        {
                            Log(
                                "SFTP::Delete - exception Error connecting to " + sUsername + "@" + sSFTPServer +
                                " - " + ex, EventLogEntryType.Error, nComId, nPbuId);
                        }
                    }
                }

                if (oSFTP == null || !oSFTP.IsConnected)
                {
                    Log("SFTP::Delete - exception No connection to " + sSFTPServer,
                        EventLogEntryType.Error, nComId, nPbuId);
                    return false;
                }

                // Names are copied to an array first. Each one goes to DeleteFile exactly as
                // stored, so an entry must hold a path the server resolves on its own.
                foreach (string sFile in aSFD.Select(fileDelete => fileDelete.sRemoteFilename).ToArray())
                {
                    try
                    {
                        oSFTP.DeleteFile(sFile);
                    }
                    catch (Exception ex)
                    {
                        // A failed delete makes the whole call return false, but the loop
                        // continues with the next name.
                        bRet = false;
                        Log(
                            "SFTP::Delete - exception Error deleting " + sFile + " on " + sSFTPServer + " - " +
                            ex, EventLogEntryType.Error, nComId, nPbuId);
                    }
                }

                // Disconnect has its own try, so a failure there is logged and lowers the result
                // without reaching the catch-all.
                try
                {
                    oSFTP.Disconnect();
                }
                catch (Exception ex)
                {
                    bRet = false;
                    Log(
                        "SFTP::Delete - exception Error disconnecting from " + sSFTPServer + " - " + ex,
                        EventLogEntryType.Error, nComId, nPbuId);
                }

                if (sTmpRsa != null)
                {
                    try
                    {
                        File.Delete(sTmpRsa);
                    }
                    catch (Exception ex)
                    {
                        bRet = false;
                        Log(
                            "SFTP::Delete - exception Error deleting SSH key file " + sUsername + ".rsa.tmp - " +
                            ex, EventLogEntryType.Warning, nComId, nPbuId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catch-all for anything not handled inside, such as a null aSFD reaching Select.
                bRet = false;
                Log("SFTP::Delete - catch all exception " + ex, EventLogEntryType.Error, nComId,
                    nPbuId);
            }

            return bRet;
        }


        /// <summary>
        /// Deletes files in sRemoteDir whose last write is more than nDays days old and returns how
        /// many were deleted. Entries are walked oldest first, directories are skipped, and the
        /// walk stops at the first file that is not old enough, since every later file is at least
        /// as new. nMaximumToDelete caps the count, with -1 meaning no cap. Example with nDays 7:
        /// files aged 10, 8, 3 and 1 days give 2, or 1 when nMaximumToDelete is 1.
        /// </summary>
        public static int Delete(int nComId, int nPbuId, string sSFTPServer,
                                 string sUsername, string sPassword,
                                 string sPrivateSSHKey, string sRemoteDir, int nDays, int nMaximumToDelete)
        {
            int nRet = 0;

            var sTmpRsa = (string) null;
            SftpClient oSFTP = null;
            if (sPrivateSSHKey != null && sPrivateSSHKey != "")
            {
                try
                {
                    oSFTP = new SftpClient(sSFTPServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                }
                catch (Exception ex)
                {
                    Log("SFTP::Delete - Error creating temporary RSA key file - " + ex,
                        EventLogEntryType.Error, nComId, nPbuId);
                }
            }
            else
                oSFTP = new SftpClient(sSFTPServer, sUsername, sPassword);

            if (oSFTP == null)
            {
                Log("SFTP::Delete - Error initialising SFTP client - ",
                    EventLogEntryType.Error, nComId, nPbuId);
                return 0;
            }

            try
            {
                oSFTP.Connect();
            }
            catch
            {
                if (sPassword != null && sPassword != "")
                {
                    oSFTP.Disconnect();
                    oSFTP = null;
                    var keyInteractive = new KeyboardInteractiveAuthenticationMethod(sUsername);
                    keyInteractive.AuthenticationPrompt +=
                        (object o, AuthenticationPromptEventArgs e) =>
                        {
                            foreach (AuthenticationPrompt prompt in e.Prompts)
                            {
                                if (prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) !=
                                    -1)
                                    prompt.Response = sPassword;
                            }
                        };
                    oSFTP = new SftpClient(new ConnectionInfo(sSFTPServer, sUsername, keyInteractive));
                    try
                    {
                        oSFTP.Connect();
                    }
                    catch (Exception ex)
                    {
                        Log(
                            "SFTP::Delete - Error connecting to " + sUsername + "@" + sSFTPServer + " - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }
                }
            }

            if (oSFTP == null || !oSFTP.IsConnected)
            {
                Log("SFTP::Delete - No connection to " + sSFTPServer,
                    EventLogEntryType.Error, nComId, nPbuId);
                // Returns 0 both for a failed setup and when nothing was old enough, so a zero
                // count alone does not show whether the server was reached.
                return 0;
            }

            try
            {
                // Sorting oldest first is what makes the early break below correct; without it, a
                // newer file could stop the walk before older ones are reached.
                var files = oSFTP.ListDirectory(sRemoteDir).OrderBy(file => file.LastWriteTime);

                if (files != null)
                {
                    foreach (SftpFile file in files)
                    {
                        // Directories are passed over without ending the walk, however old they
                        // are.
                        if (!file.IsDirectory)
                        {
                            // Age uses UTC on both sides with a strict comparison. With nDays 7, a
                            // file written exactly 7.0 days ago stays and one 7.01 days old is
                            // deleted; nDays 0 deletes every file with a past write time. The else
                            // branch ends the walk at the first file that is young enough to keep.
                            if ((DateTime.UtcNow - file.LastWriteTimeUtc).TotalDays > nDays)
                            {
                                // FullName is the server path from the listing, so each file is
                                // deleted where it was found.
                                oSFTP.DeleteFile(file.FullName);
                                ++nRet;
                                // The cap is checked after each delete, so a value of 0 still
                                // allows one deletion, and -1 never stops the loop.
                                if (nMaximumToDelete != -1 && nRet >= nMaximumToDelete)
                                    break;
                            }
                            else
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed listing or delete ends the walk; nRet keeps the count of files deleted
                // before it.
                Log("SFTP::Delete - Error deleting on " + sSFTPServer + " - " + ex,
                    EventLogEntryType.Error, nComId, nPbuId);
            }

            try
            {
                oSFTP.Disconnect();
            }
            catch (Exception ex)
            {
                Log("SFTP::Delete - Error disconnecting from " + sSFTPServer + " - " + ex,
                    EventLogEntryType.Error, nComId, nPbuId);
            }

            if (sTmpRsa != null)
            {
                try
                {
                    File.Delete(sTmpRsa);
                }
                catch (Exception ex)
                {
                    Log(
                        "SFTP::Delete - Error deleting SSH key file " + sUsername + ".rsa.tmp - " + ex,
                        EventLogEntryType.Warning, nComId, nPbuId);
                }
            }

            return nRet;
        }

        /// <summary>
        /// Deletes one remote file by path and returns true only when DeleteFile and the Disconnect
        /// after it both return. Company ids accepted by UseNewCalls go to Delete2. Login follows
        /// the same key-or-password choice and keyboard-interactive retry as Get.
        /// </summary>
        public static bool Delete(int nComId, int nPbuId, string sServer, string sUsername, string sPassword,
                                  string sPrivateSSHKey, string sPath)
        {
            if (UseNewCalls(nComId))
                return Delete2(nComId, nPbuId, sServer, sUsername, sPassword, sPrivateSSHKey, sPath);

            bool bRet = true;

            var sTmpRsa = (string) null;
            SftpClient oSFTP = null;
            if (sPrivateSSHKey != null && sPrivateSSHKey != "")
            {
                try
                {
                    oSFTP = new SftpClient(sServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                }
                catch (Exception ex)
                {
                    Log("SFTP::Delete - Error creating temporary RSA key file - " + ex,
                        EventLogEntryType.Error, nComId, nPbuId);
                }
            }
            else
                oSFTP = new SftpClient(sServer, sUsername, sPassword);

            if (oSFTP == null)
            {
                Log("SFTP::Delete - Error initialising SFTP client - ",
                    EventLogEntryType.Error, nComId, nPbuId);
                return false;
            }

            try
            {
                oSFTP.Connect();
            }
            catch
            {
                if (sPassword != null && sPassword != "")
                {
                    oSFTP.Disconnect();
                    oSFTP = null;
                    var keyInteractive = new KeyboardInteractiveAuthenticationMethod(sUsername);
                    keyInteractive.AuthenticationPrompt +=
                        (object o, AuthenticationPromptEventArgs e) =>
                        {
                            foreach (AuthenticationPrompt prompt in e.Prompts)
                            {
                                if (prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) !=
                                    -1)
                                    prompt.Response = sPassword;
                            }
                        };
                    oSFTP = new SftpClient(new ConnectionInfo(sServer, sUsername, keyInteractive));
                    try
                    {
                        oSFTP.Connect();
                    }
                    catch (Exception ex)
                    {
                        Log(
                            "SFTP::Delete - Error connecting to " + sUsername + "@" + sServer + " - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }
                }
            }

            if (oSFTP == null || !oSFTP.IsConnected)
            {
                Log("SFTP::Delete - No connection to " + sUsername + "@" + sServer,
                    EventLogEntryType.Error, nComId, nPbuId);
                return false;
            }

            try
            {
                // Disconnect is inside the same try, so an error from it also returns false even
                // though the delete itself succeeded.
                oSFTP.DeleteFile(sPath);
                oSFTP.Disconnect();
            }
            catch (Exception ex)
            {
                Log(
                    "SFTP::Delete - Error deleting " + sPath + " on " + sUsername + "@" + sServer + " - " +
                    ex, EventLogEntryType.Error, nComId, nPbuId);
                bRet = false;
            }
            finally
            {
                // A failed delete releases the session too.
                oSFTP.Dispose();
            }

            if (sTmpRsa != null)
            {
                try
                {
                    File.Delete(sTmpRsa);
                }
                catch (Exception ex)
                {
                    Log(
                        "SFTP::Delete - Error deleting SSH key file " + sUsername + ".rsa.tmp - " + ex,
                        EventLogEntryType.Warning, nComId, nPbuId);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Single-file delete for the UseNewCalls company ids. bRet starts false and becomes true
        /// only when DeleteFile returns, so every failure path gives false. That includes a failed
        /// connect with no password, which is not logged. Disconnect and Dispose each have their
        /// own try, so a failure in one still lets the other run, and neither changes the result.
        /// </summary>
        public static bool Delete2(int nComId, int nPbuId, string sServer, string sUsername, string sPassword,
                                   string sPrivateSSHKey, string sPath)
        {
            var bRet = false;

            var sTmpRsa = (string) null;
            SftpClient oSFTP = null;
            if (sPrivateSSHKey != null && sPrivateSSHKey != "")
            {
                try
                {
                    oSFTP = new SftpClient(sServer, sUsername, new[] { LoadPrivateKey(sPrivateSSHKey) });
                }
                catch (Exception ex)
                {
                    Log("SFTP::Delete2 - Error creating temporary RSA key file - " + ex,
                        EventLogEntryType.Error, nComId, nPbuId);
                }
            }
            else
                oSFTP = new SftpClient(sServer, sUsername, sPassword);

            if (oSFTP == null)
            {
                Log("SFTP::Delete2 - Error initialising SFTP client",
                    EventLogEntryType.Error, nComId, nPbuId);
                return false;
            }

            try
            {
                oSFTP.Connect();
            }
            catch
            {
                if (sPassword != null && sPassword != "")
                {
                    oSFTP.Disconnect();
                    oSFTP = null;
                    var keyInteractive = new KeyboardInteractiveAuthenticationMethod(sUsername);
                    keyInteractive.AuthenticationPrompt +=
                        (object o, AuthenticationPromptEventArgs e) =>
                        {
                            foreach (AuthenticationPrompt prompt in e.Prompts)
                            {
                                if (prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) !=
                                    -1)
                                    prompt.Response = sPassword;
                            }
                        };
                    oSFTP = new SftpClient(new ConnectionInfo(sServer, sUsername, keyInteractive));
                    try
                    {
                        oSFTP.Connect();
                    }
                    catch (Exception ex)
                    {
                        Log(
                            "SFTP::Delete2 - Error connecting to " + sUsername + "@" + sServer + " - " + ex,
                            EventLogEntryType.Error, nComId, nPbuId);
                    }
                }
            }

            // Runs even when the connection failed, so any client that was built is disconnected
            // and disposed before the method returns.
            if (oSFTP != null)
            {
                try
                {
                    if (oSFTP.IsConnected)
                    {
                        oSFTP.DeleteFile(sPath);
                        bRet = true;
                    }
                }
                catch (Exception ex)
                {
                    Log(
                        "SFTP::Delete2 - Error deleting " + sPath + " on " + sUsername + "@" + sServer + " - " +
                        ex, EventLogEntryType.Error, nComId, nPbuId);
                }

                try
                {
                    oSFTP.Disconnect();
                }
                catch (Exception ex)
                {
                    Log("SFTP::Delete2 - Error Disconnect " + ex, EventLogEntryType.Error, nComId, nPbuId);
                }

                try
                {
                    oSFTP.Dispose();
                }
                catch (Exception ex)
                {
                    Log("SFTP::Delete2 - Error Dispose " + ex, EventLogEntryType.Error, nComId, nPbuId);
                }
                oSFTP = null;
            }

            if (sTmpRsa != null)
            {
                try
                {
                    File.Delete(sTmpRsa);
                }
                catch (Exception ex)
                {
                    Log(
                        "SFTP::Delete2 - Error deleting SSH key file " + sUsername + ".rsa.tmp - " + ex,
                        EventLogEntryType.Warning, nComId, nPbuId);
                }
            }

            return bRet;
        }

        /// <summary>
        /// Fixed list of company ids that take the List2, Get2 and Delete2 routes from List, the
        /// FileGet[] Get and the single-path Delete. Any other id, including zero or a negative
        /// one, keeps the original method. Adding or removing an id here changes all three routes
        /// at once.
        /// </summary>
        private static bool UseNewCalls(int nComId)
        {
            switch (nComId)
            {
                case 18:
                case 212:
                case 2700:
                case 24636:
                    return true;
            }
            return false;
        }
    }
}
