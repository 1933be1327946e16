/*
 * Resolves folders and file paths relative to the running executable, creating folders that are
 * missing.
 */
using System;
using System.IO;
using System.Reflection;

namespace PatrolClient.Utils
{
    public class AssemblyUtil
    {
        static private readonly Assembly Assembly = Assembly.GetExecutingAssembly();

        static public string GetExeDir()
        {
            // Cuts the path at its last backslash, so C:\App\Patrol.exe gives C:\App.
            return Assembly.Location.Remove(Assembly.Location.LastIndexOf("\\"));
        }

        /// <summary>
        /// Appends each name as a nested folder and creates the result if it is missing. With no
        /// names it returns the executable folder.
        /// </summary>
        static public string GetDir(params string[] dirName)
        {
            string relativeDir = "";
            foreach (string s in dirName)
            {
                relativeDir += "\\" + s;
            }
            string result = GetExeDir() + relativeDir;
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }

        /// <summary>
        /// Only the folders are created; the file itself is not checked or created.
        /// </summary>
        static public string GetFilePath(string fileName, params string[] dirName)
        {
            return GetDir(dirName) + "\\" + fileName;
        }
    }
}
