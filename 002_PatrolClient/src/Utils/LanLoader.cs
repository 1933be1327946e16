using DravaRo;
using System;
using System.Collections.Generic;
using System.IO;

namespace PatrolClient.Utils
{
    /// <summary>
    /// Reads the language strings file (one "key=text" a line, UTF-8, "\n" for a line break) once
    /// and looks texts up by key; arguments are formatted into {0}, {1}... A key the file lacks
    /// comes back as the key itself.
    /// </summary>
    public static class LanLoader
    {
        public static readonly string FILE_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lan", "zh_CN.lan");

        private static Dictionary<string, string> texts;

        private static Dictionary<string, string> Texts
        {
            get
            {
                if (texts == null)
                {
                    var dic = new Dictionary<string, string>();
                    foreach (var line in File.ReadAllLines(FILE_PATH))
                    {
                        int index = line.IndexOf('=');
                        if (index > 0 && !line.StartsWith("#"))
                        {
                            dic[line.Substring(0, index).Trim()] = line.Substring(index + 1).Replace("\\n", "\n");
                        }
                    }
                    texts = dic;
                }
                return texts;
            }
        }

        public static string Load(LanKey key, params object[] args)
        {
            return Load(key.ToString(), args);
        }

        public static string Load(string key, params object[] args)
        {
            string text = Texts.TryGetValue(key, out var value) ? value : key;
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }

        /// <summary>
        /// The text of a device result, e.g. TResult.TIMEOUT gives the text of key TResult_TIMEOUT.
        /// </summary>
        public static string ToLanString(this TResult result)
        {
            return Load("TResult_" + result);
        }
    }
}
