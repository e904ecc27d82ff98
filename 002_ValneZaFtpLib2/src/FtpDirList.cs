using System;

namespace ValneZa.FtpLib2
{
    /// <summary>
    /// One entry of a remote folder listing.
    /// </summary>
    public class FtpDirList
    {
        public string FileName = "";
        public long FileSize;
        public bool IsDir;
        public DateTime CreateTime = DateTime.MinValue;
        /// <summary>
        /// Unix-style mode string, e.g. "-rw-r--r--".
        /// </summary>
        public string Flags = "";
    }
}
