/*
 * Drives the add/edit popup for a single route, letting the user pick its station only when
 * adding. Picking a station copies its id into the route being edited, and both save paths run
 * RouteVerifier before the base save; on failure the message goes to ErrorInfo and nothing is
 * saved.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolClient.Print;
using PatrolClient.Utils;
using PatrolModel.Account;
using PatrolModel.Setting;
using PatrolModel.Verify;
using PatrolWebApi;
using System.Collections.Generic;
using PatrolModel.Extension;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// 巡检线路信息Popup框的ViewModel
    /// </summary>
    class RouteInfoViewModel : BasePopupInfoViewModel<Route>
    {
        private readonly RouteVerifier Verifier = new RouteVerifier();
        public bool CanSelectStation {get;set;}
        public List<Station> SelectableStations { get; set; }
        private Station _SelectedStation;
        public Station SelectedStation {
            get { return _SelectedStation; }
            set {
                SetProperty(ref _SelectedStation, value);
                // Setting null keeps the route's current station id instead of clearing it.
                Data.StationId = value?.StationId ?? Data.StationId;
            }
        }

        /// <summary>
        /// 添加或修改巡检线路
        /// </summary>
        public RouteInfoViewModel(bool isAdd, Route route, List<Station> stations) : base(isAdd, route, new RouteInvoker(), "巡检线路") {
            this.CanSelectStation = isAdd;
            this.SelectableStations = stations;
            // A route with station id 0 starts with no station selected. If the id is not in
            // SelectableStations, Find gives null and the setter leaves the id unchanged.
            if (route.StationId != 0) {
                this.SelectedStation = SelectableStations.Find((l) => { return l.StationId == route.StationId; });
            }
        }


        public override bool AddInfo() {
            string errorMessage;
            if (!Verifier.VerifyPara(this.Data, out errorMessage)) {
                this.ErrorInfo = errorMessage;
                return false;
            }
            return base.AddInfo();
        }
        public override bool UpdateInfo() {
            string errorMessage;
            if (!Verifier.VerifyPara(this.Data, out errorMessage)) {
                this.ErrorInfo = errorMessage;
                return false;
            }
            return base.UpdateInfo();
        }
    }
}
