/*
 * One duty slot of a plan at a station: its begin and end, the assigned employee, the route and
 * plan names stored as text, and the per-place results and location track gathered during it.
 */
namespace PatrolModel.Records
{
    using Newtonsoft.Json;
    using PatrolModel.Account;
    using PatrolModel.App;
    using PatrolModel.Setting;
    using System;
    using System.Collections.Generic;

    public class Duty : IStationData, IData
    {
        public Duty()
        {
        }

        public long Id { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public string KeyName { get { return "Id"; } }
        public long KeyValue { get { return this.Id; } }
        public virtual Station Station { get; set; }
        public long StationId { get; set; }
        public long PlanId { get; set; }
        public virtual Plan Plan { get; set; }
        public string RouteName { get; set; }
        public string PlanName { get; set; }
        public DateTime DutyBegin { get; set; }
        public DateTime DutyEnd { get; set; }
        /// <summary>
        /// Nullable, so a duty may exist with no employee assigned.
        /// </summary>
        public long? EmployeeId { get; set; }
        public virtual User Employee { get; set; }
        public string EmployeeCard { get; set; }
        public string EmployeeName { get; set; }
        public virtual List<PatrolResult> PatrolResults { get; set; }
        public virtual List<LocationRecord> LocationRecords { get; set; }

        /// <summary>
        /// 指定日期是否在该次值班内
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public bool InDuty(DateTime datetime)
        {
            // Both ends count: for 08:00-10:00, both 08:00 and 10:00 are inside, while 10:00:01 is
            // not.
            return this.DutyBegin <= datetime && this.DutyEnd >= datetime;
        }
    }
}
