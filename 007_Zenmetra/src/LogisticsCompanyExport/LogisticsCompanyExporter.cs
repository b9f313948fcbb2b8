/*
 * Writes a text export of the logistics companies returned by the gateway client to a file that
 * sits in a folder under the parent directory of the configured root path. After writing fixed
 * header lines, the export sends one reused request five times with different IsRecommended and
 * OrderMode settings, and writes a section for each reply. A single dictionary shared across all
 * sections makes each company id appear only once in the file. The remaining static members are
 * thin wrappers that cast object arguments to the concrete IO, gateway and resource types.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Gateway;
using AppState;
using LoginSupport;
using Zenmetra.BLL;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Resources2;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;

namespace LogisticsCompanyExport
{
	internal class LogisticsCompanyExporter
	{
		private static object rootExportPath;

		private static object shop;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ExportLogisticsCompanies()
		{
			// Directory.GetParent returns null when the root path is already a drive root, so the
			// GetFullName cast would then fail.
			DirectoryInfo rootParent = (DirectoryInfo)GetParentDirectory(GetRootPath());
			string folder = (string)CombinePath(GetFullName(rootParent), GetLocalizedText(186204));
			string filePath = (string)CombinePath(folder, GetLocalizedText(186232));
			GetLoginInfo(GetLoginInfos(), 1);
			Dictionary<long, LogisticsCompany> companies = new Dictionary<long, LogisticsCompany>();
			string separator = (string)GetLocalizedText(186252);
			// FileMode.Create truncates any existing export. FileShare.ReadWrite lets other
			// processes open the file while it is being written.
			Stream stream = (Stream)OpenFileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
			StreamWriter writer = new StreamWriter(stream, (Encoding)GetUtf8Encoding());
			WriteLineToWriter(writer, GetLocalizedText(186382));
			WriteLineToWriter(writer, GetLocalizedText(186434));
			WriteLineToWriter(writer, GetLocalizedText(186450));
			WriteLineToWriter(writer, GetLocalizedText(186576));
			WriteLineToWriter(writer, GetLocalizedText(186450));
			WriteLineToWriter(writer, GetLocalizedText(186592));

			// This one request object is reused for all five calls, so any property not reassigned
			// keeps its value from the previous call.
			LogisticsCompaniesGetRequest request = new LogisticsCompaniesGetRequest();
			SetFields(request, GetLocalizedText(186382));
			request.IsRecommended = true;
			SetOrderMode(request, GetLocalizedText(95728));
			LogisticsCompaniesGetResponse response = ((TopGatewayClient)GetApiClient()).Execute<LogisticsCompaniesGetResponse>(request, null);
			// If the reply is an error, the section header is still written but the section gets
			// no company rows.
			if (!IsResponseError(response))
			{
				WriteNewCompanies(writer, companies, response.LogisticsCompanies);
			}
			// The separator is written without a line break, so the next section header continues
			// on the same line.
			WriteText(writer, separator);

			WriteLineToWriter(writer, GetLocalizedText(186678));
			SetFields(request, GetLocalizedText(186382));
			request.IsRecommended = true;
			SetOrderMode(request, GetLocalizedText(186728));
			response = ((TopGatewayClient)GetApiClient()).Execute<LogisticsCompaniesGetResponse>(request, null);
			if (!IsResponseError(response))
			{
				WriteNewCompanies(writer, companies, response.LogisticsCompanies);
			}
			WriteText(writer, separator);

			WriteLineToWriter(writer, GetLocalizedText(186746));
			SetFields(request, GetLocalizedText(186382));
			request.IsRecommended = true;
			SetOrderMode(request, GetLocalizedText(186784));
			response = ((TopGatewayClient)GetApiClient()).Execute<LogisticsCompaniesGetResponse>(request, null);
			if (!IsResponseError(response))
			{
				WriteNewCompanies(writer, companies, response.LogisticsCompanies);
			}
			WriteText(writer, separator);

			WriteLineToWriter(writer, GetLocalizedText(186800));
			SetFields(request, GetLocalizedText(186382));
			// OrderMode is not set again here, so this call and the final one still send the third
			// call's order mode.
			request.IsRecommended = false;
			response = ((TopGatewayClient)GetApiClient()).Execute<LogisticsCompaniesGetResponse>(request, null);
			if (!IsResponseError(response))
			{
				WriteNewCompanies(writer, companies, response.LogisticsCompanies);
			}
			WriteText(writer, separator);

			WriteLineToWriter(writer, GetLocalizedText(186818));
			SetFields(request, GetLocalizedText(186382));
			// IsRecommended is still false from the fourth call.
			response = ((TopGatewayClient)GetApiClient()).Execute<LogisticsCompaniesGetResponse>(request, null);
			if (!IsResponseError(response))
			{
				WriteNewCompanies(writer, companies, response.LogisticsCompanies);
			}

			// Disposing the StreamWriter flushes its buffered text and by default also closes the
			// underlying stream, so the next call finds the stream already closed.
			DisposeWriter(writer);
			DisposeStream(stream);
		}

		/// <summary>
		/// Writes one formatted line for each company whose id has not yet been seen in this export
		/// and records that id. For example, if an earlier section wrote ids 5 and 7 and this list
		/// holds 7 and 9, only 9 is written. A null list makes the foreach throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void WriteNewCompanies(StreamWriter writer, Dictionary<long, LogisticsCompany> companies, List<LogisticsCompany> list)
		{
			foreach (LogisticsCompany company in list)
			{
				// Duplicates are checked before Add because Dictionary.Add throws on a key that
				// already exists.
				if (companies.ContainsKey(GetCompanyId(company)))
				{
					continue;
				}
				companies.Add(GetCompanyId(company), company);
				// The template receives index 0 as the id, 1 as the code, 2 as the name and 3 as
				// RegMailNo. A placeholder above index 3 makes string.Format throw a
				// FormatException.
				object[] args = new object[4];
				args[0] = GetCompanyId(company);
				args[1] = GetCompanyCode(company);
				args[2] = GetCompanyName(company);
				args[3] = GetRegMailNo(company);
				WriteLineToWriter(writer, FormatText(GetLocalizedText(186632), args));
			}
		}

		/// <summary>
		/// Runs once before the first member access and builds a path from the root path and the
		/// same resource text used for the export file name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static LogisticsCompanyExporter()
		{
			rootExportPath = CombinePath(GetRootPath(), GetLocalizedText(186232));
			shop = new Zenmetra.BLL.Shop();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRootPath()
		{
			return SysConfig.RootPath;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetParentDirectory(object c)
		{
			return Directory.GetParent((string)c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFullName(object c)
		{
			return ((FileSystemInfo)c).FullName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLocalizedText(int c)
		{
			return ResourceLookup.GetString2(c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CombinePath(object c, object d)
		{
			return Path.Combine((string)c, (string)d);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLoginInfos()
		{
			return ShopLoader.LoadShopCollection();
		}

		/// <summary>
		/// LoginInfoCollection.Get is called with the shop id passed in, and the caller always
		/// passes 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLoginInfo(object c, int shopId)
		{
			return ((LoginInfoCollection)c).Get(shopId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object OpenFileStream(object c, FileMode d, FileAccess e, FileShare g)
		{
			return File.Open((string)c, d, e, g);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUtf8Encoding()
		{
			return Encoding.UTF8;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteLineToWriter(object c, object d)
		{
			((TextWriter)c).WriteLine((string)d);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFields(object c, object d)
		{
			((LogisticsCompaniesGetRequest)c).Fields = (string)d;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetOrderMode(object c, object d)
		{
			((LogisticsCompaniesGetRequest)c).OrderMode = (string)d;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetApiClient()
		{
			// Every call in the export gets the client from this one shared static member.
			return ShopSyncService.SharedStore;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsResponseError(object c)
		{
			return ((TopResponse)c).IsError;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long GetCompanyId(object c)
		{
			return ((LogisticsCompany)c).Id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCompanyCode(object c)
		{
			return ((LogisticsCompany)c).Code;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCompanyName(object c)
		{
			return ((LogisticsCompany)c).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRegMailNo(object c)
		{
			return ((LogisticsCompany)c).RegMailNo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatText(object c, object d)
		{
			// The array is passed as the params argument, so each of its elements fills one
			// placeholder index.
			return string.Format((string)c, (object[])d);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteText(object c, object d)
		{
			((TextWriter)c).Write((string)d);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeWriter(object c)
		{
			((TextWriter)c).Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeStream(object c)
		{
			((Stream)c).Dispose();
		}
	}
}
