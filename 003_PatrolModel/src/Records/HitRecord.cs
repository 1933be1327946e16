/*
 * Minimal station-scoped record of a device hit at a given time, keyed by Id and supporting soft
 * deletion.
 */
namespace PatrolModel.Records
{
    using PatrolModel.Account;
    using PatrolModel.App;
    using System;

    public class HitRecord : IStationData, IData
    {
        public long Id { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public string KeyName { get { return "Id"; } }
        public long KeyValue { get { return this.Id; } }
        public virtual Station Station { get; set; }
        public long StationId { get; set; }
        public DateTime Time { get; set; }
        public string Device { get; set; }
    }
}
