// Stand-in for Microsoft.VisualBasic.Devices.Computer (Windows Forms only). Only Info's total and
// available physical memory, read for real: /proc/meminfo where the system has it, else the
// runtime's own figures.
using System;
using System.IO;

namespace Microsoft.VisualBasic.Devices
{
    public class Computer
    {
        public ComputerInfo Info { get; } = new ComputerInfo();
    }

    public class ComputerInfo
    {
        public ulong TotalPhysicalMemory => MemInfo("MemTotal:") ?? (ulong)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        public ulong AvailablePhysicalMemory
        {
            get
            {
                GCMemoryInfo info = GC.GetGCMemoryInfo();
                return MemInfo("MemAvailable:") ?? (ulong)Math.Max(0, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes);
            }
        }

        // A value of /proc/meminfo in bytes, or null where the file or the line is missing.
        private static ulong? MemInfo(string sKey)
        {
            if (!File.Exists("/proc/meminfo"))
                return null;
            foreach (string sLine in File.ReadLines("/proc/meminfo"))
            {
                if (sLine.StartsWith(sKey))
                    return ulong.Parse(sLine.Substring(sKey.Length).Trim().Split(' ')[0]) * 1024;
            }
            return null;
        }
    }
}
