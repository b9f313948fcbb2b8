using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenmetra.Utility
{
    /// <summary>
    /// INI 文件读写。节名和键名不区分大小写；文件、节或键不存在时返回默认值，写入时自动创建。
    /// </summary>
    public static class IniAccess
    {
        private static readonly object SyncRoot = new object();

        public static string GetString(string file, string section, string key, string defValue)
        {
            lock (SyncRoot)
            {
                var lines = ReadLines(file);
                int index = FindKey(lines, section, key);
                if (index < 0)
                {
                    return defValue;
                }
                string line = lines[index];
                return line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        public static int GetInt(string file, string section, string key, int defValue)
        {
            int value;
            return int.TryParse(GetString(file, section, key, ""), out value) ? value : defValue;
        }

        public static void WriteString(string file, string section, string key, string value)
        {
            lock (SyncRoot)
            {
                var lines = ReadLines(file);
                string entry = key + "=" + value;
                int index = FindKey(lines, section, key);
                if (index >= 0)
                {
                    lines[index] = entry;
                }
                else
                {
                    int sectionIndex = FindSection(lines, section);
                    if (sectionIndex < 0)
                    {
                        lines.Add("[" + section + "]");
                        lines.Add(entry);
                    }
                    else
                    {
                        int end = sectionIndex + 1;
                        while (end < lines.Count && !IsSection(lines[end]))
                        {
                            end++;
                        }
                        while (end > sectionIndex + 1 && lines[end - 1].Trim().Length == 0)
                        {
                            end--;
                        }
                        lines.Insert(end, entry);
                    }
                }
                WriteLines(file, lines);
            }
        }

        public static void WriteInt(string file, string section, string key, int value)
        {
            WriteString(file, section, key, value.ToString());
        }

        public static void DelKey(string file, string section, string key)
        {
            lock (SyncRoot)
            {
                var lines = ReadLines(file);
                int index = FindKey(lines, section, key);
                if (index >= 0)
                {
                    lines.RemoveAt(index);
                    WriteLines(file, lines);
                }
            }
        }

        private static List<string> ReadLines(string file)
        {
            return File.Exists(file) ? new List<string>(File.ReadAllLines(file, Encoding.UTF8)) : new List<string>();
        }

        private static void WriteLines(string file, List<string> lines)
        {
            string dir = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllLines(file, lines.ToArray(), new UTF8Encoding(false));
        }

        private static bool IsSection(string line)
        {
            line = line.Trim();
            return line.StartsWith("[") && line.EndsWith("]");
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (IsSection(lines[i]) && string.Equals(lines[i].Trim().Trim('[', ']').Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            int start = FindSection(lines, section);
            if (start < 0)
            {
                return -1;
            }
            for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                string line = lines[i];
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith(";") && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
