using System.Diagnostics;
using ValneZa.Lib;

namespace ValneZa.FtpLib2
{
    /// <summary>
    /// Entry point of the media download: hands the transfer to the protocol selected.
    /// </summary>
    public class FTP : FtpBase
    {
        public FTP()
        {
        }

        /// <summary>
        /// Fetches sRemoteFile into sLocalFile and returns true only when it arrived. bSftp selects
        /// SFTP, the one protocol held here; bReserved is not read. The lines of the transfer go
        /// to log.
        /// </summary>
        public static bool Get(string sServer, bool bSftp, bool bReserved, string sUsername, string sPassword,
                               string sRemoteFile, string sLocalFile, LogDelegate log)
        {
            LogDelegate logBefore = LogDelegate;
            LogDelegate = log;
            try
            {
                if (!bSftp)
                {
                    Log("FTP::Get - no protocol other than SFTP is held", EventLogEntryType.Error, 0, 0);
                    return false;
                }
                return SFTP.Get(0, 0, sServer, sUsername, sPassword, null, sRemoteFile, sLocalFile);
            }
            finally
            {
                LogDelegate = logBefore;
            }
        }
    }
}
