/*
 * Backs the popup that adds a patrol place to a route, edits it, or moves it to another route. On
 * add, the place is posted to the chosen route through the route endpoint. On update, a changed
 * route is saved first, and then the base class saves the place's own fields. Verify runs before
 * either path and puts any failure text in ErrorInfo.
 */
using PatrolModel.Setting;
using PatrolModel.Verify;
using PatrolWebApi;
using System.Collections.Generic;
using System.Linq;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// 巡检点信息Popup框的ViewModel: 添加到所选线路, 修改, 或移到另一条线路
    /// </summary>
    public class PlaceInfoViewModel : BasePopupInfoViewModel<Place>
    {
        private readonly PlaceVerifier Verifier = new PlaceVerifier();
        private readonly RouteInvoker RouteInvoker = new RouteInvoker();
        /// <summary>
        /// The route the place belonged to when the popup opened; UpdateInfo compares it with
        /// SelectedRoute to decide whether a move is needed.
        /// </summary>
        private readonly long OldRouteId;

        public List<Route> Routes { get; set; }

        private Route _SelectedRoute;
        public Route SelectedRoute
        {
            get { return _SelectedRoute; }
            set { SetProperty(ref _SelectedRoute, value); }
        }

        public PlaceInfoViewModel(bool isAdd, Place place, List<Route> routes, long routeId = 0)
            : base(isAdd, place, new PlaceInvoker(), "巡检点")
        {
            Routes = routes;
            OldRouteId = routeId;
            // Preselects the place's current route, otherwise the first route. With an empty list,
            // SelectedRoute stays null and Verify refuses to save.
            SelectedRoute = routes.FirstOrDefault(r => r.Id == routeId) ?? routes.FirstOrDefault();
        }

        private bool Verify()
        {
            if (SelectedRoute == null)
            {
                ErrorInfo = "请选择巡检线路";
                return false;
            }
            if (!Verifier.VerifyPara(Data, out string error))
            {
                ErrorInfo = error;
                return false;
            }
            return true;
        }

        public override bool AddInfo()
        {
            if (!Verify()) return false;
            // Adding goes through the route endpoint rather than the base class's add, so the new
            // place is attached to SelectedRoute.
            var response = RouteInvoker.PostRoutePlace(SelectedRoute.Id, Data);
            if (response.IsSuccessful)
            {
                Finish();
                return true;
            }
            ErrorInfo = response.Message;
            return false;
        }

        public override bool UpdateInfo()
        {
            if (!Verify()) return false;
            // The move is sent first; if it fails, the other edits are not saved. If the move
            // succeeds but the base update fails, the place stays on the new route.
            if (SelectedRoute.Id != OldRouteId)
            {
                var response = RouteInvoker.PlaceChangeRoute(Data.Id, OldRouteId, SelectedRoute.Id);
                if (!response.IsSuccessful)
                {
                    ErrorInfo = response.Message;
                    return false;
                }
            }
            return base.UpdateInfo();
        }
    }
}
