/*
 * A patrol plan entity that ties a route, an optional employee and a station to a date range, a
 * daily patrol window and either a weekly schedule or a list of monthly schedules. ScheduleType
 * selects which schedule is meaningful. Equals compares every scalar setting first and then only
 * the schedule that ScheduleType picks. GetHashCode folds in the same scalar fields, so plans that
 * are equal hash alike. Duties are excluded from JSON, and PatrolCount is recomputed from the
 * GetDutyCount extension each time it is read.
 */
using Microsoft.Practices.Prism.Mvvm;
using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.App;
using PatrolModel.Extension;
using PatrolModel.Records;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PatrolModel.Setting
{
    public class Plan : BindableBase, ICloneable, IStationData, IEquatable<Plan>
    {
        public long Id { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? DeletedTime { get; set; }

        public virtual Station Station { get; set; }

        public long StationId { get; set; }

        public string KeyName { get { return nameof(Id); } }

        public long KeyValue { get { return Id; } }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime GeneratedDate { get; set; }

        /// <summary>
        /// The default daily window runs from 08:00 to 18:00, in one-hour patrols with no rest
        /// between them.
        /// </summary>
        public TimeSpan PatrolStart { get; set; } = new TimeSpan(8, 0, 0);

        public TimeSpan PatrolStop { get; set; } = new TimeSpan(18,0,0);

        public TimeSpan PatrolPeriod { get; set; } = new TimeSpan(1,0,0);

        public TimeSpan RestPeriod { get; set; } = new TimeSpan(0, 0, 0);

        /// <summary>
        /// These are the values ScheduleType is compared against. Equals treats any other value as
        /// never equal.
        /// </summary>
        public const int TYPE_WEEKLY = 1;
        public const int TYPE_MONTHLY = 2;

        public int ScheduleType { get; set; } = TYPE_WEEKLY;

        public long? EmployeeId { get; set; }

        public virtual User Employee { get; set; }

        public long RouteId { get; set; }

        public virtual Route Route { get; set; }

        public ScheduleWeekly ScheduleWeekly { get; set; }

        public List<ScheduleMonthly> ScheduleMonthlys { get; set; }

        public virtual ICollection<Device> Devices { get; set; }

        [JsonIgnore]
        public virtual ICollection<Duty> Duties { get; set; }

        /// <summary>
        /// This is computed on each read rather than stored, so its value follows whatever
        /// GetDutyCount returns at that moment.
        /// </summary>
        public int PatrolCount {  get { return this.GetDutyCount() ; } }

        /// <summary>
        /// BeginDate keeps the current time of day, while GeneratedDate is passed through
        /// SetBeginOfDay.
        /// </summary>
        public Plan()
        {
            BeginDate = DateTime.Now;
            GeneratedDate = DateTime.Now.SetBeginOfDay();
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Devices, Duties, Employee, Route and Station are not compared. Only the IDs and scalar
        /// settings count, plus the schedule matching ScheduleType.
        /// </summary>
        public bool Equals(Plan other)
        {
            if (other != null &&
                Id == other.Id &&
                StationId == other.StationId &&
                Name == other.Name &&
                BeginDate == other.BeginDate &&
                EndDate == other.EndDate &&
                GeneratedDate == other.GeneratedDate &&
                PatrolStart.Equals(other.PatrolStart) &&
                PatrolStop.Equals(other.PatrolStop) &&
                PatrolPeriod.Equals(other.PatrolPeriod) &&
                RestPeriod.Equals(other.RestPeriod) &&
                ScheduleType == other.ScheduleType &&
                EmployeeId == other.EmployeeId &&
                RouteId == other.RouteId)
            {
                switch (ScheduleType)
                {
                    case TYPE_WEEKLY:
                        // The static object.Equals returns true when both weekly schedules are
                        // null and otherwise defers to the schedule's own Equals.
                        return Equals(ScheduleWeekly, other.ScheduleWeekly);
                    case TYPE_MONTHLY:
                        // With null-conditional counts, a null list and an empty list differ (null
                        // versus 0), so those two plans are unequal.
                        if (ScheduleMonthlys?.Count != other.ScheduleMonthlys?.Count) return false;
                        // This is false for both null and empty lists, which skips the loop and
                        // reaches return true.
                        if (ScheduleMonthlys?.Count > 0)
                        {
                            foreach (var scheduleMonth in ScheduleMonthlys)
                            {
                                // Months are matched by YearMonth rather than by list position, so
                                // order does not matter. If the month is absent in the other plan,
                                // Find yields null and that null is passed to Equals.
                                ScheduleMonthly o = other.ScheduleMonthlys.Find(s => s.YearMonth.YearMonthEquals(scheduleMonth.YearMonth));
                                if (!scheduleMonth.Equals(o)) return false;
                            }
                        }
                        return true;
                    // An unrecognised ScheduleType makes a plan unequal even to a plan with
                    // identical fields.
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Schedules are left out of the hash, which keeps it consistent with Equals: plans that
        /// differ only in schedule merely collide. The multiplications wrap on overflow under the
        /// default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -963046148;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + StationId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + BeginDate.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<DateTime?>.Default.GetHashCode(EndDate);
            hashCode = hashCode * -1521134295 + GeneratedDate.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan>.Default.GetHashCode(PatrolStart);
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan>.Default.GetHashCode(PatrolStop);
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan>.Default.GetHashCode(PatrolPeriod);
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeSpan>.Default.GetHashCode(RestPeriod);
            hashCode = hashCode * -1521134295 + ScheduleType.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<long?>.Default.GetHashCode(EmployeeId);
            hashCode = hashCode * -1521134295 + RouteId.GetHashCode();
            return hashCode;
        }
    }
}
