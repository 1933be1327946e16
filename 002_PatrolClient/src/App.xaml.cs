/*
 * Client start: logging, the server address and the reader's baud rate from App.config, the
 * settings (ini file and saved-account table) before the login view model reads them, the dialog
 * coordinator, unhandled errors shown in the error popup, and the first window: the update check
 * when it is due, else the login window. Each window of the chain opens the next one before it
 * closes, so the application ends when the last window closes.
 */
using DravaRo;
using MahApps.Metro.Controls.Dialogs;
using PatrolClient.Settings;
using PatrolClient.Utils;
using PatrolClient.View;
using PatrolClient.ViewModel;
using PatrolWebApi;
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Threading;

namespace PatrolClient
{
    public partial class App : Application
    {
        private log4net.ILog Logger;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The first logger configures log4net from log4net.config beside the program.
            Logger = LoggerFactory.Create("App");
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += (s, args) => Logger.Fatal("未处理的异常", args.ExceptionObject as Exception);

            ApiConstant.SERVER_ADDRESS = ConfigurationManager.AppSettings["ServerAddress"];
            Logger.Info("ServerAddress:" + ApiConstant.SERVER_ADDRESS);

            // Reads the ini file and creates the saved-account table, which the login view model
            // reads in its static initializer.
            SettingManager settings = SettingManager.Instance;

            ShowMetroDialogViewModel.DialogCoordinator = DialogCoordinator.Instance;

            if (int.TryParse(ConfigurationManager.AppSettings["SerialBaudRate"], out int baudRate))
            {
                SerialPortManager.Instance.SetBaudRate(baudRate);
            }

            if (DateTime.Now - settings.LastCheckVersionTime >= TimeSpan.FromDays(SettingManager.CHECK_UPDATE_PERIOD))
            {
                new CheckVersionWindow().Show();
            }
            else
            {
                new LoginWindow().Show();
            }
        }

        /// <summary>
        /// Logs the error and shows it in the error popup of the main window; before the main
        /// window is open there is no popup host, so a message box shows it.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error("未处理的异常", e.Exception);
            e.Handled = true;
            if (View.MainWindow.Instance != null)
            {
                AppContentViewModel.Instance.ShowContent(ContentEnum.Error, e.Exception.Message);
            }
            else
            {
                MessageBox.Show(e.Exception.Message, LanLoader.Load(LanKey.SYSTEM_ERROR));
            }
        }
    }
}
