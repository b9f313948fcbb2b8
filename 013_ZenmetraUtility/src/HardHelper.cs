using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 硬件信息：CPU 和物理内存经 WMI 读取，磁盘为本机已就绪的固定驱动器。
    /// </summary>
    public static class HardHelper
    {
        /// <summary>
        /// WMI Win32_Processor，每个处理器一项（NumberOfCores、NumberOfLogicalProcessors、Name、MaxClockSpeed 等）。
        /// </summary>
        public static ManagementObjectCollection GetCPUInfo()
        {
            return new ManagementObjectSearcher("SELECT * FROM Win32_Processor").Get();
        }

        /// <summary>
        /// WMI Win32_ComputerSystem，TotalPhysicalMemory 为物理内存字节数。
        /// </summary>
        public static ManagementObjectCollection GetPhysicalMemory()
        {
            return new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem").Get();
        }

        /// <summary>
        /// 固定磁盘（如 "C:\"），不含光驱、U 盘和网络驱动器。
        /// </summary>
        public static List<DriveInfo> GetDiskInfo()
        {
            return DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).ToList();
        }
    }
}
