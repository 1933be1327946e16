/*
 * Runs a startup version check: the constructor triggers CheckUpdate, which reads this assembly's
 * file version, asks the server for the latest Windows version on a background task, and chooses a
 * path from the comparison result. Each path ends by closing this window and opening the login
 * window, by starting the updater and shutting down, or by waiting for the user's choice through
 * the CUpdate, CClose and CIgnore commands. WaitAndRun is shared by every path: it animates the
 * progress bar for a delay and then runs the given action. LatestVersion links the check to
 * IgnoreVersion, and SettingManager holds the persisted ignore, auto-update and last-check values.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Settings;
using PatrolClient.Utils;
using PatrolClient.View;
using PatrolModel.Extention;
using PatrolWebApi;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// View model for the version-check window; each bound property raises change notification
    /// through SetProperty only when its value actually changes.
    /// </summary>
    public class CheckVersionViewModel : BindableBase
    {
        /// <summary>
        /// 当前版本号
        /// </summary>
        private string _VersionInfo;
        /// <summary>
        /// 当前版本号
        /// </summary>
        public string VersionInfo
        {
            get { return _VersionInfo; }
            set { SetProperty(ref _VersionInfo, value); }
        }


        /// <summary>
        /// 更新状态
        /// </summary>
        private string _Status;
        /// <summary>
        /// 更新状态
        /// </summary>
        public string Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }


        /// <summary>
        /// 控制更新选项是否显示
        /// </summary>
        private bool _ShowOptions;
        /// <summary>
        /// 控制更新选项是否显示
        /// </summary>
        public bool ShowOptions
        {
            get { return _ShowOptions; }
            set { SetProperty(ref _ShowOptions, value); }
        }

        private bool _ShowProgress;
        /// <summary>
        /// 控制是否显示进度条
        /// </summary>
        public bool ShowProgress
        {
            get { return _ShowProgress; }
            set { SetProperty(ref _ShowProgress, value); }
        }
        /// <summary>
        /// 进度条false:有进度
        /// </summary>
        private bool _Indeterminate = true;
        /// <summary>
        /// 进度条false:有进度
        /// </summary>
        public bool Indeterminate
        {
            get { return _Indeterminate; }
            set { SetProperty(ref _Indeterminate, value); }
        }
        /// <summary>
        /// 进度条 假装进度0-100
        /// </summary>
        private int _ProgressValue;
        /// <summary>
        /// 进度条 假装进度0-100
        /// </summary>
        public int ProgressValue
        {
            get { return _ProgressValue; }
            set { SetProperty(ref _ProgressValue, value); }
        }

        public DelegateCommand CUpdate { get; set; }
        public DelegateCommand CClose { get; set; }
        public DelegateCommand CIgnore { get; set; }

        /// <summary>
        /// Kept so Close can hide and close the owning window.
        /// </summary>
        private Window CheckVersionWindow;

        /// <summary>
        /// 从服务端获取的最新版本号
        /// </summary>
        private string LatestVersion;

        public CheckVersionViewModel(Window checkVersionWindow)
        {
            CheckVersionWindow = checkVersionWindow;

            CUpdate = new DelegateCommand(ShutdownAndRunUpdater);
            CClose = new DelegateCommand(Close);
            CIgnore = new DelegateCommand(IgnoreVersion);
            // CheckUpdate is async void and is not awaited, so the constructor returns at its
            // first await while the check goes on.
            CheckUpdate();
        }


        /// <summary>
        /// 检测客户端版本并更新
        /// </summary>
        private async void CheckUpdate()
        {
            var me = Assembly.GetExecutingAssembly();

            var versionInfo = FileVersionInfo.GetVersionInfo(me.Location);

            // A version made only of the file version's components, shown to the user and compared
            // with the server's answer.
            Version clientVersion = Version.Parse(versionInfo.FileVersion);

            VersionInfo = $"Version: {clientVersion}\n";
            try
            {
                Status = "";
                ShowProgress = true;

                Status = "正在连接服务器...\n";

                // The query runs on a pool thread so the window stays responsive; after the await,
                // execution resumes on the captured context.
                var res = await Task.Factory.StartNew(() => new VersionInvoker().QueryLatestVersion("windows"));
                ShowProgress = false;
                if (res.IsSuccessful)
                {
                    // The last-check time is recorded and saved only when the server answered
                    // successfully.
                    SettingManager.Instance.LastCheckVersionTime = DateTime.Now;
                    //保存最后一次检测更新时间
                    SettingManager.Instance.SaveIniFileData();

                    switch (ClientVersionExtension.Compare(res.Content, clientVersion))
                    {
                        case ClientVersionExtension.VersionCompareResult.LATEST:
                        case ClientVersionExtension.VersionCompareResult.SERVER_VERISON_ERROR:
                        // Latest, server-version error and any unknown result share the "no
                        // update" path: report it and go to login after the default 3000 ms.
                        default:
                            Status += "未发现可用更新...\n正在启动客户端...";
                            await WaitAndRun(Close);
                            break;
                        case ClientVersionExtension.VersionCompareResult.HAS_UPDATE:
                            // Match is by exact text, so an ignored version only suppresses the
                            // offer when the server string has the same form as Version.ToString.
                            if (SettingManager.Instance.IgnoreVersion.ToString() == res.Content.LatestVersion)
                            {
                                goto case ClientVersionExtension.VersionCompareResult.LATEST;
                            }
                            LatestVersion = res.Content.LatestVersion;
                            //propose update
                            Status += $"发现新版本:{res.Content.LatestVersion}\n";
                            // Turns literal "/n" sequences in the server description into real
                            // line breaks.
                            Status += res.Content.Description.Replace("/n", "\n") + "\n";
                            if (SettingManager.Instance.AutoUpdate)
                            {
                                Status += $"开始更新...\n";
                                Status += $"您可以在[系统管理]-[设置]中取消自动更新...\n";
                                // With auto-update on, the user gets a 5 s countdown before the
                                // updater starts; otherwise the buttons are shown and control
                                // waits for a command.
                                await WaitAndRun(ShutdownAndRunUpdater, 5000);
                            }
                            else
                            {
                                Status += $"是否现在更新?";
                                ShowOptions = true;
                            }
                            break;
                        case ClientVersionExtension.VersionCompareResult.FORCE_UPDATE:
                            Status += $"发现重要更新,自动开始更新...\n";
                            await WaitAndRun(ShutdownAndRunUpdater, 3500);
                            break;
                        case ClientVersionExtension.VersionCompareResult.CLIENT_VERSION_ERROR:
                            Status += $"客户端版本信息异常,请去官网下载最新版本软件";
                            await WaitAndRun(Close, 5000);
                            break;
                    }
                    // A successful response ends here, so the final five-second wait below runs
                    // only after a failed response or an exception.
                    return;
                }
                else
                {
                    //服务器连接失败:
                    Status += $"服务器连接失败:{res.Message}";
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "服务器连接失败,请检查网络连接");
            }
            await WaitAndRun(Close, 5000);
        }
        /// <summary>
        /// 使某任务等待并执行命令
        /// </summary>
        /// <param name="action">要执行的方法</param>
        /// <param name="waitTime">等待的时间,若无则需要传入0</param>
        /// <returns></returns>
        private async Task WaitAndRun(Action action, int waitTime = 3000)
        {
            // With waitTime 0 the action runs at once. With 5000 the loop makes 50 steps of 100
            // ms, giving ProgressValue 0, 2, 4 … 98; with 3000 it gives 0, 3, 6 … 96.
            if (waitTime > 0)
            {
                await Task.Factory.StartNew(() =>
                {
                    ShowProgress = true;
                    Indeterminate = false;
                    for (int i = 0; i < waitTime; i += 100)
                    {
                        ProgressValue = (int)(i * 100.0 / waitTime);
                        Thread.Sleep(100);
                    }
                });
            }

            action?.Invoke();
        }


        /// <summary>
        /// 关闭版本窗口
        /// </summary>
        private void Close()
        {
            // Hides this window, opens a new login window, then closes this one.
            CheckVersionWindow.Hide();
            new LoginWindow().Show();
            CheckVersionWindow?.Close();
        }
        /// <summary>
        /// 忽略版本更新
        /// </summary>
        private async void IgnoreVersion()
        {
            try
            {
                // Stores the offered version as ignored only if it parses; in either case the
                // window then closes to login.
                if (Version.TryParse(LatestVersion, out Version ignoreVersion))
                {
                    SettingManager.Instance.IgnoreVersion = ignoreVersion;
                    SettingManager.Instance.SaveIniFileData();
                }

                await WaitAndRun(Close, 0);
            }
            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// 启动Updater并关闭客户端
        /// </summary>
        private void ShutdownAndRunUpdater()
        {
            try
            {
                // Starts the updater from the Updater folder with the "Download" argument, then
                // shuts the whole application down; if starting fails, the message box appears and
                // the client keeps running.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = AssemblyUtil.GetFilePath("PatrolUpdater.exe", "Updater"),
                    Arguments = "Download"
                };

                Process.Start(startInfo);

                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "更新程序运行失败");
            }
        }
    }
}
