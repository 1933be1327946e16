/*
 * Shows the given patrol routes as checkable rows in a popup and, on confirm, writes the checked
 * routes and their places to the patrol device over the serial port. Routes with no places are
 * disabled and are left out of select-all and of the all-checked test. The send clears the
 * device's place data, sets the route count, sets each route's place count, then writes every
 * place, awaiting each reply and stopping at the first failure. The confirm command's enabled
 * state follows checked rows, port writing and progress.
 */
using DravaRo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using PatrolModel.Setting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Route = PatrolModel.Setting.Route;

namespace PatrolClient.ViewModel
{
    public class SendRouteViewModel : AbstractPopupViewModel, ISerialPortStateChangedListener
    {
        public DelegateCommand CItemCheck { get; set; }
        public DelegateCommand CSelectAll { get; set; }

        public SendRouteViewModel(List<Route> routes)
        {
            Title = "发送巡检点";
            ShowProgress = Visibility.Collapsed;
            Routes = new ObservableCollection<RouteItem>();
            if (routes != null)
            {
                foreach (var route in routes)
                {
                    // Desc and Enable both come from the place count: a route with 0 places gets
                    // the no-places text and is disabled, while one with 4 places shows its count
                    // of 4.
                    var desc = route.Places.Count == 0 ? "该线路下没有巡检点" : route.Places.Count + " 个巡检点";
                    Routes.Add(new RouteItem
                    {
                        Enable = route.Places?.Count != 0,
                        Selected = false,
                        Name = route.Name,
                        Desc = desc,
                        Places = route.Places.ToList()
                    });
                }
            }

            CItemCheck = new DelegateCommand(OnAddItemCheck);
            CSelectAll = new DelegateCommand(OnSelectAll);
            // Confirm needs a checked row, an idle port and no send in progress; each change to
            // these re-raises CanExecuteChanged.
            CConfirm = new DelegateCommand(SendRoute, () => Routes.Count(u => u.Selected) > 0
                && !SerialPortManager.Instance.IsWritting && ShowProgress != Visibility.Visible);
        }

        private void OnSelectAll()
        {
            SelectAll = !SelectAll;
        }

        /// <summary>
        /// ErrorInfo doubles as the failure marker: cleared first, set to the raw reply text on a
        /// failed write, then wrapped into the localized failure message at the end. For two
        /// checked routes with 3 and 2 places the device gets 9 writes: clear, route count 2, place
        /// counts (0,3) and (1,2), then places (0,0) to (0,2) and (1,0) to (1,1).
        /// </summary>
        async void SendRoute()
        {
            ErrorInfo = null;
            ShowProgress = Visibility.Visible;
            CConfirm.RaiseCanExecuteChanged();
            // The checked snapshot is taken before any await, so route indices stay fixed for the
            // whole send even if checks change meanwhile.
            var routes = Routes.ToList();
            routes = routes.FindAll(u => u.Selected);

            //  清空巡检器巡检点信息
            var flow = await SerialPortUtil.Write(new ClearPlaceInfo());
            if (flow.Check())
            {
                //  设置巡检线路数量
                var flow1 = await SerialPortUtil.Write(new SetRouteCount(routes.Count));
                if (flow1.Check())
                {
                    // All place counts are written before any place info; a failed count skips the
                    // place phase entirely.
                    for (var i = 0; i < routes.Count; i++)
                    {
                        //  设置每条巡检线路巡检点数量
                        var flow2 = await SerialPortUtil.Write(new SetPlaceCount(i, routes[i].Places.Count));
                        if (!flow2.Check())
                        {
                            ErrorInfo = flow2.Result.ToLanString();
                            break;
                        }
                    }

                    if (ErrorInfo == null)
                    {
                        for (var i = 0; i < routes.Count; i++)
                        {
                            var route = routes[i];
                            // j is the place's position within its route and i the route's
                            // position among the checked routes.
                            for (var j = 0; j < route.Places.Count; j++)
                            {
                                var place = route.Places[j];
                                var flow3 = await SerialPortUtil.Write(new SetPlaceInfo(i, j, place.Card, place.Name));
                                if (!flow3.Check())
                                {
                                    ErrorInfo = flow3.Result.ToLanString();
                                    break;
                                }
                            }

                            // The inner break only leaves the place loop, so this check is needed
                            // to stop the route loop as well.
                            if (ErrorInfo != null)
                            {
                                break;
                            }
                        }
                    }

                    if (ErrorInfo == null)
                    {
                        Finish();
                        AppStatusViewModel.Instance.ShowInfo(LanLoader.Load(LanKey.RouteSettingSendToDeviceSuccess), 3);
                        return;
                    }
                }
                else
                {
                    ErrorInfo = flow1.Result.ToLanString();
                }
            }
            else
            {
                ErrorInfo = flow.Result.ToLanString();
            }

            // Reached only on failure: hide progress, turn the raw reply text into the localized
            // failure message and let confirm be enabled again.
            ShowProgress = Visibility.Collapsed;
            ErrorInfo = LanLoader.Load(LanKey.RouteSettingSendToDeviceFail, ErrorInfo);
            CConfirm.RaiseCanExecuteChanged();
        }

        private ObservableCollection<RouteItem> _Routes;

        public ObservableCollection<RouteItem> Routes
        {
            get => _Routes;
            set
            {
                SetProperty(ref _Routes, value);
            }
        }

        /// <summary>
        /// Only enabled rows follow the flag; disabled rows keep their current state.
        /// </summary>
        public bool SelectAll
        {
            get => selectAll;
            set
            {
                SetProperty(ref selectAll, value);
                foreach (var routeItem in Routes)
                {
                    if (routeItem.Enable)
                    {
                        routeItem.Selected = value;
                    }
                }
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        private Visibility _ShowProgress;

        public Visibility ShowProgress
        {
            get => _ShowProgress;
            set
            {
                SetProperty(ref _ShowProgress, value);
            }
        }

        private void OnAddItemCheck()
        {
            // Disabled routes are ignored, so the flag reads checked once every route with places
            // is checked; with no enabled route, All on the empty sequence gives true. The field
            // is written directly so the setter does not overwrite the rows.
            selectAll = Routes.Where(item => item.Enable).All(item => item.Selected);
            OnPropertyChanged(nameof(SelectAll));
            CConfirm.RaiseCanExecuteChanged();
        }

        bool selectAll = false;

        /// <summary>
        /// The written flag is not used; the confirm predicate reads the port's busy state itself.
        /// </summary>
        public void onPortWrittingStateChanged(bool isWrite)
        {
            CConfirm.RaiseCanExecuteChanged();
        }

        public class RouteItem : BindableBase
        {
            private bool _Selected;
            private bool _Enable;
            private string name;
            private string _Desc;

            public bool Selected
            {
                get => _Selected;
                set
                {
                    SetProperty(ref _Selected, value);
                }
            }

            public bool Enable
            {
                get => _Enable;
                set
                {
                    SetProperty(ref _Enable, value);
                }
            }

            public string Name
            {
                get => name;
                set
                {
                    SetProperty(ref name, value);
                }
            }

            public string Desc
            {
                get => _Desc;
                set
                {
                    SetProperty(ref _Desc, value);
                }
            }

            public List<Place> Places { get; set; }
        }
    }
}
