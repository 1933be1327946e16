/*
 * Validates a ScheduleMonthly. It needs a positive PlanId and a YearMonth year between 2017 and
 * 2030 inclusive, and it returns the first failure.
 */
using PatrolModel.Setting;

namespace PatrolModel.Verify
{
    public class ScheduleMonthlyVerifier: BaseParameterVerifier<ScheduleMonthly>
    {
        public override bool VerifyPara(ScheduleMonthly data, out string error)
        {
            if (data == null)
            {
                error = "参数不能为空";
                return false;
            }
            if (data.PlanId <= 0)
            {
                error = "参数错误: 上传的排班计划中有无效的计划ID";
                return false;
            }
            if (data.YearMonth.Year < 2017 || data.YearMonth.Year > 2030)
            {
                error = "参数错误: 上传的排班计划中有错误的日期";
                return false;
            }
            error = null;
            return true;
        }
    }
}
