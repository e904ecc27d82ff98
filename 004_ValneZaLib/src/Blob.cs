/*
 * Loads a file's contents into a byte array, either whole or as a slice from an offset, and
 * returns null when the file is missing or reading fails. Both read paths report exceptions
 * through Log. Log forwards each message to the optional delegate given at construction and drops
 * it when no delegate was given.
 */
using System.IO;
using System;
using System.Diagnostics;

namespace ValneZa.Lib
{
    public class Blob
    {
        /// <summary>
        /// Stays null with the parameterless constructor, in which case Log discards every message.
        /// </summary>
        private LogDelegate logDelegate = null;

        public Blob()
        {
        }

        public Blob(LogDelegate logDelegate)
        {
            this.logDelegate = logDelegate;
        }

        /// <summary>
        /// Returns null when the path does not exist or any step throws. The whole file is copied
        /// through ConvertStreamToByteBuffer before the stream is closed.
        /// </summary>
        public byte[] GetBinaryFile(string sPath)
        {
            byte[] bytes = null;
            if (File.Exists(sPath))
            {
                try
                {
                    System.IO.FileStream fsIn = System.IO.File.OpenRead(sPath);
                    bytes = ConvertStreamToByteBuffer(fsIn);
                    fsIn.Close();
                    fsIn.Dispose();
                    fsIn = null;
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), EventLogEntryType.Error);
                }
            }

            return bytes;
        }

        public byte[] GetBinaryFile(string sPath, int nOffset, int nCount)
        {
            byte[] bytes = null;
            // Offset 0 with a count of zero or less means the whole file, so the call falls back
            // to the single-argument overload.
            if ((nOffset == 0) &&
                (nCount <= 0))
            {
                return GetBinaryFile(sPath);
            }

            if (File.Exists(sPath))
            {
                try
                {
                    // A negative count with a non-zero offset makes this allocation throw, which
                    // is logged and leaves the result null.
                    bytes = new byte[nCount];
                    using System.IO.FileStream fsIn = System.IO.File.OpenRead(sPath);
                    fsIn.Seek(nOffset, SeekOrigin.Begin);
                    int nLength = fsIn.Read(bytes, 0, nCount);
                    // A short read is trimmed to what was read: a 10-byte file read from offset 6
                    // with count 8 gives 4 bytes. An offset at or beyond the end reads 0 bytes and
                    // gives an empty array.
                    if ((nLength > 0) &&
                        (nLength < nCount))
                    {
                        byte[] tmp = new byte[nLength];
                        Array.Copy(bytes, tmp, nLength);
                        bytes = null;
                        bytes = tmp;
                    }
                    else if (nLength == 0)
                    {
                        bytes = null;
                        bytes = new byte[0];
                    }
                    fsIn.Close();
                    fsIn.Dispose();
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), EventLogEntryType.Error);
                }
            }

            return bytes;
        }

        private byte[] ConvertStreamToByteBuffer(System.IO.Stream inStream)
        {
            try
            {
                int nInByte;
                MemoryStream memoryStream = new MemoryStream();
                // Copies one byte at a time until ReadByte signals the end of the stream with -1.
                // On an exception the caller receives null.
                while ((nInByte = inStream.ReadByte()) != -1)
                {
                    memoryStream.WriteByte((Byte)nInByte);
                }
                return memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), EventLogEntryType.Error);
            }

            return null;
        }

        private void Log(
            string sEvent,
            EventLogEntryType type)
        {
            // Exceptions thrown by the delegate are swallowed, so logging cannot turn a handled
            // read error into a new one.
            try
            {
                if (logDelegate != null)
                {
                    logDelegate(sEvent, type);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
