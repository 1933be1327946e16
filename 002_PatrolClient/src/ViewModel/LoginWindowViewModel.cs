/*
 * Drives the login window as one shared instance. At construction it loads remembered accounts and
 * the last user name, and it fills the password fields when a remembered account name is typed.
 * Input is validated before the web-service login runs on a background task. On success it stores
 * the authorization ticket, saves the account, opens the main window and closes the login window;
 * on failure it shows the server message. InLogin guards the login command, so a second attempt
 * cannot start while one is running.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Settings;
using PatrolClient.Utils;
using PatrolManager.Models;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace PatrolClient.ViewModel
{
    class LoginWindowViewModel : BindableBase
    {
        public static readonly LoginWindowViewModel Instance=new LoginWindowViewModel();

        readonly log4net.ILog Logger = LoggerFactory.Create("LoginVM");

        public ViewModels.ErrorLabelViewModel ErrorLabelViewModel { get; set; } = new ViewModels.ErrorLabelViewModel
        {
            Collapsed = false,
        };


        private string loginTitle;
        public string LoginTitle
        {
            get { return this.loginTitle; }
            set { SetProperty(ref this.loginTitle, value); }
        }

        private List<SavedAccount> _SavedAccounts;
        public List<SavedAccount> SavedAccounts
        {
            get
            {
                return this._SavedAccounts;
            }
            set
            {
                SetProperty(ref _SavedAccounts, value);
            }
        }
        private string _Code;
        public string Code
        {
            get
            {
                return this._Code;
            }
            set
            {
                // Editing any credential clears the previous error text.
                ErrorLabelViewModel.Error=null;
                SetProperty(ref _Code, value);
            }
        }
        private string _Account;
        public string Account
        {
            get
            {
                return this._Account;
            }
            set
            {
                ErrorLabelViewModel.Error = null;
                // Surrounding whitespace is trimmed before the value is stored and looked up.
                if (!string.IsNullOrEmpty(value))
                {
                    value = value.Trim();
                }
                SetProperty(ref _Account, value);
                // SavedAccounts must already be loaded when this setter runs, which is why
                // LoadSavedDatas assigns it before Account.
                var find = SavedAccounts.Find(su => su.Account == value);
                if (find!=null)
                {
                    // A remembered name fills Code, Password and the save flag. An unknown name
                    // clears the password and the save flag but keeps the Code already entered.
                    Code = find.Code;
                    Password = find.Password;
                    SavePassword = find.SavePassword;
                }
                else
                {
                    Password = "";
                    SavePassword = false;
                }
            }
        }
        private string password;
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                ErrorLabelViewModel.Error = null;
                SetProperty(ref password, value);
            }
        }

        private bool savePassword;
        public bool SavePassword
        {
            get
            {
                return this.savePassword;
            }
            set
            {
                SetProperty(ref savePassword, value);
            }
        }

        private bool inLogin;
        public bool InLogin
        {
            get
            {
                return this.inLogin;
            }
            set
            {
                SetProperty(ref inLogin, value);
                // Re-evaluates the login command so the button stays disabled for the whole
                // duration of a login.
                CLogin.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand<Window> CLogin { get; private set; }

        public DelegateCommand CQuit { get; private set; }

        public DelegateCommand CNewVersion { get; private set; }

        private ISavedAccountService Service = new SavedAccountBLL();

        private LoginWindowViewModel()
        {
            LoadSavedDatas();

            LoginTitle = LanLoader.Load(LanKey.LOGIN_WINDOW);

            CLogin = new DelegateCommand<Window>(Login,w=>!InLogin);
            CQuit = new DelegateCommand(Quit);

            InLogin = false;
        }

        async void Login(Window curWindow)
        {
            ErrorLabelViewModel.Error = null;
            InLogin = true;
            // On a validation failure, LoginCheck has already put the reason in Error, and the
            // next lines prefix it with the login-failed text.
            if (!LoginCheck())
            {
                InLogin = false;
                ErrorLabelViewModel.Error = "登录失败:" + ErrorLabelViewModel.Error;
                return;
            }

            var Invoker = new PatrolWebApi.UserInvoker();
            // The client's file version is sent along with the credentials.
            var patrolExeVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var response = await Task.Factory.StartNew(() => Invoker.Login(Code,Account,Password,patrolExeVersionInfo.FileVersion));
            // Status 1 is the only value treated as success.
            if (response.Status == ApiResponseStatus.SUCCESSFUL)
            {
                var user = response.Content;

                // The ticket is set before LoadMainWindow, whose station loading starts as soon as
                // the user is assigned.
                ApiConstant.AuthorizationTicket = user.AuthorizeTicket;
                SaveLoginDatas();
                LoadMainWindow(user);

                curWindow.Close();
            }
            else
            {
                ErrorLabelViewModel.Error = "登录失败:" + response.Message;
            }
            InLogin = false;
        }

        bool LoginCheck()
        {
            if (string.IsNullOrEmpty(Account))
            {
                ErrorLabelViewModel.Error = "请输入用户名";
                return false;
            }

            // Writes the backing field directly, so the trimmed value neither repeats the
            // saved-account lookup nor clears the error again.
            _Account = Account.Trim();
            // Length limits are inclusive: a 2-character name and a 6-character password pass,
            // while a 1-character name or a 17-character password fails. The password is not
            // trimmed.
            if (Account.Length > 16 || Account.Length < 2)
            {
                ErrorLabelViewModel.Error = "用户名长度必须在2-16之间";
                return false;
            }

            if (string.IsNullOrEmpty(Password))
            {
                ErrorLabelViewModel.Error = "请输入密码";
                return false;
            }
            if (Password.Length > 16 || Password.Length < 6)
            {
                ErrorLabelViewModel.Error = "密码长度必须在6-16之间";
                return false;
            }


            return true;
        }

        void Quit()
        {
            Application.Current.Shutdown();
        }

      
        void LoadSavedDatas()
        {
            SavedAccounts = Service.GetSavedAccounts();
            string username = IniFileUtil.ReadString(IniFileUtil.Section_Login, LanKey.LOGIN_USERNAME);
            Account = username;
        }
        void SaveLoginDatas()
        {
            // The last user name is kept in the ini file and restored by LoadSavedDatas at the
            // next start.
            IniFileUtil.WriteString(IniFileUtil.Section_Login, LanKey.LOGIN_USERNAME, Account);

            // The password is remembered only when SavePassword is ticked; otherwise an empty
            // string is stored with the account.
            var savedAccount = new SavedAccount
            {
                Code = Code,
                Account = Account,
                Password = SavePassword ? Password : "",
                SavePassword = SavePassword
            };
            Service.Save(savedAccount);
        }
        void LoadMainWindow(PatrolModel.Account.User loginUser)
        {
            // Assigning User first loads the station data into the main window's view models,
            // before the window is created.
            MainWindowViewModel.User = loginUser;

            new View.MainWindow
            {
                DataContext= MainWindowViewModel.Instance,
            }.Show();
        }

    }
}
