/*
 * Specialises the route screen for RFID devices: it sends all loaded routes to a device over the
 * serial port and adds many RFID places to one route in a single request. It registers with
 * SerialPortManager so the send command is disabled while the port is writing, and re-checks that
 * command after each load. On a station change it refreshes the route list offered by the
 * batch-add panel.
 */
using DravaRo;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json;
using PatrolClient.Utils;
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
    /// RFID设备 的巡检线路
    /// </summary>
    public class RfidRouteViewModel : BaseRoutesViewModel,ISerialPortStateChangedListener
    {
        public RfidRouteViewModel()
        {
            SerialPortManager.Instance.AddListener(this);
            IsRFID = true;
            // Sending needs at least one loaded route and an idle port; the port listener and
            // AfterLoadDatas both re-evaluate this.
            this.CSendRoutes = new DelegateCommand(this.SendRoutes, () =>Datas?.Count>0&&!SerialPortManager.Instance.IsWritting);
            BatchAddVM = new BatchAddViewModel("批量添加", OnBatchAdd);
        }

        protected override void AfterLoadDatas(int responseStatus) {
            base.AfterLoadDatas(responseStatus);
            CSendRoutes.RaiseCanExecuteChanged();
        }

        public override void OnSelectedStationChanged(Station selectedStation) {
            base.OnSelectedStationChanged(selectedStation);
            BatchAddVM.CBatchAdd.RaiseCanExecuteChanged();
            RefreshBatchAddRoutes();
        }

        public async void SendRoutes() {
            if ((await ShowConfirmDialog(LanLoader.Load(LanKey.RouteSettingSendToDeviceConfirm), LanLoader.Load(LanKey.RouteSettingSendToDeviceConfirmExp))) == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Negative) {
                return;
            }
            // The popup gets a new list made from Datas at this moment, so a later reload does not
            // change what it holds.
            SendRoutePopupRequest.Raise(new SendRouteViewModel(Datas.ToList()));
        }
        private ObservableCollection<Route> _BatchAddRoutes;
        public ObservableCollection<Route> BatchAddRoutes {
            get { return _BatchAddRoutes; }
            set { SetProperty(ref _BatchAddRoutes, value); }
        }
        private Route _BatchAddSelectedRoute;
        public Route BatchAddSelectedRoute {
            get { return _BatchAddSelectedRoute; }
            set { SetProperty(ref _BatchAddSelectedRoute, value); }
        }

        #region 批量添加
        public BatchAddViewModel BatchAddVM { get;  set; }

        /// <summary>
        /// Returns true only when the server accepts the whole batch. Without a selected route with
        /// a positive Id, every item is marked with the same error and nothing is posted.
        /// </summary>
        public bool OnBatchAdd(List<AddItem> selectItems) {
            bool isValidated = true;
            List<Place> places = new List<Place>();
            foreach (AddItem item in selectItems) {
                if (BatchAddSelectedRoute == null || BatchAddSelectedRoute.Id <= 0) {
                    item.Error = "请选择要添加的线路";
                    isValidated = false;
                }
                else {
                    Place place = new Place(PlaceType.RFID) { Card = item.Card, Name = item.Name, StationId = BatchAddSelectedRoute.StationId };
                    places.Add(place);
                }
            }
            if (!isValidated) {
                return false;
            }
            ApiResponse<IList<BatchPostResponse>> apiResponse = RouteInvoker.PostRoutePlaces(BatchAddSelectedRoute.Id, places);
            if (apiResponse.IsSuccessful) {
                LoadDatas();
                return true;
            } else {
                try {
                    // A failed response carries per-card errors as JSON in Message. For items with
                    // cards A and B and a response naming B, only B gets an Error; when several
                    // items share a card, only the first is marked. If the message is not that
                    // JSON, the catch shows one general error instead.
                    List<BatchPostResponse> responses = JsonConvert.DeserializeObject<List<BatchPostResponse>>(apiResponse.Message);
                    foreach (BatchPostResponse resp in responses) {
                        int findIndex = selectItems.FindIndex((i) => { return i.Card == resp.Card; });
                        if (findIndex >= 0) {
                            selectItems[findIndex].Error = resp.Error;
                        }
                    }
                } catch (Exception) {
                    AppStatusViewModel.Instance.ShowError("批量添加失败:" + apiResponse.Message, 6, false);
                }
                return false;
            }
        }
        #endregion
        /// <summary>
        /// The list is replaced only when its length or any Id at the same position differs, so the
        /// user's selection survives a refresh that finds the same routes. For example, old ids 3,5
        /// and new ids 3,5 keep the selection, while 5,3 replaces the list and selects route 5. A
        /// null or empty list selects nothing.
        /// </summary>
        private void RefreshBatchAddRoutes() {
            List<Route> routes = DisplayDatas.ToList();
            bool isNew = true;
            if (routes.Count == BatchAddRoutes?.Count) {
                isNew = false;
                for (int i = 0; i < routes.Count; i++) {
                    if (BatchAddRoutes[i].Id != routes[i].Id) {
                        isNew = true;
                        break;
                    }
                }
            }
            if (isNew) {
                BatchAddRoutes = new ObservableCollection<Route>(routes);
                BatchAddSelectedRoute = BatchAddRoutes?.Count> 0 ?BatchAddRoutes[0]:null;
            }
        }

        /// <summary>
        /// Called by SerialPortManager when the writing state changes, so the send button follows
        /// the port.
        /// </summary>
        public void onPortWrittingStateChanged(bool isWrite) {
            CSendRoutes.RaiseCanExecuteChanged();
        }




    }
}
