/*
 * Reads a DPI value once through GDI from a device context created for "PRINTER", caches it in a
 * static field and returns the cached value on later calls, with 96 as the fallback.
 */
using System;
using System.Runtime.InteropServices;

namespace MetricsHost
{
	class DeviceCapsReader
	{
		/// <summary>
		/// -1 means not read yet; any other value is returned as is, so a failed read is never
		/// retried.
		/// </summary>
		private static int dpi = -1;

		[DllImport("GDI32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "DeleteDC")]
		private static extern bool DeleteDC(IntPtr intptr_0);

		[DllImport("GDI32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "GetDeviceCaps")]
		private static extern int GetDeviceCaps(IntPtr intptr_0, int int_0);

		[DllImport("GDI32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "CreateDC")]
		private static extern IntPtr CreateDC(string string_0, string string_1, string string_2, IntPtr intptr_0);

		



		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public static int GetScreenDpi()
		{
			if (dpi == -1)
			{
				// Set before the try so an exception or a zero handle still leaves 96 cached.
				dpi = 96;
				IntPtr intPtr = IntPtr.Zero;
				
					try
					{
						intPtr = CreateDC("PRINTER", null, null, IntPtr.Zero);
						if (intPtr != IntPtr.Zero)
						{
						//得到真正打印机设置的DPI
						dpi = GetDeviceCaps(intPtr, 88);//88:横向DPI，90:纵向DPI
						if (dpi == 0)
						{
							dpi = 96;
						}
						DeleteDC(intPtr);
						}
					}
					catch (Exception)
					{
					}
			}

					return dpi;
				
		}



	}
}
