/*
 * Client for api/v1/Routes. It lists a station's routes and edits the places on one route: adding
 * one or many, removing one, reordering them and moving a place to another route. Single-item
 * calls build a query collection and go through GetUri or DeleteData. The batch, reorder and move
 * calls build the path by hand from API_URI and parse the reply with ParseHttpResponse.
 * QueryDatasByStationId fits the route list into IQueryStationInfo and drops the date range.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using PatrolModel.Extension;
using PatrolModel.Setting;

namespace PatrolWebApi
{
    /// <summary>
    /// 路线查询封装类
    /// </summary>
    public class RouteInvoker : ApiBaseInvoker<Route>, IQueryStationInfo<Route>
    {
        public override string API_URI
        {
            get
            {
                return @"api/v1/Routes";
            }
        }

        #region IQuery<Route> 成员
        public ApiResponse<IList<Route>> Query(long stationId, bool includeChildStations = true, bool attachPlaces = true)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            // attachPlaces is sent only when true, so passing false omits the key rather than
            // sending False.
            if (attachPlaces)
            {
                nvc["attachPlaces"] = attachPlaces.ToString();
            }
            return GetDatas(nvc);

        }

        /// <summary>
        /// 查询机构下的线路集。
        /// <para>注：目前是返回该机构与所有下属机构的线路信息，暂不考虑其它情况。</para>
        /// </summary>
        public ApiResponse<IList<Route>> QueryDatasByStationId(long stationId, DateTime? begin = default(DateTime?), DateTime? end = default(DateTime?))
        {
            // Uses the defaults, so the routes come with their places attached.
            return this.Query(stationId);
        }

        #endregion


        #region 单一路线下的 curd
        #region 增-POST
        /// <summary>
        /// <para>增</para>
        /// </summary>
        public ApiResponse<object> PostRoutePlace(long routeId, Place place)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["routeId"] = routeId.ToString();
            // routeId goes in the query string, while the place itself is the JSON body.
            return ParseHttpResponse<object>(PatrolHttpClient.PostAsJsonAsync<Place>(GetUri(nvc), place));
        }
        /// <summary>
        /// <para>增</para>
        /// </summary>
        public ApiResponse<IList<PatrolModel.Extension.BatchPostResponse>> PostRoutePlaces(long routeId, IList<Place> places)
        {
            // A routeId of 12 gives api/v1/Routes/batch?routeId=12. The list is the JSON body, and
            // the reply is parsed as a list of batch results.
            return ParseHttpResponse<IList<BatchPostResponse>>
                (PatrolHttpClient.PostAsJsonAsync(API_URI + string.Format("/batch?routeId={0}",routeId), places));
        }
        #endregion
        #region 删-DELETE
        /// <summary>
        /// <para>删</para>
        /// </summary>
        public ApiResponse DeleteRoutePlace(long routeId, long placeId)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["routeId"] = routeId.ToString();
            nvc["placeId"] = placeId.ToString();
            // Both ids are passed as query values to the base class's delete call.
            return DeleteData(nvc);
        }
        /// <summary>
        /// <para>按给定顺序更新路线下岗位的序号．</para>
        /// </summary>
        public ApiResponse<object> ResetRoutePlacesOrder(long routeId, IList<Place> places)
        {
            // The order of places in the list is the order that gets stored, so callers must pass
            // them already sorted.
            return ParseHttpResponse<object>(PatrolHttpClient.PostAsJsonAsync(API_URI + string.Format("/resetRoutePlacesOrder?routeId={0}",routeId), places));
        }
        #endregion

        #region 改

        /// <summary>
        /// <para>将岗位从原路线移到新路线</para>
        /// </summary>
        public ApiResponse<object> PlaceChangeRoute(long placeId, long oldRouteId, long newRouteId)
        {
            var param = HttpUtility.ParseQueryString(string.Empty);
            param["placeId"] = placeId.ToString();
            param["oldRouteId"] = oldRouteId.ToString();
            param["newRouteId"] = newRouteId.ToString();
            // Calling ToString on the collection from ParseQueryString gives an encoded query such
            // as placeId=3&oldRouteId=1&newRouteId=2, which is appended after placeChangeRoute?.
            // This move is sent as a GET.
            return this.ParseHttpResponse<object>(PatrolHttpClient.GetAsync(API_URI + @"/placeChangeRoute?" + param.ToString()));
        }

        #endregion
        #endregion

    }
}
