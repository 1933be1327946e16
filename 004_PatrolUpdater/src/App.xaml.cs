/*
 * Runs the updater's startup. It logs the command line, and if the process is not elevated it
 * relaunches itself through the UAC prompt with the same arguments, then exits. When elevated, it
 * sets the API server address from configuration and reads the first argument as a StartupOption,
 * using Check when there are no arguments. It then shows the update window and starts a version
 * check, a download, or an install from a zip path given in the remaining arguments.
 */
using log4net;
using PatrolWebApi;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;

[assembly: log4net.Config.XmlConfigurator(Watch = true)]

namespace PatrolUpdater
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog Logger = LogManager.GetLogger("Application");

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var args = Environment.GetCommandLineArgs();
            // Element 0 is the executable path, so real arguments exist only when there are at
            // least two elements.
            var hasArgs = args != null && args.Count() > 1;
            Logger.Info("CommandLineArgs:" + String.Join(" ", args));
            if (CheckAdministrator())
            {
                ApiConstant.SERVER_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["ServerAddress"] ?? "http://update-api.example/";
                var startOption = StartupOption.Check;
                if (hasArgs)
                    Enum.TryParse(args[1], true, out startOption);
                var window = new UpdateWindow();
                window.Show();
                switch (startOption)
                {
                    case StartupOption.Check:
                        window.Check();
                        break;
                    case StartupOption.Download:
                        window.DownloadUpdate();
                        break;
                    case StartupOption.Install:
                        try
                        {
                            // The zip path may contain spaces and so arrive split across several
                            // arguments. Rejoining everything after the option restores it, e.g.
                            // "Install C:\My Dir\a.zip" gives "C:\My Dir\a.zip".
                            var zipFilePath = String.Join(" ", args.Skip(2));
                            window.Update(zipFilePath);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("更新失败:无法找到升级压缩包");
                        }
                        break;
                }
            }
            else
            {
                // Forwards everything after the executable path, so the elevated instance receives
                // the same option and zip path.
                RestartProcessWithAdmin(hasArgs ? String.Join(" ", args.Skip(1)) : null);
            }
        }

        private bool CheckAdministrator()
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void RestartProcessWithAdmin(string arguments = null)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().CodeBase);
            startInfo.UseShellExecute = true;
            // With shell execution on, the "runas" verb asks Windows to start the process
            // elevated, which shows the UAC prompt.
            startInfo.Verb = "runas";
            if (arguments != null)
            {
                startInfo.Arguments = arguments;
            }
            //以管理员身份运行
            try
            {
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception)
            {
                //用户取消了权限提示
            }
            // Exits whether or not the elevated start succeeded, so the unelevated instance never
            // shows a window.
            Environment.Exit(0); //退出
        }
    }
}
