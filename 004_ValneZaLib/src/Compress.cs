using System;
using System.IO;
using System.IO.Compression;

namespace ValneZa.Lib
{
	public class Compress
	{
		public enum CompressType
		{
			None = 0,
			Deflate = 1,
		}

		private const int TempBufLen = 8192;

		// bCompress if "true" then compres the data given
		// Returns true if successful, false if unknown (and thus no action) specified      
		static public bool Compressor(byte[] abIn, out byte[] abOut, bool bCompress, CompressType t)
		{
			// Set up out vars. Assume we won't succeed.
			abOut = null;

			// Check for no conversion to do
			if (abIn == null)
			{
				return false;
			}

			bool bOK = false;
			try
			{
				if (t == CompressType.Deflate)
				{
					bOK = Deflate(abIn, out abOut, bCompress);
				}
				else
				{
					// Assume no compression
					abOut = new byte[abIn.Length];
					if (abOut != null)
					{
						for (int i = 0; i < abIn.Length; i++)
						{
							abOut[i] = abIn[i];
						}
					}
					bOK = true;
				}
			}
			catch(Exception){}

			return bOK;
		}
		
		static private bool Deflate(byte[] abIn, out byte[] abOut, bool bCompress)
		{
			bool bOK = false;
			abOut = null;

			if (bCompress)
			{
				// Set up to capture our output in a memory stream
				MemoryStream ms = new MemoryStream();
				if (ms != null)
				{
					// Open the deflate stream on the memeory stream                             
					DeflateStream deflater = new DeflateStream(ms, CompressionMode.Compress, true);
					if (deflater != null)
					{
						// Write out the data to compress and flush
						deflater.Write(abIn, 0, abIn.Length);
						// Closing the deflater flushes the final compressed block; the true third
						// argument leaves ms open so it can still be read back below.
						deflater.Close();

						// Now copy the memory stream to the return array.
						abOut = new byte[ms.Length];
						if (abOut != null)
						{
							ms.Position = 0;
							if (ms.Read(abOut, 0, (int)ms.Length) == (int)ms.Length)
							{
								bOK = true;
							}
						}
					}

					// Close the memory stream so that GC can clear up its memory.
					ms.Close();
				}
			}
			else
			{
				// Set up the read array as a memory stream
				MemoryStream ms = new MemoryStream(abIn);
				if (ms != null)
				{
					// Decompresses the whole input once just to count bytes, so the output array
					// can be sized exactly; an empty result or an empty input gives zero and the
					// call fails.
					int iUncompressedSize = CalcUncompressedSize(ms);
					if (iUncompressedSize > 0)
					{
						// Allocate the output array
						abOut = new byte[iUncompressedSize];
						if (abOut != null)
						{
							ms.Position = 0;

							DeflateStream deflater = new DeflateStream(ms, CompressionMode.Decompress);
							// Read returns part of the data per call, so reading goes on until
							// the array is full.
							if ((deflater != null) && (ReadAllBytesFromStream(deflater, abOut) == iUncompressedSize))
								bOK = true;
						}
					}

					// Close the memory stream so that GC can clear up its memory.
					ms.Close();
				}
			}

			return bOK;
		}

		static public int ReadAllBytesFromStream(Stream stream, byte[] buffer)
		{
			int iBufferOffset = 0;
			int iTotalBytesRead = 0;

			// Keep reading until full
			while (true)
			{
				// Reads at most 100 bytes per call and stops when the buffer is full or the stream
				// returns 0, so the total can be less than buffer.Length.
				int iBytesToRead = Math.Min(100, buffer.Length - iBufferOffset);
				if (iBytesToRead <= 0)
				{
					break;
				}

				int iBytesRead = stream.Read(buffer, iBufferOffset, iBytesToRead);
				if (iBytesRead == 0)
				{
					break;
				}

				iBufferOffset += iBytesRead;
				iTotalBytesRead += iBytesRead;
			}

			return iTotalBytesRead;
		}

		static private int CalcUncompressedSize(MemoryStream streamMemory)
		{
			// This duplicate code is used because of a .NET Framework bug which is not expected
			// to be fixed till v2.1. The bug means, given a compressed stream we can't directly
			// read a zero length out of it and get the total uncompressed size back.
			// What this code does is read off the ACTUAL compressed stream in 1000 bytes, counting
			// as we go. We then have the uncompressed size and thus can set up correct sized out 
			// streams, allowing the actual read to work. (Great programming Microsoft)

			streamMemory.Position = 0;

			DeflateStream deflater = new DeflateStream(streamMemory, CompressionMode.Decompress);

			byte[] bTemp = new byte[1000];
			int iReadPosition = 0;
			int iBytesRead = 0;
			do
			{
				// Read returns 0 only at the end of the compressed data, which ends the count.
				iBytesRead = deflater.Read(bTemp, 0, 1000);
				iReadPosition += iBytesRead;

			} while (iBytesRead > 0);

			return iReadPosition;
		}
	}
}
