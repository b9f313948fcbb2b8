/*
 * Checks for helper files under the Windows folder on the system drive and shows the download
 * window when the check fails; file errors become a false result.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Resources;
using Zenmetra.Views;

namespace SystemCheck
{
	class SystemFileChecker
	{

		private static object installPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\ZENMETRA\\", "BELRARIAPath", "");
		static SystemFileChecker()
		{
		}

		internal static bool IsDriveFilePresent()
		{
			try
			{
				DriveInfo driveInfo = new DriveInfo(Environment.SystemDirectory);
				// Paths start at the root of the drive that holds the system directory, e.g. C:\
				// followed by the fixed Windows subpath.
				string path = driveInfo.RootDirectory.Name + "Windows\\System32\\DownLoadOcx32.exe";
				if (!File.Exists(path))
				{
					return false;
				}
				// The result is true only if both the System32 and the SysWOW64 copies exist.
				path = driveInfo.RootDirectory.Name + "Windows\\SysWOW64\\DownLoadOcx32.exe";
				return File.Exists(path);
			}
			catch (IOException)
			{
				return false;
			}
		}

		internal static bool IsRootFilePresent()
		{
			try
			{
				string path = new DriveInfo(Environment.SystemDirectory).RootDirectory.Name + "Windows\\System32\\CXYDriverPrinter.dll";
				return File.Exists(path);
			}
			catch (IOException)
			{
				return false;
			}
		}

		internal static void ShowDownloadDialog()
		{
			try
			{
				// The dialog opens only when the check above returns false; any exception instead
				// shows the error message.
				if (!SystemFileChecker.IsDriveFilePresent())
				{
					DownLoadOcx32 downLoadOcx = new DownLoadOcx32();
					downLoadOcx.ShowDialog();
				}
			}
			catch (Exception)
			{
				MessageBox.Show("检查插件时检查下载地址异常,无法继续处理！");
			}
		}


	}
}
