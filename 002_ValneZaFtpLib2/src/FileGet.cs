namespace ValneZa.FtpLib2
{
    /// <summary>
    /// One file of a multi-file download; the transfer fills in nTransferred and bTransferred.
    /// </summary>
    public class FileGet
    {
        public string sRemoteFilename = "";
        public string sLocalFilename = "";
        public long nTransferred;
        public long nOffset;
        public bool bTransferred;
    }
}
