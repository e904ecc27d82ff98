namespace ValneZa.FtpLib2
{
    /// <summary>
    /// One remote file to delete.
    /// </summary>
    public class FileDelete
    {
        public string sRemoteFilename = "";
    }
}
