/*
 * Validates a ScheduleWeekly. The only rules are that it is non-null and that its PlanId is
 * positive.
 */
using PatrolModel.Setting;

namespace PatrolModel.Verify
{
    public class ScheduleWeeklyVerifier : BaseParameterVerifier<ScheduleWeekly>
    {
        public override bool VerifyPara(ScheduleWeekly schedule, out string error)
        {
            if (schedule == null)
            {
                error = "参数不能为空";
                return false;
            }
            if (schedule.PlanId <= 0)
            {
                error = "参数错误: 无效的计划ID";
                return false;
            }

            error = null;
            return true;
        }
    }
}
