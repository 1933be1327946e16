using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PatrolClient.Utils
{
    /// <summary>
    /// Reads and writes "key=value" entries under [section] headers of the client's ini file
    /// (UTF-8). A missing file, section or key reads as null; writing adds whatever is missing.
    /// </summary>
    public static class IniFileUtil
    {
        public const string Section_Settings = "Settings";
        public const string Section_Login = "Login";
        public const string Section_AppInfo = "AppInfo";
        public const string Section_CompanyInfo = "CompanyInfo";

        public static string FilePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PatrolClient.ini");

        private static readonly object locker = new object();

        public static string ReadString(string section, LanKey key)
        {
            lock (locker)
            {
                var lines = ReadLines();
                int index = FindKey(lines, section, key.ToString(), out _);
                return index < 0 ? null : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
            }
        }

        public static void WriteString(string section, LanKey key, string value)
        {
            lock (locker)
            {
                var lines = ReadLines();
                string entry = $"{key}={value}";
                int index = FindKey(lines, section, key.ToString(), out int sectionEnd);
                if (index >= 0)
                    lines[index] = entry;
                else if (sectionEnd >= 0)
                    lines.Insert(sectionEnd, entry);
                else
                    lines.AddRange(new[] { $"[{section}]", entry });
                File.WriteAllLines(FilePath, lines, new UTF8Encoding(false));
            }
        }

        private static List<string> ReadLines()
        {
            return File.Exists(FilePath) ? new List<string>(File.ReadAllLines(FilePath)) : new List<string>();
        }

        /// <summary>
        /// Index of the key's line in the section, or -1; sectionEnd is where a new key of the
        /// section goes (after its last entry), or -1 when the section is missing.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = line.Equals($"[{section}]", StringComparison.OrdinalIgnoreCase);
                    if (inSection) sectionEnd = i + 1;
                    continue;
                }
                if (!inSection || line.Length == 0 || line.StartsWith(";")) continue;
                sectionEnd = i + 1;
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim() == key)
                    return i;
            }
            return -1;
        }
    }
}
