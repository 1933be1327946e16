// Paths: GET api/v1/Devices?stationId=N (begin/end not sent); POST/PUT api/v1/Devices (Device);
// DELETE api/v1/Devices?Id=N; DELETE api/v1/Devices/init?stationId=N.
using System;
using System.Collections.Generic;
using PatrolModel.Setting;

namespace PatrolWebApi
{
    /// <summary>
    /// 巡检设备
    /// </summary>
    public class DeviceInvoker : ApiBaseInvoker<Device>, IQueryStationInfo<Device>
    {
        public override string API_URI { get { return @"api/v1/Devices"; } }

        public ApiResponse<IList<Device>> QueryDatasByStationId(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            return GetDatas(StationQuery(stationId));
        }
    }
}
