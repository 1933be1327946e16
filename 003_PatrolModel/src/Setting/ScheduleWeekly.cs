/*
 * Weekly duty pattern for one plan, keyed by PlanId, with a flag per weekday that HasDuty reads.
 * Equality is by value: two instances are equal when PlanId and all seven flags match. The hash
 * code is built from the same eight fields, so equal instances hash alike.
 */
namespace PatrolModel.Setting
{
    using Newtonsoft.Json;
    using PatrolModel.App;
    using System;
    using System.Collections.Generic;

    public class ScheduleWeekly : IData
    {
        public string KeyName { get { return "PlanId"; } }
        public long KeyValue { get { return this.PlanId; } }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        /// <summary>
        /// The Plan back-reference is omitted from JSON.
        /// </summary>
        [JsonIgnore]
        public virtual Plan Plan { get; set; }
        public long PlanId { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }

        public override bool Equals(object obj)
        {
            // A null or non-ScheduleWeekly argument yields false.
            if (obj != null)
            {
                var that = obj as ScheduleWeekly;
                if (that != null)
                {
                    return that.PlanId == this.PlanId
                        && that.Monday == this.Monday
                        && that.Tuesday == this.Tuesday
                        && that.Wednesday == this.Wednesday
                        && that.Thursday == this.Thursday
                        && that.Friday == this.Friday
                        && that.Saturday == this.Saturday
                        && that.Sunday == this.Sunday;
                }
            }
            return false;
        }

        /// <summary>
        /// Every field used here is settable, so changing one alters the hash; an instance should
        /// not be changed while it is stored in a hash-based collection.
        /// </summary>
        public override int GetHashCode()
        {
            // Multiply-and-add over each field in turn; the arithmetic wraps on overflow in the
            // default unchecked context.
            var hashCode = 456336161;
            hashCode = hashCode * -1521134295 + Monday.GetHashCode();
            hashCode = hashCode * -1521134295 + Tuesday.GetHashCode();
            hashCode = hashCode * -1521134295 + Wednesday.GetHashCode();
            hashCode = hashCode * -1521134295 + Thursday.GetHashCode();
            hashCode = hashCode * -1521134295 + Friday.GetHashCode();
            hashCode = hashCode * -1521134295 + Saturday.GetHashCode();
            hashCode = hashCode * -1521134295 + Sunday.GetHashCode();
            hashCode = hashCode * -1521134295 + PlanId.GetHashCode();
            return hashCode;
        }
    }
}
