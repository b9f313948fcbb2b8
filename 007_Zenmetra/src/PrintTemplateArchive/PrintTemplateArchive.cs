/*
 * Packs print templates into a zip archive and extracts such an archive back into a folder.
 * ZipPrintTemplates puts each template's file, its preview image and its non-URL image items under
 * a folder named after the template file, copying every file through AddFileToZip. UnzipTemplates
 * walks the entries, maps each name under a target root with ResolveEntryPath, creates folders and
 * copies bytes. The small static helpers each wrap one stream, path or entry call on object-typed
 * arguments.
 */
using DevExpress.Xpf.Printing;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;

namespace PrintTemplateArchive {
    partial class PrintTemplateArchive {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        /// <summary>
        /// d is the archive path cast to string, and entries use level 9 compression. For example,
        /// C:\t\Invoice.repx becomes the entry Invoice\Invoice.repx.
        /// </summary>
        internal static void ZipPrintTemplates(List<Zenmetra.ViewModels.KDPrintTemplate> c, object d) {
			ZipOutputStream e = new ZipOutputStream(File.Create((string)d));
			try {
				e.SetLevel(9);
				foreach (Zenmetra.ViewModels.KDPrintTemplate g in c) {
					string i = Path.GetFileNameWithoutExtension(g.TemplateFileName);
					string k = Path.GetFileName(g.TemplateFileName);
					var n = new ZipEntry(Path.Combine(i, k));
					AddFileToZip(e, n, g.TemplateFileName);
					if (g.image != null) {
						// This rewrites the template object's image path in place, dropping a
						// leading backslash so that Path.Combine treats it as relative to
						// DataRootPath.
						g.image = g.image.Replace('/', '\\');
					}
					if (!string.IsNullOrEmpty(g.image)) {
						if (g.image.StartsWith(@"\")) {
							g.image = g.image.Substring(@"\".Length);
						}
						string o = Path.Combine(Zenmetra.Utility.SysConfig.DataRootPath, g.image);
						// A missing preview image is skipped silently.
						if (File.Exists(o)) {
							n = new ZipEntry(Path.Combine(i, Path.GetFileName(g.image)));
							AddFileToZip(e, n, o);
						}
					}
					// p tracks file names already written for this template, so same-named images
					// from different folders yield one image/ entry.
					List<string> p = new List<string>();
					foreach (Zenmetra.ViewModels.KDPrintTemplateImage r in g.ImageItems) {
						if (!string.IsNullOrEmpty(r.ImagePath)) {
							// Paths starting with "url", in any letter case, are not archived.
							// Other paths are not checked for existence, so a missing file makes
							// OpenFileForRead throw.
							if (!r.ImagePath.ToLower().StartsWith("url")) {
								r.ImagePath = r.ImagePath.Replace('/', '\\');
								if (r.ImagePath.StartsWith(@"\")) {
									r.ImagePath = r.ImagePath.Substring(1);
								}
								string o = Path.Combine(Zenmetra.Utility.SysConfig.DataRootPath, r.ImagePath);
								string s = Path.GetFileName(o);
								n = new ZipEntry(Path.Combine(i, "image/" + s));
								if (!p.Contains(s)) {
									AddFileToZip(e, n, o);
									p.Add(s);
								}
							}
						}
					}
				}
				e.Finish();
				e.Close();
			} finally {
				if (e != null) { ((IDisposable)(e)).Dispose(); }
			}
		}
		/// <summary>
		/// This stamps the entry with local time and opens it on the zip stream. It then copies the
		/// file in 4096-byte chunks, with the last pass writing zero bytes.
		/// </summary>
		internal static void AddFileToZip(object c, object d, object e) {
			SetEntryDateTime(d, GetCurrentTime());
			PutNextZipEntry(c, d);
			byte[] g = new byte[4096];
			try {
				using (FileStream i = (FileStream)OpenFileForRead(e)) {
					int k;
					do {
						k = ReadStreamBytes(i, g, 0, g.Length);
						WriteStreamBytes(c, g, 0, k);
					} while (k > 0);
				}
			} catch {
				throw;
			}
		}
		/// <summary>
		/// c is the archive path and d the target folder. Entries resolving outside d are skipped,
		/// and directory entries, whose file name is empty, only create folders.
		/// </summary>
		internal static void UnzipTemplates(object c, object d) {
			ZipInputStream e = new ZipInputStream((Stream)OpenFileForRead(c));
			try {
				while (true) {
					ZipEntry g = (ZipEntry)GetNextZipEntry(e);
					if (g == null) break;
					string t = ResolveEntryPath((string)d, g.Name);
					if (t == null) continue;
					string i = Path.GetDirectoryName(g.Name);
					string k = Path.GetFileName(g.Name);
					if (i.Length > 0) {
						Directory.CreateDirectory(Path.Combine((string)d, i));
					}
					if (k != string.Empty) {
						using (FileStream n = File.Create(t)) {
							byte[] p = new byte[4096];
							while (true) {
								int q = e.Read(p, 0, p.Length);
								if (q <= 0) break;
								n.Write(p, 0, q);
							}
						}
					}
				}
			} finally {
				if (e != null) { ((IDisposable)(e)).Dispose(); }
			}
		}
		/// <summary>
		/// This resolves name against root, or against the current directory when root is empty. It
		/// returns the full path only if it starts with root plus a separator, ignoring case, and
		/// otherwise returns null. For example, root C:\out with ..\x.txt gives C:\x.txt, so the
		/// result is null.
		/// </summary>
		private static string ResolveEntryPath(string root, string name) {
			string b = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
			if (!b.EndsWith(Path.DirectorySeparatorChar.ToString())) {
				b += Path.DirectorySeparatorChar;
			}
			string f = Path.GetFullPath(Path.Combine(b, name));
			return f.StartsWith(b, StringComparison.OrdinalIgnoreCase) ? f : null;
		}
		public PrintTemplateArchive() {
			InitializeDependencies();
			CallBaseConstructor(this);
		}
		internal static System.DateTime GetCurrentTime() {
			return System.DateTime.Now;
		}
		internal static void SetEntryDateTime(object c, System.DateTime d) {
			((ZipEntry)c).DateTime = d;
		}
		internal static void PutNextZipEntry(object c, object d) {
			((ZipOutputStream)c).PutNextEntry((ZipEntry)d);
		}
		internal static object OpenFileForRead(object c) {
			return File.OpenRead((string)c);
		}
		internal static int ReadStreamBytes(object c, object d, int e, int g) {
			return ((Stream)c).Read((byte[])d, e, g);
		}
		internal static void WriteStreamBytes(object c, object d, int e, int g) {
			((Stream)c).Write((byte[])d, e, g);
		}
		internal static void DisposeObject(object c) {
			((IDisposable)c).Dispose();
		}
		internal static bool ReturnTrue() {
			return true;
		}
		internal static bool ReturnFalse() {
			return false;
		}
		internal static object GetEntryName(object c) {
			return ((ZipEntry)c).Name;
		}
		internal static object GetDirectoryPath(object c) {
			return Path.GetDirectoryName((string)c);
		}
		internal static object GetFileNameOnly(object c) {
			return Path.GetFileName((string)c);
		}
		internal static int GetStringLength(object c) {
			return ((string)c).Length;
		}
		internal static object CombinePaths(object c, object d) {
			return Path.Combine((string)c, (string)d);
		}
		internal static object CreateDirectoryPath(object c) {
			return Directory.CreateDirectory((string)c);
		}
		internal static bool AreStringsNotEqual(object c, object d) {
			return (string)c != (string)d;
		}
		internal static object CreateFileStream(object c) {
			return File.Create((string)c);
		}
		/// <summary>
		/// This returns null when no entries remain, which ends the UnzipTemplates loop.
		/// </summary>
		internal static object GetNextZipEntry(object c) {
			return ((ZipInputStream)c).GetNextEntry();
		}
		internal static void InitializeDependencies() {
			Startup.Initializer.Warmup();
		}
	}
}
