/*
 * One GPS sample for a user during a duty, with time, coordinates and speed. The User and Duty
 * references are omitted from JSON, leaving UserId and DutyId to link them.
 */
namespace PatrolModel.Records
{
    using Newtonsoft.Json;
    using PatrolModel.Account;
    using PatrolModel.App;
    using System;

    public class LocationRecord : IData
    {
        public long Id { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public string KeyName { get { return "Id"; } }
        public long KeyValue { get { return this.Id; } }
        public long UserId { get; set; }
        public long DutyId { get; set; }
        public DateTime Time { get; set; }
        /// <summary>
        /// decimal keeps coordinates exact in decimal digits.
        /// </summary>
        public decimal Longitude { get; set; }
        public decimal Latitude { get; set; }
        public double Speed { get; set; }
        [JsonIgnore]
        public virtual User User { get; set; }
        [JsonIgnore]
        public virtual Duty Duty { get; set; }
    }
}
