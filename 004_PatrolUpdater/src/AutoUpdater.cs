/*
 * Updates a client installation from a zip downloaded from the version server. Paths come from the
 * updater's own executable, which sits in a subfolder of the client folder. CheckUpdate compares
 * the client executable's file version with the server's latest and forced-update versions.
 * DownloadZipFile saves the zip under InstallFolder\Temp and records InstallFolder and ZipFilePath
 * in static fields, so it must run before RestartUpdaterExeInTempFolder. That method copies the
 * updater into Temp and starts the copy with "Install <zip>". The copy then calls UnZip, which
 * kills running clients and extracts the zip over InstallFolder.
 */
using ICSharpCode.SharpZipLib.Zip;
using PatrolModel.App;
using PatrolWebApi;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace PatrolUpdater
{
    public class AutoUpdater
    {
        public enum QueryVersionResult
        {
            FAILED,
            ABANDONED_VERSION,
            HAS_NEW_VERSION,
            LATEST_VERSION
        }

        public static VersionInvoker Invoker = new VersionInvoker();

        /// <summary>
        /// This must stay above InstallFolder: static fields initialize in textual order, and
        /// InstallFolder's initializer derives its value from this path.
        /// </summary>
        private static string UpdaterExeFilePath = Assembly.GetExecutingAssembly().Location;

        public static string ZipFilePath;

        /// <summary>
        /// In the copy started from InstallFolder\Temp, UpdaterFileDir is InstallFolder\Temp, so
        /// this default becomes InstallFolder itself. That is how the copy extracts into the folder
        /// chosen before the restart.
        /// </summary>
        public static string InstallFolder = PatrolFileDir;

        private static string UpdaterFileDir { get { return UpdaterExeFilePath.Remove(UpdaterExeFilePath.LastIndexOf("\\")); } }

        private static string PatrolFileDir { get { return UpdaterFileDir.Remove(UpdaterFileDir.LastIndexOf("\\")); } }

        public static string PatrolExeFilePath { get { return PatrolFileDir + "\\PatrolClient.exe"; } }

        public static string InstallExePath { get { return InstallFolder + "\\PatrolClient.exe"; } }

        private static void ShutdownPatrolClient()
        {
            foreach (var item in Process.GetProcesses())
            {
                // The match is by substring, so every process whose name contains "PatrolClient"
                // is killed except names that also contain "PatrolClientUpdater". Each kill is
                // awaited so no files stay locked during extraction.
                if (item.ProcessName.Contains("PatrolClient") && !item.ProcessName.Contains("PatrolClientUpdater"))
                {
                    item.Kill();
                    item.WaitForExit();
                }
            }
        }

        /// <summary>
        /// Recursively copies a directory tree. It creates missing target folders and overwrites
        /// files that already exist.
        /// </summary>
        private static void CopyDir(string fromDir, string toDir)
        {
            if (!Directory.Exists(toDir))
            {
                Directory.CreateDirectory(toDir);
            }
            foreach (string f in Directory.GetFiles(fromDir))
            {
                string name = Path.GetFileName(f);
                string dest = Path.Combine(toDir, name);
                File.Copy(f, dest, true);
            }
            foreach (string d in Directory.GetDirectories(fromDir))
            {
                string name = Path.GetFileName(d);
                string dest = Path.Combine(toDir, name);
                CopyDir(d, dest);
            }
        }

        public static Version GetClientVersion()
        {
            try
            {
                // A missing client executable is reported with a readable message. A file without
                // a version string still makes the parse throw, and CheckUpdate turns that into
                // FAILED.
                return Version.Parse(FileVersionInfo.GetVersionInfo(PatrolExeFilePath).FileVersion);
            }
            catch (FileNotFoundException)
            {
                throw new Exception("未找到巡检客户端,更新失败");
            }
        }

        public static QueryVersionResult CheckUpdate(out Version latestVersion, out String desc)
        {
            try
            {
                Version clientVersion = GetClientVersion();
                var response = Invoker.QueryLatestVersion("windows");
                if (response.IsSuccessful)
                {
                    latestVersion = Version.Parse(response.Content.LatestVersion);
                    var forceUpdateVersion = Version.Parse(response.Content.ForceUpdateVersion);
                    desc = response.Content.Description;
                    // A forced-update version above the latest, or a client newer than the
                    // server's latest, is treated as inconsistent data and reported as FAILED.
                    if (forceUpdateVersion > latestVersion || clientVersion > latestVersion)
                        throw new Exception("服务器版本信息异常");
                    if (clientVersion == latestVersion)
                    {
                        return QueryVersionResult.LATEST_VERSION;
                    }
                    else if (clientVersion <= forceUpdateVersion)
                    {
                        return QueryVersionResult.ABANDONED_VERSION;
                    }
                    else
                    {
                        return QueryVersionResult.HAS_NEW_VERSION;
                    }
                }
                else
                {
                    desc = "版本信息获取失败";
                }
            }
            catch (Exception e)
            {
                desc = e.Message;
            }
            latestVersion = null;
            return QueryVersionResult.FAILED;
        }

        public static async Task<bool> DownloadZipFile(Action<double> progressCallback, string installFolder = null)
        {
            // This is set before the download and stays set even if the download fails. Later
            // steps read it from the static field.
            InstallFolder = installFolder ?? PatrolFileDir;
            string zipFileName = await Invoker.DownloadLatestVersion(InstallFolder + "\\Temp", progressCallback);
            // A null file name from the invoker means the download failed, and ZipFilePath keeps
            // its previous value.
            if (zipFileName != null)
            {
                ZipFilePath = InstallFolder + "\\Temp\\" + zipFileName;
                return true;
            }
            return false;
        }


        public static async Task<bool> RestartUpdaterExeInTempFolder()
        {
            return await Task.Factory.StartNew(() =>
            {
                try
                {
                    var updatePath = UpdaterFileDir;
                    var tempFolder = InstallFolder + "\\Temp";
                    CopyDir(updatePath, tempFolder);
                    // The copy runs from Temp, so the install can overwrite the original updater
                    // files while the copy is running.
                    System.Diagnostics.Process.Start(new ProcessStartInfo(InstallFolder + "\\Temp\\PatrolUpdater.exe", "Install " + ZipFilePath));
                    return true;
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, e.ToString());
                    return false;
                }
            });
        }

        public static async Task<bool> UnZip(string zipFilePath)
        {
            return await Task.Factory.StartNew(() =>
           {
               try
               {
                   // The clients are stopped inside the background task just before extraction, so
                   // their files are not in use when they are overwritten.
                   ShutdownPatrolClient();
                   FastZip fastZip = new FastZip();
                   fastZip.ExtractZip(zipFilePath, InstallFolder, "");
                   return true;
               }
               catch (Exception e)
               {
                   MessageBox.Show(e.Message, e.ToString());
                   return false;
               }
           });

        }
    }
}
