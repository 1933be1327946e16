/*
 * Routes every screen request either to a modal dialog or into the main content area, and keeps
 * the shared window state in step with that choice. A static catalog of AppContentItemVM pairs
 * each ContentEnum with its display name, and ShowContent looks an item up there before choosing a
 * path by the enum's numeric value. Dialogs are opened through Prism InteractionRequest objects
 * that the view binds to. Inner views replace Content, rebuild or drop the station panel, and
 * repoint AppStationsViewModel's editability and change listener at the new view.
 * MainWindowViewModel.ContentName records which screen is current and is what prevents the same
 * screen from being rebuilt.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using PatrolClient.View.Notification;
using PatrolClient.ViewModel.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.ViewModel
{
    public class AppContentViewModel : BindableBase
    {
        /// <summary>
        /// ShowContent compares the numeric enum value with this threshold. An item whose value is
        /// 1000 or more goes to PopupWindow, which throws for any type it has no case for. Anything
        /// lower goes to ShowInnerView, where an unmapped type simply shows nothing.
        /// </summary>
        public const int POPUP_CONTENT_ENUM_START_INDEX = 1000;

        /// <summary>
        /// This starts at 0, but the constructor assigns Content = null, whose setter raises it to
        /// 0.8 before the view first binds.
        /// </summary>
        private double _Opacity = 0;
        private UserControl _StationsView;
        private Visibility _ShowStationView;

        /// <summary>
        /// The instance is created on first read and then shared by every caller; the setter can
        /// replace it.
        /// </summary>
        public static AppContentViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AppContentViewModel();
                }
                return instance;
            }
            set => instance = value;
        }
        private static AppContentViewModel instance = null;

        //添加新的界面 以下

        private static readonly List<AppContentItemVM> AllAppContentItemVMs = new List<AppContentItemVM>
        {
            new AppContentItemVM(ContentEnum.SetStation, "设置站点"),
            new AppContentItemVM(ContentEnum.ReadPatrol, LanLoader.Load(LanKey.MenuQueryReadPatrol)),
            new AppContentItemVM(ContentEnum.ReadHit, LanLoader.Load(LanKey.MenuQueryReadHit)),
            new AppContentItemVM(ContentEnum.QueryRecords, LanLoader.Load(LanKey.MenuQueryRawData)),
            new AppContentItemVM(ContentEnum.QueryResults, LanLoader.Load(LanKey.MenuQueryResult)),
            new AppContentItemVM(ContentEnum.QueryChart, LanLoader.Load(LanKey.MenuQueryChart)),
            new AppContentItemVM(ContentEnum.QueryLocation,  LanLoader.Load("MenuQueryLocation")),
            new AppContentItemVM(ContentEnum.QueryAttachments,  LanLoader.Load("MenuQueryAttachments")),

            new AppContentItemVM(ContentEnum.SetDevice, "设置巡检机"),
            new AppContentItemVM(ContentEnum.SetWorker, "设置员工"),
            new AppContentItemVM(ContentEnum.SetRoute, "设置巡检线路"),
            new AppContentItemVM(ContentEnum.SetEvent, LanLoader.Load(LanKey.MenuPatrolSettingEvent)),
            new AppContentItemVM(ContentEnum.SetPlan, LanLoader.Load(LanKey.MenuPatrolSettingFrequence)),
            new AppContentItemVM(ContentEnum.SetPlanDetail, "巡检计划详情"),

            new AppContentItemVM(ContentEnum.OperateLog, LanLoader.Load(LanKey.MenuSystemLog)),
            new AppContentItemVM(ContentEnum.Settings, "设置"),
            new AppContentItemVM(ContentEnum.SystemInit, LanLoader.Load(LanKey.MenuSystemInit)),
            new AppContentItemVM(ContentEnum.ChangePassword, LanLoader.Load(LanKey.MenuSystemModifyPassword)),
            new AppContentItemVM(ContentEnum.DeviceTest, LanLoader.Load(LanKey.MenuSystemDeviceTest)),
            new AppContentItemVM(ContentEnum.AboutUs, LanLoader.Load(LanKey.MenuHelpAboutUs)),
            new AppContentItemVM(ContentEnum.Error, LanLoader.Load(LanKey.SYSTEM_ERROR)),
            new AppContentItemVM(ContentEnum.Reanalysis, "重新分析"),

            new AppContentItemVM(ContentEnum.BulletinList, "公告列表"),
            new AppContentItemVM(ContentEnum.BulletinDetail, "公告详情"),
            new AppContentItemVM(ContentEnum.BulletinTemplate, "公告模板"),
        };

        //添加新的界面 以上

        public static AppContentItemVM GetContentItemVM(ContentEnum contentEnum)
        {
            // Returns null for an enum value that has no catalog entry, and both ShowContent and
            // MenuItem dereference the result. Every screen that can be requested therefore needs
            // an entry above. With duplicate entries, the first one wins.
            return AllAppContentItemVMs.FirstOrDefault(a => a.Type == contentEnum);
        }

        /// <summary>
        /// 弹出添加用户界面
        /// </summary>
        public InteractionRequest<INotification> PopupManageUsers { get; private set; }

        public InteractionRequest<INotification> PopupManageStations { get; private set; }

        /// <summary>
        /// 弹出初始化界面
        /// </summary>
        public InteractionRequest<INotification> PopupSystemInit { get; private set; }

        /// <summary>
        /// 弹出修改密码界面
        /// </summary>
        public InteractionRequest<INotification> PopupChangePassword { get; private set; }

        /// <summary>
        /// 弹出设备测试界面
        /// </summary>
        public InteractionRequest<INotification> PopupDeviceTest { get; private set; }

        /// <summary>
        /// 弹出关于界面
        /// </summary>
        public InteractionRequest<INotification> PopupAboutUs { get; private set; }

        /// <summary>
        /// 弹出错误提示界面
        /// </summary>
        public InteractionRequest<INotification> PopupError { get; private set; }

        /// <summary>
        /// 弹出应用设置界面
        /// </summary>
        public InteractionRequest<INotification> PopupSettings { get; private set; }
        /// <summary>
        /// 弹出重新分析界面
        /// </summary>
        public InteractionRequest<INotification> PopupReanalysis { get; private set; }

        public string BACKGROUND_IMAGE_PATH => "/Resource/Img/Background.jpg";

        public double Opacity
        {
            get => _Opacity;
            set => SetProperty(ref _Opacity, value);
        }
        public UserControl StationsView
        {
            get => _StationsView;
            set => SetProperty(ref _StationsView, value);
        }
        public Visibility ShowStationView
        {
            get => _ShowStationView;
            set => SetProperty(ref _ShowStationView, value);
        }

        private UserControl content;
        /// <summary>
        /// An empty main area dims the background image to 0.8 opacity, and any view clears it to
        /// 0. Opacity is reassigned even when SetProperty sees no change.
        /// </summary>
        public UserControl Content
        {
            get => content;
            set
            {
                SetProperty(ref content, value);
                if (value == null)
                    Opacity = 0.8;
                else
                    Opacity = 0;
            }
        }

        //添加新的界面 以下
        private AppContentViewModel()
        {
            // Content is assigned through its setter, so the background starts dimmed at 0.8.
            StationsView = Content = null;

            PopupManageStations = new InteractionRequest<INotification>();
            PopupManageUsers = new InteractionRequest<INotification>();
            PopupSystemInit = new InteractionRequest<INotification>();
            PopupChangePassword = new InteractionRequest<INotification>();
            PopupDeviceTest = new InteractionRequest<INotification>();
            PopupAboutUs = new InteractionRequest<INotification>();
            PopupError = new InteractionRequest<INotification>();
            PopupSettings = new InteractionRequest<INotification>();
            PopupReanalysis = new InteractionRequest<INotification>();
        }

        /// <summary>
        /// For example, ContentEnum.Error passed with a message string and a value of 1000 or more
        /// opens the error dialog with that text. QueryChart below the threshold instead swaps
        /// QueryChartView into the main area.
        /// </summary>
        public void ShowContent(ContentEnum content, object param = null)
        {
            AppContentItemVM item = GetContentItemVM(content);

            if ((int)item.Type >= POPUP_CONTENT_ENUM_START_INDEX)
            {
                PopupWindow(item, param);
            }
            else
            {
                ShowInnerView(item, param);
            }
        }

        private void PopupWindow(AppContentItemVM itemVM, object param = null)
        {
            // The main area and station panel are emptied before the dialog is raised, so after it
            // closes the window shows the dimmed background rather than the previous screen.
            StationsView = Content = null;
            // ContentName holds the dialog's name only while Raise runs and is reset to null at
            // the end of the method.
            MainWindowViewModel.Instance.ContentName = itemVM.Name;

            switch (itemVM.Type)
            {
                case ContentEnum.SystemInit:
                    PopupSystemInit.Raise(new SystemInitViewModel());
                    break;
                case ContentEnum.ChangePassword:
                    PopupChangePassword.Raise(new ModifyPasswordViewModel());
                    break;
                case ContentEnum.DeviceTest:
                    PopupDeviceTest.Raise(new DeviceTestViewModel());
                    break;
                case ContentEnum.AboutUs:
                    PopupAboutUs.Raise(new AboutUsViewModel());
                    break;
                case ContentEnum.Reanalysis:
                    PopupReanalysis.Raise(new ReanalysisViewModel());
                    break;
                case ContentEnum.Error:
                    // For an error, param must be a string or null, because any other type fails
                    // the cast. A null param shows the text "NULL".
                    string desc = "NULL";
                    if (param != null)
                    {
                        desc = (string)param;
                    }
                    PopupError.Raise(new AppErrorViewModel(desc));
                    break;
                case ContentEnum.Settings:
                    PopupSettings.Raise(new SettingsViewMoel());
                    break;
                default:
                    throw new Exception("未知的界面类型");
            }
            MainWindowViewModel.Instance.ContentName = null;
        }

        private void ShowInnerView(AppContentItemVM itemVM, object param = null)
        {
            // Re-selecting the screen that is already showing keeps the existing view and its
            // state. A new param passed with the same screen name is therefore ignored.
            if (Content != null && itemVM.Name.Equals(MainWindowViewModel.Instance.ContentName))
                return;
            // The old view is dropped before the new one is constructed. If GetView throws or
            // returns null, the area stays empty and dimmed.
            Content = null;
            View.ShowContentView content = GetView(itemVM.Type, param);
            Content = content;
            if (content != null)
            {
                MainWindowViewModel.Instance.ContentName = itemVM.Name;

                // Each catalog item decides whether the station side panel accompanies it. A fresh
                // panel is created for every switch.
                if (itemVM.ShowStationsView) StationsView = new View.AppStationsView();
                else StationsView = null;

                // Only the station setup screen makes the shared station list editable and reloads
                // its data; every other screen sets it back to read-only.
                if (itemVM.Type == ContentEnum.SetStation)
                {
                    AppStationsViewModel.Instance.IsEditable = Visibility.Visible;
                    AppStationsViewModel.Instance.LoadDatas();
                }
                else
                {
                    AppStationsViewModel.Instance.IsEditable = Visibility.Collapsed;
                }

                // The station list notifies the current screen's view model of selection changes
                // only if that model implements the listener interface. Otherwise the listener is
                // cleared, so the previous screen stops receiving them.
                if (content.DataContext is ISelectedStationChangedListener listener)
                {
                    AppStationsViewModel.Instance.StationChangeListener = listener;
                }
                else
                {
                    AppStationsViewModel.Instance.StationChangeListener = null;
                }
            }
            else
            {
                // A type that GetView does not map leaves nothing shown and no current screen
                // name.
                MainWindowViewModel.Instance.ContentName = null;
            }
        }

        /// <summary>
        /// Empties both the main area and the station panel, which dims the background, and forgets
        /// the current screen name.
        /// </summary>
        public void CloseView()
        {
            StationsView = Content = null;
            MainWindowViewModel.Instance.ContentName = null;
        }

        /// <summary>
        /// Returns null for any type not listed, including the dialog types. The detail screens
        /// receive param through an as-cast, so a param of the wrong type reaches their constructor
        /// as null.
        /// </summary>
        private View.ShowContentView GetView(ContentEnum contentEnum, object param = null)
        {
            switch (contentEnum)
            {
                case ContentEnum.ReadPatrol:
                    return new View.ReadPatrolView();
                case ContentEnum.QueryRecords:
                    return new View.QueryRecordView();
                case ContentEnum.ReadHit:
                    return new View.ReadHitView();
                case ContentEnum.QueryResults:
                    return new View.QueryResultView();
                case ContentEnum.QueryChart:
                    return new View.QueryChartView();
                case ContentEnum.SetRoute:
                    return new View.RouteView();
                case ContentEnum.SetWorker:
                    return new View.EmployeeView();
                case ContentEnum.SetEvent:
                    return new View.EventView();
                case ContentEnum.SetPlan:
                    return new View.PlanView();
                case ContentEnum.SetPlanDetail:
                    return new View.PlanDetailView(param as PlanDetailViewModel);
                case ContentEnum.SetStation:
                    // Editability is set before the view is constructed, so the new view starts in
                    // editable mode.
                    AppStationsViewModel.Instance.IsEditable = Visibility.Visible;
                    return new View.AppStationsView();
                case ContentEnum.SetDevice:
                    return new View.DeviceView();
                    case ContentEnum.OperateLog:
                    return new View.OperateLogView();
                case ContentEnum.QueryLocation:
                    return new View.QueryLocationView();
                case ContentEnum.QueryAttachments:
                    return new View.QueryAttachmentsView();

                case ContentEnum.BulletinList:
                    return new BulletinsView();
                case ContentEnum.BulletinDetail:
                    return new BulletinDetailView(param as BulletinDetailViewModel);
                case ContentEnum.BulletinTemplate:
                    return new BulletinTemplateView();
                default:
                    return null;
            }
        }
    }
}
