/*
 * Reads physical memory through the Visual Basic Computer object and drive space through
 * DriveInfo; every method returns 0 instead of throwing when its query fails.
 */
namespace ValneZa.Lib
{
	public class Info
	{
		public ulong AvailablePhysicalMemory()
		{
			ulong	nBytes	= 0;
			try
			{
				Microsoft.VisualBasic.Devices.Computer	info	= new Microsoft.VisualBasic.Devices.Computer();
				nBytes		= info.Info.AvailablePhysicalMemory;
			}
			catch
			{
			}
			return	nBytes;
		}

		public ulong TotalPhysicalMemory()
		{
			ulong	nBytes	= 0;
			try
			{
				Microsoft.VisualBasic.Devices.Computer	info	= new Microsoft.VisualBasic.Devices.Computer();
				nBytes		= info.Info.TotalPhysicalMemory;
			}
			catch
			{
			}
			return	nBytes;
		}

		public long TotalFreeSpace(string sDrive)
		{
			long	nRetVal	= 0;
			try
			{
				// sDrive may be a letter such as "C" or a root such as "C:\"; an invalid name ends
				// in 0.
				System.IO.DriveInfo	disk	= new System.IO.DriveInfo(sDrive);
				nRetVal		= disk.TotalFreeSpace;
			}
			catch
			{
			}
			return nRetVal;
		}

		public long TotalSize(string sDrive)
		{
			long	nRetVal	= 0;
			try
			{
				System.IO.DriveInfo	disk	= new System.IO.DriveInfo(sDrive);
				nRetVal		= disk.TotalSize;
			}
			catch
			{
			}
			return nRetVal;
		}
	}
}
