/*
 * Holds page and output settings: orientation, color depth, column layout, resolution, page range,
 * margins, page size and output format. Each value sits in a private field behind a property that
 * only reads or assigns it, and the constructor fills in defaults such as 24-bit color, 96 by 96
 * DPI and the format "emf". DeviceInfoString builds a small XML-like text from OutputFormat alone,
 * so changing any other property leaves that text unchanged.
 */
using System.Runtime.CompilerServices;
using Zenmetra.Controls;
using System;
using System.Printing;
namespace Zenmetra.Controls
{
	public class EMFDeviceInfo
	{
		private bool landscape;
		/// <summary>
		/// Fixed at 24 by the constructor; ColorDepth has no setter, so no code here changes it
		/// afterwards.
		/// </summary>
		private int colorDepth;
		private int columns;
		private int columnSpacing;
		private int dpiX;
		private int dpiY;
		private int endPage;
		private int startPage;
		private decimal marginBottom;
		private decimal marginTop;
		private decimal marginLeft;
		private decimal marginRight;
		/// <summary>
		/// The only field read by DeviceInfoString; every other field is stored and returned
		/// exactly as set, with no checks on range, sign or order.
		/// </summary>
		private string outputFormat;
		private decimal pageHeight;
		private decimal pageWidth;

		public bool Landscape
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return landscape;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				landscape = value;
			}
		}

		public int ColorDepth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return colorDepth;
			}
		}

		public int Columns
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return columns;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				columns = value;
			}
		}

		public int ColumnSpacing
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return columnSpacing;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				columnSpacing = value;
			}
		}

		public int DpiX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dpiX;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dpiX = value;
			}
		}

		public int DpiY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dpiY;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dpiY = value;
			}
		}

		public int EndPage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return endPage;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				endPage = value;
			}
		}

		public int StartPage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return startPage;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				startPage = value;
			}
		}

		public decimal MarginBottom
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return marginBottom;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				marginBottom = value;
			}
		}

		public decimal MarginTop
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return marginTop;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				marginTop = value;
			}
		}

		public decimal MarginLeft
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return marginLeft;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				marginLeft = value;
			}
		}

		public decimal MarginRight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return marginRight;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				marginRight = value;
			}
		}

		public string OutputFormat
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return outputFormat;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				outputFormat = value;
			}
		}

		public decimal PageHeight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return pageHeight;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				pageHeight = value;
			}
		}

		public decimal PageWidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return pageWidth;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				pageWidth = value;
			}
		}

		/// <summary>
		/// Only OutputFormat goes into this text. With the default "emf" it returns
		/// "&lt;DeviceInfo&gt;&lt;OutputFormat&gt;emf&lt;/OutputFormat&gt;&lt;/DeviceInfo&gt;". A null
		/// OutputFormat concatenates as empty, giving
		/// "&lt;DeviceInfo&gt;&lt;OutputFormat&gt;&lt;/OutputFormat&gt;&lt;/DeviceInfo&gt;".
		/// </summary>
		public string DeviceInfoString
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				String info;
				String retval;
				info = String.Empty;
				// OutputFormat is inserted as is, with no escaping, so whatever characters it
				// holds appear verbatim between the tags.
				info = info + "<DeviceInfo><OutputFormat>" + this.OutputFormat + "</OutputFormat>";
				info = info + "</DeviceInfo>";
				retval = info;
				return retval;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EMFDeviceInfo()
		{
			// Landscape and OutputFormat go through their setters while the rest are written
			// straight to fields; the setters only assign, so the result is the same either way.
			this.Landscape = false;
			// Written to the field because ColorDepth is read-only; this is the only place it is
			// set.
			this.colorDepth = 24;

			this.columns = 0;

			this.OutputFormat = "emf";

			this.columnSpacing = 0;

			this.dpiX = 96;

			this.dpiY = 96;
			this.endPage = 0;
			// The page range defaults to start 1 and end 0; nothing here compares the two values.
			this.startPage = 1;
			this.marginBottom = 0;
			this.marginLeft = 0;
			this.marginRight = 0;
			this.marginTop = 0;
			// Page size and all four margins start at zero and stay zero until a caller sets them.
			this.pageWidth = 0;
			this.pageHeight = 0;
		}
	}
}
