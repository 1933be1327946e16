/*
 * Stores one month of a plan's schedule as a year-month and 31 day flags, keyed by PlanId. Equals
 * compares the plan, the year and month of YearMonth, and every flag. GetHashCode mixes only
 * PlanId and the year and month, so entries that differ only in their flags get the same hash.
 */
namespace PatrolModel.Setting
{
    using Newtonsoft.Json;
    using PatrolModel.App;
    using PatrolModel.Extension;
    using System;

    public class ScheduleMonthly : IData
    {
        /// <summary>
        /// PlanId is the key, but it is the same for every month of one plan, so the key alone does
        /// not pick out a single entry.
        /// </summary>
        public string KeyName { get { return "PlanId"; } }
        public long KeyValue { get { return this.PlanId; } }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        /// <summary>
        /// Not serialized, so the JSON of an entry carries PlanId but not the Plan object it points
        /// back to.
        /// </summary>
        [JsonIgnore]
        public virtual Plan Plan { get; set; }
        public long PlanId { get; set; }
        /// <summary>
        /// Only the year and month matter in Equals and in the hash; the day and time-of-day parts
        /// are ignored there.
        /// </summary>
        public DateTime YearMonth { get; set; }
        /// <summary>
        /// ScheduleMonthlyViewModel reads and writes these flags by the name "Day" plus the number,
        /// so renaming any of Day1..Day31 breaks that lookup without a compile error.
        /// </summary>
        public bool Day1 { get; set; }
        public bool Day2 { get; set; }
        public bool Day3 { get; set; }
        public bool Day4 { get; set; }
        public bool Day5 { get; set; }
        public bool Day6 { get; set; }
        public bool Day7 { get; set; }
        public bool Day8 { get; set; }
        public bool Day9 { get; set; }
        public bool Day10 { get; set; }
        public bool Day11 { get; set; }
        public bool Day12 { get; set; }
        public bool Day13 { get; set; }
        public bool Day14 { get; set; }
        public bool Day15 { get; set; }
        public bool Day16 { get; set; }
        public bool Day17 { get; set; }
        public bool Day18 { get; set; }
        public bool Day19 { get; set; }
        public bool Day20 { get; set; }
        public bool Day21 { get; set; }
        public bool Day22 { get; set; }
        public bool Day23 { get; set; }
        public bool Day24 { get; set; }
        public bool Day25 { get; set; }
        public bool Day26 { get; set; }
        public bool Day27 { get; set; }
        public bool Day28 { get; set; }
        public bool Day29 { get; set; }
        public bool Day30 { get; set; }
        public bool Day31 { get; set; }

        /// <summary>
        /// Null and any object that is not a ScheduleMonthly are unequal. IsDeleted and DeletedTime
        /// are not compared, so a deleted entry can equal a live one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                var that = obj as ScheduleMonthly;
                if (that != null)
                {
                    return that.PlanId == this.PlanId
                        && that.YearMonth.YearMonthEquals(this.YearMonth)
                        && that.Day1 == this.Day1
                        && that.Day2 == this.Day2
                        && that.Day3 == this.Day3
                        && that.Day4 == this.Day4
                        && that.Day5 == this.Day5
                        && that.Day6 == this.Day6
                        && that.Day7 == this.Day7
                        && that.Day8 == this.Day8
                        && that.Day9 == this.Day9
                        && that.Day10 == this.Day10
                        && that.Day11 == this.Day11
                        && that.Day12 == this.Day12
                        && that.Day13 == this.Day13
                        && that.Day14 == this.Day14
                        && that.Day15 == this.Day15
                        && that.Day16 == this.Day16
                        && that.Day17 == this.Day17
                        && that.Day18 == this.Day18
                        && that.Day19 == this.Day19
                        && that.Day20 == this.Day20
                        && that.Day21 == this.Day21
                        && that.Day22 == this.Day22
                        && that.Day23 == this.Day23
                        && that.Day24 == this.Day24
                        && that.Day25 == this.Day25
                        && that.Day26 == this.Day26
                        && that.Day27 == this.Day27
                        && that.Day28 == this.Day28
                        && that.Day29 == this.Day29
                        && that.Day30 == this.Day30
                        && that.Day31 == this.Day31;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the seed with PlanId, then the year, then the month, multiplying by a fixed
            // factor before each step. The day flags are left out, so changing a day does not
            // change the hash, and two entries that Equals accepts hash alike.
            var hashCode = 456336161;
            hashCode = hashCode * -1521134295 + PlanId.GetHashCode();
            hashCode = hashCode * -1521134295 + YearMonth.Year.GetHashCode();
            hashCode = hashCode * -1521134295 + YearMonth.Month.GetHashCode();
            return hashCode;
        }
    }
}
