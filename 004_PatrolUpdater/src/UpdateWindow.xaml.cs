/*
 * Drives the updater's window through checking, downloading and installing. Check asks AutoUpdater
 * whether a newer version exists, then either offers the download button or starts the download at
 * once. DownloadUpdate fetches the package with a progress bar, relaunches the updater from a
 * temporary folder and shuts this instance down. Update installs a given package by unzipping it
 * into the install folder and starting the client. The close button is disabled while a download
 * or install runs.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using static PatrolUpdater.AutoUpdater;

namespace PatrolUpdater
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑:检查、下载、安装更新
    /// </summary>
    public partial class UpdateWindow : Window
    {
        private static readonly ILog Logger = LogManager.GetLogger("UpdateWindow");

        public UpdateWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 检查更新,有新版本时提供下载;强制更新的版本直接开始下载
        /// </summary>
        public async void Check()
        {
            StatusText.Text = "正在检查更新...";
            Version latestVersion = null;
            string desc = null;
            // CheckUpdate runs on a worker thread and writes its out values into the captured
            // locals. Those locals are read below, after the await, back on the UI thread.
            var result = await Task.Run(() => CheckUpdate(out latestVersion, out desc));
            Logger.Info($"CheckUpdate:{result} {latestVersion} {desc}");
            if (latestVersion != null)
                VersionText.Text = "最新版本:" + latestVersion;
            // Turns each literal "/n" in the description into a newline. A null description stays
            // null and adds nothing when concatenated below.
            desc = desc?.Replace("/n", "\n");
            switch (result)
            {
                case QueryVersionResult.HAS_NEW_VERSION:
                    StatusText.Text = desc + "\n是否现在更新?";
                    DownloadButton.Visibility = Visibility.Visible;
                    break;
                // For an abandoned version the download starts without asking the user.
                case QueryVersionResult.ABANDONED_VERSION:
                    StatusText.Text = desc + "\n当前版本已过时,开始更新...";
                    DownloadUpdate();
                    break;
                case QueryVersionResult.LATEST_VERSION:
                    StatusText.Text = "当前已是最新版本\n" + desc;
                    break;
                // Any other result, including a failed check, shows the description as the reason.
                default:
                    StatusText.Text = "检查更新失败:" + desc;
                    break;
            }
        }

        /// <summary>
        /// 下载升级压缩包,完成后从临时目录重启更新程序进行安装
        /// </summary>
        public async void DownloadUpdate()
        {
            DownloadButton.Visibility = Visibility.Collapsed;
            // Closing is blocked for the whole download and re-enabled only on failure; on success
            // the application shuts down instead.
            CloseButton.IsEnabled = false;
            DownloadProgress.Visibility = Visibility.Visible;
            StatusText.Text = "正在下载更新...";
            // Each progress value is posted to the UI thread through the Dispatcher, because the
            // bar may only be set there.
            var downloaded = await DownloadZipFile(progress => Dispatcher.BeginInvoke(new Action(() => DownloadProgress.Value = progress)));
            Logger.Info($"DownloadZipFile:{downloaded} {ZipFilePath}");
            // The relaunch is tried only after a successful download; a failure of either step
            // leads to the same message.
            if (downloaded && await RestartUpdaterExeInTempFolder())
            {
                Application.Current.Shutdown();
                return;
            }
            StatusText.Text = "更新下载失败";
            CloseButton.IsEnabled = true;
        }

        /// <summary>
        /// 解压升级包到客户端目录并重新启动客户端
        /// </summary>
        /// <exception cref="FileNotFoundException">升级压缩包不存在</exception>
        public void Update(string zipFilePath)
        {
            // The check runs before the async install starts, so a missing package reaches the
            // caller as an exception.
            if (!File.Exists(zipFilePath))
                throw new FileNotFoundException("无法找到升级压缩包", zipFilePath);
            Install(zipFilePath);
        }

        private async void Install(string zipFilePath)
        {
            CloseButton.IsEnabled = false;
            DownloadProgress.Visibility = Visibility.Visible;
            // The bar shows no percentage while unzipping, because UnZip takes no progress
            // callback.
            DownloadProgress.IsIndeterminate = true;
            StatusText.Text = "正在安装更新...";
            var unzipped = await UnZip(zipFilePath);
            Logger.Info($"UnZip:{unzipped} {zipFilePath} -> {InstallFolder}");
            DownloadProgress.IsIndeterminate = false;
            CloseButton.IsEnabled = true;
            if (!unzipped)
            {
                StatusText.Text = "更新安装失败";
                return;
            }
            StatusText.Text = "更新完成,正在启动客户端...";
            try
            {
                // Shutdown runs only if the client starts. Otherwise the error is shown and the
                // window stays open with Close enabled.
                Process.Start(new ProcessStartInfo(InstallExePath));
                Application.Current.Shutdown();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "客户端启动失败");
            }
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            DownloadUpdate();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
