using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 字符串压缩（UTF-8 → GZip → Base64）及等待 CPU 空闲。
    /// </summary>
    public static class UtilHelper
    {
        public static string StringZip(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            using (var ms = new MemoryStream())
            {
                using (var gzip = new GZipStream(ms, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// StringZip 的逆运算；不是 Base64/GZip 内容时抛出异常。
        /// </summary>
        public static string StringUnZip(string text)
        {
            using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(text)), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 等到整机 CPU 占用低于 maxUsage（百分比）为止，每 intervalSeconds 秒检查一次；
        /// timeoutSeconds 为 -1 时不限时。取不到 CPU 占用时直接返回。
        /// </summary>
        public static void WaitForProcessorFree(float maxUsage, int intervalSeconds, int timeoutSeconds)
        {
            var watch = Stopwatch.StartNew();
            try
            {
                using (var counter = new PerformanceCounter("Processor", "% Processor Time", "_Total"))
                {
                    counter.NextValue();
                    while (true)
                    {
                        Thread.Sleep(1000);
                        if (counter.NextValue() < maxUsage || (timeoutSeconds >= 0 && watch.Elapsed.TotalSeconds >= timeoutSeconds))
                        {
                            return;
                        }
                        Thread.Sleep(intervalSeconds * 1000);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
