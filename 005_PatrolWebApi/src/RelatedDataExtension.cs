/*
 * Adds GetRelatedDatas to any invoker of station data. It queries that invoker's own endpoint for
 * the records of a station and of its related higher or lower stations.
 */
using System;
using System.Collections.Generic;
using System.Web;
using PatrolModel.App;

namespace PatrolWebApi
{
    public static class RelatedDataExtension
    {
        //--<apa_xx>JSONn<<--api/12_同机构下相关机构的线路.md
        public static ApiResponse<IList<T>> GetRelatedDatas<T>(this ApiBaseInvoker<T> apiBaseInvoker, long stationId
            , bool relatedHigher = true, bool relatedLower = true, bool includeSelf = true)
            where T : class,IStationData
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["stationId"] = stationId.ToString();
            // The flags are lowercased, so true is sent as true rather than bool.ToString's True.
            nvc["relatedHigher"] = relatedHigher.ToString().ToLower();
            nvc["relatedLower"] = relatedLower.ToString().ToLower();
            nvc["includeSelf"] = includeSelf.ToString().ToLower();
            return apiBaseInvoker.GetDatas(nvc);
        }

        
    }
}
