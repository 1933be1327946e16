/*
 * Builds the main menu for one user by filling four fixed groups: query, patrol setting, system
 * and help. Each item is enabled from the user's role through Role.IsManager and from the current
 * station's RFID and GPS flags. Every leaf item takes its text from AppContentViewModel's catalog,
 * and clicking it calls ShowContent for that screen. LoadMenu replaces the whole menu each time it
 * is called.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using PatrolModel.Account;
using PatrolModel.Group;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PatrolClient.ViewModel
{
    class AppMenuViewModel : BindableBase
    {
        private static AppMenuViewModel instance = null;
        public static AppMenuViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AppMenuViewModel();
                }
                return instance;
            }
            set => instance = value;
        }

        /// <summary>
        /// This is null when the main window has no station. Then both `?.RFID == true` and `?.RFID
        /// == false` are false, so the RFID-only items and the attachments item are all disabled.
        /// </summary>
        private StationInfo StationInfo => MainWindowViewModel.UserStation?.StationInfo;

        public ObservableCollection<MenuItem> MainMenuItems { get; set; } = new ObservableCollection<MenuItem>();

        /// <summary>
        /// Yields true only when Role.IsManager accepts the user's role type; a null user passes
        /// null. The result is used as an enable flag.
        /// </summary>
        private readonly Func<User, bool> EnableForManager = user => Role.IsManager(user?.RoleType);

        private AppMenuViewModel() { }

        public void LoadMenu(User user)
        {
            // Clearing first makes repeated logins rebuild the menu instead of appending a second
            // copy.
            MainMenuItems.Clear();

            MenuItem mainQuery = new MenuItem(LanLoader.Load(LanKey.MenuQuery), "Main_Query")
            {
                SubItems = new ObservableCollection<MenuItem>()
            };

            MenuItem mainPlanSetting = new MenuItem(LanLoader.Load(LanKey.MenuPatrolSetting), "Main_PatrolSetting")
            {
                SubItems = new ObservableCollection<MenuItem>()
            };

            MenuItem mainSystem = new MenuItem(LanLoader.Load(LanKey.MenuSystem), "Main_System")
            {
                SubItems = new ObservableCollection<MenuItem>()
            };

            MenuItem mainHelp = new MenuItem(LanLoader.Load(LanKey.MenuHelp), "Main_Help")
            {
                SubItems = new ObservableCollection<MenuItem>()
            };

            //mainQuery
            mainQuery.SubItems.Add(new MenuItem(ContentEnum.ReadPatrol, "ReadPatrol", StationInfo?.RFID == true));
            mainQuery.SubItems.Add(new MenuItem(ContentEnum.ReadHit, "ReadHit", StationInfo?.RFID == true));
            mainQuery.SubItems.Add(new MenuItem(ContentEnum.QueryRecords, "QueryRawData", true));
            mainQuery.SubItems.Add(new MenuItem(ContentEnum.QueryResults, "QueryResult", true));
            mainQuery.SubItems.Add(new MenuItem(ContentEnum.QueryChart, "QueryChart", true));
            // This item is the reverse of the reader items: it is enabled only when a station is
            // known and it has no RFID.
            mainQuery.SubItems.Add(new MenuItem(ContentEnum.QueryAttachments, "QueryAttachments", StationInfo?.RFID == false));
            mainQuery.SubItems.Add(new MenuItem(ContentEnum.QueryLocation, "QueryLocation", StationInfo?.GPS == true));
            mainQuery.SubItems.Add(new MenuItem(ContentEnum.BulletinList, "BulletinList", true));

            //mainPlanSetting
            mainPlanSetting.SubItems.Add(new MenuItem(ContentEnum.SetWorker, "SetUsers", EnableForManager(user)));
            mainPlanSetting.SubItems.Add(new MenuItem(ContentEnum.SetDevice, "SetDevice", EnableForManager(user) && StationInfo?.RFID == true));
            mainPlanSetting.SubItems.Add(new MenuItem(ContentEnum.SetRoute, "SetRoute", EnableForManager(user)));
            mainPlanSetting.SubItems.Add(new MenuItem(ContentEnum.SetEvent, "SetEvent", EnableForManager(user) && StationInfo?.RFID == true));
            mainPlanSetting.SubItems.Add(new MenuItem(ContentEnum.SetPlan, "SetFrequence", EnableForManager(user)));

            //mainSystem
            mainSystem.SubItems.Add(new MenuItem(ContentEnum.SystemInit, "SystemInit", user?.RoleType == Role.SystemManager));
            mainSystem.SubItems.Add(new MenuItem(ContentEnum.DeviceTest, "DeviceTest", StationInfo?.RFID == true));
            mainSystem.SubItems.Add(new MenuItem(ContentEnum.ChangePassword, "ChangePassword", true));
            mainSystem.SubItems.Add(new MenuItem(ContentEnum.Reanalysis, "Reanalysis", EnableForManager(user)));
            mainSystem.SubItems.Add(new MenuItem(ContentEnum.OperateLog, "SystemLog", EnableForManager(user)));
            mainSystem.SubItems.Add(new MenuItem(ContentEnum.Settings, "Settings", EnableForManager(user)));

            //mainHelp
            mainHelp.SubItems.Add(new MenuItem(ContentEnum.AboutUs, "AboutUs", true));

            // Here user and user.Station are dereferenced without null checks, so LoadMenu needs
            // both. Insert(0) puts station setup first in its group.
            if (!user.Station.IsFinalStation)
            {
                mainPlanSetting.SubItems.Insert(0, new MenuItem(ContentEnum.SetStation, "SetStation", EnableForManager(user)));
            }

            // Query, system and help are added whenever they hold any items, enabled or not.
            // Patrol setting needs at least one enabled item. For a user whose role Role.IsManager
            // rejects, every setting item is disabled, so that whole group is left out.
            if (mainQuery.SubItems?.Count > 0)
            {
                MainMenuItems.Add(mainQuery);
            }
            if (mainPlanSetting.SubItems?.Count(m => m.Enable) > 0)
            {
                MainMenuItems.Add(mainPlanSetting);
            }
            if (mainSystem.SubItems?.Count > 0)
            {
                MainMenuItems.Add(mainSystem);
            }
            if (mainHelp.SubItems?.Count > 0)
            {
                MainMenuItems.Add(mainHelp);
            }
        }

        /// <summary>
        /// Top-level groups hold SubItems and no command. Leaf items hold AppContent and a
        /// ClickCommand.
        /// </summary>
        public class MenuItem
        {
            public string Text { get; set; } = ""; //菜单显示内容
            public bool Enable { get; set; } = false; //菜单是否可用
            public Uri IconUrl { get; set; } = null; //菜单Icon的Url
            public Func<bool> EnableFunc { get; set; } = () => true; //菜单可用函数

            public ObservableCollection<MenuItem> SubItems { get; set; } //子菜单
            public AppContentItemVM AppContent { get; set; } //绑定
            public DelegateCommand ClickCommand { get; set; }

            public MenuItem(string text, string iconFileName)
            {
                Text = text;
                Enable = true;
                if (iconFileName != null)
                {
                    // An icon name such as "ReadPatrol" becomes the relative Uri
                    // "/Resource/Img/MenuIcon/ReadPatrol.png". A null name leaves IconUrl null.
                    IconUrl = new Uri(GetIconPath(iconFileName), UriKind.Relative);
                }
            }

            /// <summary>
            /// The text comes from the content catalog, so an enum without a catalog entry fails
            /// here with a null dereference. The click always passes a null param, so screens built
            /// from a param receive null when opened from the menu.
            /// </summary>
            public MenuItem(ContentEnum contentEnum, string iconFileName, bool enable = true) : this("", iconFileName)
            {
                AppContent = AppContentViewModel.GetContentItemVM(contentEnum);
                Text = AppContent.Name;
                Enable = enable;
                ClickCommand = new DelegateCommand(() => AppContentViewModel.Instance.ShowContent(contentEnum, null));
            }

            private string GetIconPath(string fileName)
            {
                return "/Resource/Img/MenuIcon/" + fileName + ".png";
            }
        }
    }
}
