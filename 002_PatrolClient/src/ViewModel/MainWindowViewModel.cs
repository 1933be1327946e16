/*
 * Holds the main window's state as a lazily created singleton. This covers the window title built
 * from the current content name, the shortcut bar's visibility and toggle text, and the logged-in
 * user and station kept in static properties. Setting the user loads station data and decides
 * whether the station view is shown. Logging out reopens the login window, clears this instance
 * and sets the other application-level Instance properties to null. Closing the window closes the
 * SQLite database before shutting down.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Model;
using PatrolClient.View;
using System;
using System.Windows;

namespace PatrolClient.ViewModel
{
    class MainWindowViewModel : ShowContentViewModel
    {
        private static readonly object locker = new object();
        private static MainWindowViewModel instance = null;
        public static MainWindowViewModel Instance
        {
            get
            {
                // Double-checked locking: the second null test inside the lock stops two threads
                // that both saw null from creating two instances.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new MainWindowViewModel();
                        }
                    }
                }

                return instance;
            }
        }

        public string AppName
        {
            get
            {
                return "云巡更巡检管理系统";
            }
        }
        public string WindowName
        {
            get
            {
                // A content name X gives "云巡更巡检管理系统 ---- X"; a null or empty name gives the bare
                // application name.
                if (string.IsNullOrEmpty(ContentName))
                {
                    return AppName;
                }
                return AppName + " ---- " + ContentName;
            }
        }

        private string contentName;
        public string ContentName
        {
            get
            {
                return contentName;
            }
            set
            {
                SetProperty(ref contentName, value);
                // WindowName is computed, so its change must be raised by hand whenever
                // ContentName changes.
                OnPropertyChanged("WindowName");

                //内容区发生变化,快捷栏也变化
                AppShortcutViewModel.Instance.ContentChange(value);
            }
        }


        #region 快捷栏

        private bool _ShowShortcutRow;
        public bool ShowShortcutRow
        {
            get
            {
                return this._ShowShortcutRow;
            }
            set
            {

                SetProperty(ref _ShowShortcutRow, value);
                // Keeps the toggle caption in step with visibility; the constructor sets
                // ShowShortcutRow to true, which also sets the first caption.
                SwitchShortcutRowText = value ? "隐藏快捷栏" : "显示快捷栏";
            }
        }
        private string _SwitchShortcutRowText;
        public string SwitchShortcutRowText
        {
            get
            {
                return this._SwitchShortcutRowText;
            }
            set
            {
                SetProperty(ref _SwitchShortcutRowText, value);
            }
        }
        public DelegateCommand CSwitchShortcutVisibility { get; set; }

        #endregion

        public DelegateCommand<Window> CLogOut { get; private set; }

        #region 登录账户

        private static PatrolModel.Account.User _User;
        public static PatrolModel.Account.User User
        {
            get { return _User; }
            set
            {
                _User = value;
                //加载变电站信息
                UserStation = User.Station;
                // The setter reads User.Station immediately, so both the assigned user and its
                // station must be non-null; final stations hide the station view.
                AppStationsViewModel.Instance.LoadDatas();

                AppContentViewModel.Instance.ShowStationView = User.Station.IsFinalStation ? 
                    Visibility.Collapsed : Visibility.Visible;
            }
        }

        public static PatrolModel.Account.Station UserStation { get; set; }

        #endregion

        private MainWindowViewModel():base()
        {
            CLogOut = new DelegateCommand<Window>(LogOut);

            ShowShortcutRow = true;
            CSwitchShortcutVisibility = new DelegateCommand(() =>
            {
                ShowShortcutRow = !ShowShortcutRow;
            });
        }

        void LogOut(Window curWindow)
        {
            curWindow.Hide();
            new LoginWindow().Show();
            curWindow.Close();

            //处理页面切换,退出登录导致内存异常
            AppContentViewModel.Instance.CloseView();

            // Clearing the field makes the next Instance access build a new view model for the
            // next session.
            instance = null;
            AppContentViewModel.Instance = null;
            AppStationsViewModel.Instance = null;
            AppMenuViewModel.Instance = null;
            AppShortcutViewModel.Instance = null;
            AppStatusViewModel.Instance = null;
        }

        /// <summary>
        /// 外部调用处理关闭页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CloseMainWindow(object sender, EventArgs e)
        {
            // The database is closed before Shutdown ends the application.
            SQLiteHelper.Instance.CloseDatabase();
            Application.Current.Shutdown();
        }
    }
}
