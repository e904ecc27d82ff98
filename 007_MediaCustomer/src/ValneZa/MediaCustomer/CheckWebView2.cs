/*
 * Once an hour empties the WebView2 cache folder given by FullPathWebView2Cache, deleting each
 * top-level file and each subfolder with all its contents.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ValneZa.MediaCustomer
{
    class CheckWebView2 : Check
    {
        DateTime dtLast = DateTime.MinValue;

        readonly TimeSpan tsLast = new TimeSpan(01, 00, 00);

        public CheckWebView2(Worker parent) : base(parent)
        {
        }

        public void Go()
        {
            // The MinValue start makes the first call clean at once; later calls within the hour
            // return straight away.
            if (DateTime.UtcNow - this.dtLast < tsLast) return;
            this.dtLast = DateTime.UtcNow;
            Clean();
        }

        /// <summary>
        /// Empties the WebView2 cache folder the player hands WebView2. Files and folders in use
        /// are left for the next clean.
        /// </summary>
        private void Clean()
        {
            try
            {
                DirectoryInfo dirCache = new DirectoryInfo(Configuration.Config.FullPathWebView2Cache);
                foreach (FileSystemInfo info in dirCache.GetFileSystemInfos())
                {
                    try
                    {
                        if (info is DirectoryInfo dir)
                            dir.Delete(true);
                        else
                            info.Delete();
                    }
                    catch (IOException)
                    {
                        // In use
                    }
                    catch (Exception ex)
                    {
                        parent.Log("CheckWebView2.Clean [" + info.FullName + "] " + ex.ToString(), EventLogEntryType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing cache folder or a failed listing lands here and is logged.
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }
    }
}
