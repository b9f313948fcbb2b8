using System;

namespace Zenmetra.Utility
{
    public static class FileHelper
    {
        /// <summary>
        /// Divides by 1024 until the value is below 1024 and appends the matching unit. Math.Round
        /// rounds halves to even. For example, 8589934592 gives "8GB" and 1536 gives "2KB".
        /// </summary>
        public static string HumanReadableFilesize(double size)
        {
            String[] units = new String[] { "B", "KB", "MB", "GB", "TB", "PB" };
            double mod = 1024.0;
            int i = 0;
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            return Math.Round(size) + units[i];
        }
    }
}
