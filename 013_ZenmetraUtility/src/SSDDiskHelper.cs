using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 判断磁盘是否固态硬盘：以 IOCTL_STORAGE_QUERY_PROPERTY 查询 StorageDeviceSeekPenaltyProperty，
    /// 没有寻道延迟（IncursSeekPenalty 为 false）即为固态硬盘。
    /// </summary>
    public static class SSDDiskHelper
    {
        private const uint FILE_SHARE_READ = 0x1;
        private const uint FILE_SHARE_WRITE = 0x2;
        private const uint OPEN_EXISTING = 3;
        // CTL_CODE(IOCTL_STORAGE_BASE, 0x500, METHOD_BUFFERED, FILE_ANY_ACCESS)
        private const uint IOCTL_STORAGE_QUERY_PROPERTY = 0x2D1400;
        private const uint StorageDeviceSeekPenaltyProperty = 7;
        private const uint PropertyStandardQuery = 0;

        [StructLayout(LayoutKind.Sequential)]
        private struct STORAGE_PROPERTY_QUERY
        {
            public uint PropertyId;
            public uint QueryType;
            public byte AdditionalParameters;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DEVICE_SEEK_PENALTY_DESCRIPTOR
        {
            public uint Version;
            public uint Size;
            [MarshalAs(UnmanagedType.U1)]
            public bool IncursSeekPenalty;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFileW(string lpFileName, uint dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode,
            ref STORAGE_PROPERTY_QUERY lpInBuffer, uint nInBufferSize,
            out DEVICE_SEEK_PENALTY_DESCRIPTOR lpOutBuffer, uint nOutBufferSize,
            out uint lpBytesReturned, IntPtr lpOverlapped);

        /// <summary>
        /// driveLetter 为盘符（如 "C"）。无法打开或查询的磁盘不算固态硬盘。
        /// </summary>
        public static bool isSSDBySeekPenalty(string driveLetter)
        {
            // 访问权限为 0：只查询设备属性，不需要管理员权限
            using (SafeFileHandle handle = CreateFileW(@"\\.\" + driveLetter + ":", 0, FILE_SHARE_READ | FILE_SHARE_WRITE,
                IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero))
            {
                if (handle.IsInvalid) return false;

                STORAGE_PROPERTY_QUERY query = new STORAGE_PROPERTY_QUERY();
                query.PropertyId = StorageDeviceSeekPenaltyProperty;
                query.QueryType = PropertyStandardQuery;
                DEVICE_SEEK_PENALTY_DESCRIPTOR desc;
                uint returned;
                if (!DeviceIoControl(handle, IOCTL_STORAGE_QUERY_PROPERTY,
                    ref query, (uint)Marshal.SizeOf(typeof(STORAGE_PROPERTY_QUERY)),
                    out desc, (uint)Marshal.SizeOf(typeof(DEVICE_SEEK_PENALTY_DESCRIPTOR)), out returned, IntPtr.Zero))
                    return false;
                return !desc.IncursSeekPenalty;
            }
        }
    }
}
