/*
 * Groups a patroller with their plans and weekly count summaries.
 */
using PatrolModel.Account;
using PatrolModel.App;
using PatrolModel.Setting;
using System.Collections.Generic;

namespace PatrolModel.Report
{
    public class PatrollerReport
    {
        public User Patroller { get; set; }
        public List<Plan> Plans { get; set; }
        public List<CountInfo> WeeklyCountInfos { get; set; }

    }
}
