/*
 * Validates a Plan and also adjusts it. The name is trimmed and written back. A GeneratedDate
 * before the earliest allowed date is replaced with the current time instead of being rejected.
 * Other rules: a positive RouteId, a name of at most 32 characters after trimming, patrols of at
 * least 10 minutes, a non-negative rest period, a begin date on or after the fixed earliest date,
 * and an end date not before the begin date.
 */
using PatrolModel.Setting;
using System;

namespace PatrolModel.Verify
{
    public class PlanVerifier : BaseParameterVerifier<Plan>
    {
        public override bool VerifyPara(Plan plan, out string error)
        {
            if (plan == null)
            {
                error = "参数不能为空";
                return false;
            }

            if (plan.RouteId <= 0)
            {
                error = "请选择巡检线路";
                return false;
            }

            if (string.IsNullOrWhiteSpace(plan.Name))
            {
                error = "巡检计划名称不能为空";
                return false;

            }
            // Trimming before the length check means surrounding spaces do not count toward the
            // 32-character limit, and the caller's object keeps the trimmed name.
            plan.Name = plan.Name.Trim();
            if (plan.Name.Length > 32)
            {
                error = "巡检计划名称过长";
                return false;
            }
            if (plan.PatrolPeriod.TotalMinutes < 10)
            {
                error = "单次巡逻时间不能少于 10 分钟";
                return false;
            }
            // This rejects only a negative TimeSpan, so zero rest is allowed.
            if (plan.RestPeriod.TotalMinutes < 0)
            {
                error = "休息时间必须大于等于 0 分钟";
                return false;
            }
            DateTime earliestDate = new DateTime(2018, 11, 1);
            if (plan.BeginDate < earliestDate)
            {
                error = "请输入正确的计划开始日期";
                return false;
            }
            if (plan.EndDate != null)
            {
                // An EndDate equal to BeginDate passes. Only an earlier one fails.
                if (plan.EndDate < plan.BeginDate)
                {
                    error = "开始日期需要早于结束日期";
                    return false;
                }
            }
            // Only GeneratedDate is corrected silently. BeginDate below the same bound was already
            // rejected above.
            if (plan.GeneratedDate < earliestDate)
            {
                plan.GeneratedDate = DateTime.Now;
            }
            error = null;
            return true;
        }
    }
}
