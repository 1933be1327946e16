// Paths: PUT api/v1/StationInfos (StationInfo) -> StationInfo.
using PatrolModel.Group;

namespace PatrolWebApi
{
    /// <summary>
    /// 机构设置
    /// </summary>
    public class StationInfoInvoker : ApiBaseInvoker<StationInfo>
    {
        public override string API_URI { get { return @"api/v1/StationInfos"; } }
    }
}
