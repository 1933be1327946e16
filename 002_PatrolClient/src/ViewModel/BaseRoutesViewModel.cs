/*
 * Backs the route-and-checkpoint settings screen: it loads Route records for the chosen station,
 * wraps each in a RouteItemVM for display, and opens popups to add or edit routes and their
 * places. Each popup closes by handing its notification to ReloadDatas, while direct actions such
 * as deleting a place, sorting or batch changes call LoadDatas; after a load, AfterLoadDatas
 * rebuilds RouteItems from Datas. Changing station rebuilds RouteItems from DisplayDatas instead
 * and re-evaluates whether places can be added. Printing flattens the places of every route row in
 * the grid into one report.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolClient.Print;
using PatrolClient.Utils;
using PatrolClient.View;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolModel.Setting;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// 巡检线路 的基类
    /// </summary>
    public class BaseRoutesViewModel : BasicSettingViewModel<Route>
    {

        /// <summary>
        /// 控制类型
        /// </summary>
        public bool IsRFID {get;set;}
        /// <summary>
        /// Set by derived view models (the RFID one sets IsRFID) to mark which kind of control the
        /// screen is for.
        /// </summary>
        public bool IsMap { get; set; }
        public bool IsBLE { get; set; }
        public override IQueryStationInfo<Route> Querier {
            get { return new RouteInvoker(); }
        }
        /// <summary>
        /// Declared here but assigned by derived classes; the RFID view model wires CSendRoutes,
        /// and CShowRoute is not set in the code shown.
        /// </summary>
        public DelegateCommand<Route> CShowRoute { get; set; }
        public DelegateCommand CSendRoutes { get; set; }


        #region 线路与巡检点
        /// <summary>
        /// Starts as an empty collection rather than null, so bindings and the CAddPlace check work
        /// before the first load.
        /// </summary>
        private ObservableCollection<RouteItemVM> _RouteItems = new ObservableCollection<RouteItemVM>();
        public ObservableCollection<RouteItemVM> RouteItems {
            get { return _RouteItems; }
            set { SetProperty(ref _RouteItems, value); }
        }
        public DelegateCommand CAddPlace { get; set; }
        public DelegateCommand<PlaceItemVM> CUpdatePlace { get; set; }
        public DelegateCommand<PlaceItemVM> CDeletePlace { get; set; }

        /// <summary>
        /// Shared by the delete-place call here and the batch upload in the RFID view model; it is
        /// a separate instance from the one handed to the base constructor.
        /// </summary>
        protected readonly RouteInvoker RouteInvoker = new RouteInvoker();
        protected readonly PlaceInvoker PlaceInvoker = new PlaceInvoker();
        #endregion

        #region 二级界面-巡检点信息
        public InteractionRequest<INotification> PlaceInfoPopupRequest { get; private set; } = new InteractionRequest<INotification>();
        #endregion


        #region 二级界面-发送巡检点至设备
        public InteractionRequest<INotification> SendRoutePopupRequest { get; set; } = new InteractionRequest<INotification>();
        public DelegateCommand<Route> CSort { get; set; }
        #endregion

        /// <summary>
        /// LoadDatas runs before the commands are created, so anything that touches CAdd or
        /// CAddPlace during that first load sees them unset. CAdd is enabled only while a station
        /// is selected globally, and CAddPlace only while RouteItems holds at least one route.
        /// </summary>
        public BaseRoutesViewModel() : base(new RouteInvoker(), "巡检线路") {
            LoadDatas();
            CAdd = new DelegateCommand<Route>( Add, (data) => { return AppStationsViewModel.Instance.SelectedStation != null; });
            CAddPlace = new DelegateCommand(AddPlace,()=> { return RouteItems?.Count() > 0; });
            CUpdatePlace = new DelegateCommand<PlaceItemVM>(UpdatePlace);
            CDeletePlace = new DelegateCommand<PlaceItemVM>(DeletePlace);
            CSort = new DelegateCommand<Route>(Sort);
        }

        /// <summary>
        /// On a FAILED status RouteItems is left as it was, so the grid keeps its previous rows;
        /// any other status replaces it, with an empty collection when Datas is null or empty.
        /// </summary>
        protected override void AfterLoadDatas(int responseStatus) {
            if (responseStatus != ApiResponseStatus.FAILED) {
                if (Datas?.Count > 0) {
                    RouteItems = new ObservableCollection<RouteItemVM>(Datas.Select((r) => { return new RouteItemVM(r); }).ToList());
                }
                else {
                    RouteItems = new ObservableCollection<RouteItemVM>();
                }
            }
            base.AfterLoadDatas(responseStatus);
        }
        /// <summary>
        /// The incoming argument is ignored and replaced by a new Route tied to the selected
        /// station id, so the popup always starts from a blank route.
        /// </summary>
        protected override void Add(Route initData) {
            initData = new Route { StationId = SelectedStationId };
            RouteInfoViewModel routeInfoViewModel = new RouteInfoViewModel(true, initData, MainWindowViewModel.UserStation.GetRelatedStations(true, true, true));
            this.DetailInfoPopupRequest.Raise(routeInfoViewModel, (notification) => { ReloadDatas(notification); });
        }
        protected override void Update(Route oldData) {
            // The popup gets the Clone() result rather than the listed object, and the station
            // list comes from the user's station with all three flags set.
            RouteInfoViewModel routeInfoViewModel = new RouteInfoViewModel(false, oldData.Clone() as Route, MainWindowViewModel.UserStation.GetRelatedStations(true, true, true));
            this.DetailInfoPopupRequest.Raise(routeInfoViewModel, (notification) => { ReloadDatas(notification); });
        }

        protected override (string, string) GetDeleteWarningText(Route route) {
            return ("是否要删除线路:" + route.Name, "该线路所属的信息都将被删除,且被删除的数据无法恢复.");
        }

        /// <summary>
        /// The base call comes first so DisplayDatas is read as the base left it for the new
        /// station; CAddPlace is then re-checked because its condition depends on RouteItems.
        /// </summary>
        public override  void OnSelectedStationChanged(Station selectedStation) {
            base.OnSelectedStationChanged(selectedStation);

            RouteItems = new ObservableCollection<RouteItemVM>(DisplayDatas.Select(route => new RouteItemVM(route)).ToList());
            CAddPlace.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// ShowDialog blocks until the sort window closes, and only then does LoadDatas reload the
        /// routes. A route with no places never opens the window.
        /// </summary>
        private void Sort(Route route) {
            if (route.Places.Count > 0) {
                PlaceSortWindow window = new PlaceSortWindow(route);
                window.ShowDialog();
                LoadDatas();
            } else {
                ShowMessageDialog.Invoke("该线路中还没有巡检点,暂时不需要排序哦", "请先添加巡检点...");
            }
        }


        #region 对线路的巡检点的增删改查
        protected void AddPlace() {
            if (Datas?.Count > 0) {
                // The new place takes its type from the current station's info, and the popup
                // receives every route in RouteItems to choose from.
                PlaceType controlType = MainWindowViewModel.UserStation.StationInfo.GetClientPlaceType();
                PlaceInfoViewModel placeInfoViewModel = new PlaceInfoViewModel(true, new Place(controlType) { StationId = this.SelectedStationId }, this.RouteItems.Select((i) => { return i.Route; }).ToList());
                this.PlaceInfoPopupRequest.Raise(placeInfoViewModel, (notification) => { ReloadDatas(notification); });
            } else {
                ShowMessageDialog.Invoke("无法添加地点", "请先添加线路");
            }
        }

        protected void UpdatePlace(PlaceItemVM placeItemVM) {
            if (Datas?.Count > 0) {
                // Passing the owning route's id lets the popup know which route the edited place
                // currently belongs to.
                PlaceInfoViewModel placeInfoViewModel = new PlaceInfoViewModel(false, placeItemVM.Place.Clone() as Place, this.RouteItems.Select((i) => { return i.Route; }).ToList(), placeItemVM.RouteItemVM.Route.Id);
                this.PlaceInfoPopupRequest.Raise(placeInfoViewModel, (notification) => { ReloadDatas(notification); });
            } else {
                ShowMessageDialog.Invoke("无法添加地点", "请先添加线路");
            }
        }

        /// <summary>
        /// Only the link between the route and the place is removed, addressed by both ids; a
        /// failed call keeps the list as is and shows the server message.
        /// </summary>
        protected async void DeletePlace(PlaceItemVM placeItemVM) {
            if ((await ShowConfirmDialog("是否要删除巡检点:" + placeItemVM.Place.Name, "被删除的数据无法恢复.")) == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Negative) {
                return;
            }
            ApiResponse apiResponse = RouteInvoker.DeleteRoutePlace(placeItemVM.RouteItemVM.Route.Id, placeItemVM.Place.Id);
            if (apiResponse.IsSuccessful) {
                LoadDatas();
            } else {
                ShowMessageDialog.Invoke("删除失败", apiResponse.Message);
            }
        }
        #endregion

        protected override string ExportFileName => LanLoader.Load("Export_RouteAndPlace");
        /// <summary>
        /// Assumes the control is a Telerik grid whose items are RouteItemVM rows. Places are
        /// appended route by route, so a route with three places and one with two give a five-row
        /// report, and 5 is passed into the message.
        /// </summary>
        public override void Print(System.Windows.Controls.Control control) {
            var gridView = control as Telerik.Windows.Controls.GridView.GridViewDataControl;
            List<PlaceItemVM> placeItemVMs = new List<PlaceItemVM>();
            foreach (RouteItemVM routeItemVM in gridView.Items) {
                placeItemVMs.AddRange(routeItemVM.Places);
            }
            StiReportUtil.ShowSimpleListReport("Routes.mrt", placeItemVMs, LanLoader.Load("RoutePrintTitle"), LanLoader.Load("RoutePrintMessage", placeItemVMs.Count), false);
        }

    }

}
