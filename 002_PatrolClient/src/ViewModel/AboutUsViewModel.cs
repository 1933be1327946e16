/*
 * Backs the About dialog. The constructor reads the application name and company details from the
 * INI file and takes the version from the running assembly's file version. The check-update
 * command queries the latest Windows client version and compares it with that local version.
 * Depending on the result, it reports status or offers to start the separate updater and shut the
 * app down. Every failure along that path ends in a message box rather than an exception.
 */
using PatrolModel.App;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Settings;
using PatrolClient.Utils;
using PatrolClient.View;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using PatrolModel.Extention;
using PatrolWebApi;

namespace PatrolClient.ViewModel
{
    class AboutUsViewModel : AbstractPopupViewModel
    {
        public string AppName { get; set; }
        public string AppVersion { get; set; }

        public Version PatrolVersion;
        //版权信息标识的是软件公司的名称
        public string CompanyCopyright { get; set; }
        //软件公司的名称
        public string CompanyName { get; set; }
        //软件公司的地址
        public string CompanyAddress { get; set; }
        //软件公司的电话
        public string CompanyTel { get; set; }
        //软件公司的网站
        public string CompanyWebsite { get; set; }

        public DelegateCommand CCheckUpdate { get; set; }

        public AboutUsViewModel()
        {
            Title = "关于我们";
            AppName = IniFileUtil.ReadString(IniFileUtil.Section_AppInfo, LanKey.APP_NAME);
            var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // Version.Parse throws if the file version is missing or not in dotted numeric form,
            // so the dialog's constructor fails in that case.
            PatrolVersion = Version.Parse(info.FileVersion);
            AppVersion = Version.Parse(info.FileVersion).ToString();
            CompanyCopyright = IniFileUtil.ReadString(IniFileUtil.Section_CompanyInfo, LanKey.COMPANY_COPYRIGHT);
            CompanyName = IniFileUtil.ReadString(IniFileUtil.Section_CompanyInfo, LanKey.COMPANY_NAME);
            CompanyAddress = IniFileUtil.ReadString(IniFileUtil.Section_CompanyInfo, LanKey.COMPANY_ADDRESS);
            CompanyTel = IniFileUtil.ReadString(IniFileUtil.Section_CompanyInfo, LanKey.COMPANY_TEL);
            CompanyWebsite = IniFileUtil.ReadString(IniFileUtil.Section_CompanyInfo, LanKey.COMPANY_WEBSITE);
            CCheckUpdate = new DelegateCommand(CheckUpdateClick);
        }

        private void CheckUpdateClick()
        {
            VersionInvoker invoker = new VersionInvoker();
            try
            {
                // Runs synchronously on the calling thread, so the dialog waits until the server
                // answers or the call throws.
                var response = invoker.QueryLatestVersion("windows");
                if (response.IsSuccessful)
                {
                    // The comparison result picks one of five cases. A value outside them falls
                    // through the switch and shows nothing.
                    switch (response.Content.Compare(PatrolVersion))
                    {
                        case PatrolModel.Extention.ClientVersionExtension.VersionCompareResult.LATEST:
                            MessageBox.Show("当前已是最新版本");
                            break;
                        case PatrolModel.Extention.ClientVersionExtension.VersionCompareResult.HAS_UPDATE:
                            MessageBoxResult result = MessageBox.Show("是否现在更新?", "有新的版本",
                                MessageBoxButton.OKCancel);
                            if (result == MessageBoxResult.OK)
                            {
                                ShutdownAndRunUpdater();
                            }
                            break;
                        case PatrolModel.Extention.ClientVersionExtension.VersionCompareResult.FORCE_UPDATE:
                            // Same flow as the optional update but with a warning icon; cancelling
                            // still leaves the app running.
                            MessageBoxResult _result = MessageBox.Show("点击确定开始更新", "当前版本已过时",
                                MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                            if (_result == MessageBoxResult.OK)
                            {
                                ShutdownAndRunUpdater();
                            }
                            break;
                        case PatrolModel.Extention.ClientVersionExtension.VersionCompareResult.SERVER_VERISON_ERROR:
                            MessageBox.Show("服务器版本信息异常");
                            break;
                        case PatrolModel.Extention.ClientVersionExtension.VersionCompareResult.CLIENT_VERSION_ERROR:
                            MessageBox.Show("客户端版本信息异常,请去官网下载最新版本软件");
                            break;
                    }
                }
                else
                {
                    MessageBox.Show("更新获取失败");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "更新获取失败");
            }
        }

        private void ShutdownAndRunUpdater()
        {
            try
            {
                // The updater path is built from the executing assembly's folder. For example,
                // C:\App\PatrolClient.exe has everything from the last backslash removed, giving
                // C:\App, then \Updater\PatrolUpdater.exe is appended.
                Process.Start(
                    new ProcessStartInfo(Assembly.GetExecutingAssembly().Location.Remove(Assembly.GetExecutingAssembly().Location.LastIndexOf("\\")) + "\\Updater\\PatrolUpdater.exe"));
                // Reached only if Process.Start did not throw, so a failed launch keeps the client
                // open and shows the error instead.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "更新程序运行失败");
            }

        }
    }
}
