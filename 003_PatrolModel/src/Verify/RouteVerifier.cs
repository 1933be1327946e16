/*
 * Validates a Route. The name must be non-empty and at most 16 characters, and StationId must be
 * positive. Places are not checked.
 */
using PatrolModel.Setting;

namespace PatrolModel.Verify
{
    public class RouteVerifier : BaseParameterVerifier<Route>
    {
        public override bool VerifyPara(Route route, out string error)
        {
            if (route == null)
            {
                error = "参数不能为空";
                return false;
            }
            if (string.IsNullOrEmpty(route.Name))
            {
                error = "线路名称不能为空";
                return false;
            }
            if (route.Name.Length > 16)
            {
                error = "线路名称不能超过16个字";
                return false;
            }
            if (route.StationId <= 0)
            {
                error = "无效的站点ID";
                return false;

            }

            error = null;
            return true;
        }
    }
}
