using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 单个文件的 gzip 压缩/解压，以及整个目录的 zip 压缩/解压。
    /// </summary>
    public static class GZIPHelper
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(GZIPHelper));

        public static bool GZipFile(string sourceFile, string gzipFile)
        {
            try
            {
                using (var source = File.OpenRead(sourceFile))
                using (var target = new GZipOutputStream(File.Create(gzipFile)))
                {
                    source.CopyTo(target);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("GZipFile " + sourceFile, ex);
                return false;
            }
        }

        public static void UnGzipFile(string gzipFile, string targetFile)
        {
            using (var source = new GZipInputStream(File.OpenRead(gzipFile)))
            using (var target = File.Create(targetFile))
            {
                source.CopyTo(target);
            }
        }

        /// <summary>
        /// 把目录 dir 下的所有文件（含子目录）压缩到 zipFile，level 为压缩级别 0-9。
        /// </summary>
        public static bool CompressDirectory(string dir, string zipFile, int level, int bufferSize)
        {
            try
            {
                var buffer = new byte[bufferSize];
                using (var zip = new ZipOutputStream(File.Create(zipFile)))
                {
                    zip.SetLevel(level);
                    foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    {
                        string name = file.Substring(dir.TrimEnd(Path.DirectorySeparatorChar).Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                        zip.PutNextEntry(new ZipEntry(name) { DateTime = File.GetLastWriteTime(file) });
                        using (var source = File.OpenRead(file))
                        {
                            int count;
                            while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                zip.Write(buffer, 0, count);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("CompressDirectory " + dir, ex);
                return false;
            }
        }

        /// <summary>
        /// 把 zip 包 zipFile 解压到目录 targetDir。
        /// </summary>
        public static bool Extract(string zipFile, string targetDir, int bufferSize)
        {
            try
            {
                var buffer = new byte[bufferSize];
                using (var zip = new ZipInputStream(File.OpenRead(zipFile)))
                {
                    ZipEntry entry;
                    while ((entry = zip.GetNextEntry()) != null)
                    {
                        string path = Path.Combine(targetDir, entry.Name.Replace('/', Path.DirectorySeparatorChar));
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(path);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        using (var target = File.Create(path))
                        {
                            int count;
                            while ((count = zip.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                target.Write(buffer, 0, count);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Extract " + zipFile, ex);
                return false;
            }
        }
    }
}
