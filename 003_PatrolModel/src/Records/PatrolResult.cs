/*
 * Outcome for one place within a duty: whether it was patrolled, the matching patrol record if
 * any, and attachments. The Duty back-reference is left out of JSON.
 */
namespace PatrolModel.Records
{
    using Newtonsoft.Json;
    using PatrolModel.App;
    using System;
    using System.Collections.Generic;

    public class PatrolResult : IData
    {
        public long Id { get; set; }
        public string KeyName { get { return nameof(this.Id); } }
        public long KeyValue { get { return this.Id; } }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public long DutyId { get; set; }
        [JsonIgnore]
        public virtual Duty Duty { get; set; }
        public long PlaceId { get; set; }
        public string PlaceCard { get; set; }
        public string PlaceName { get; set; }
        public bool IsPatroled { get; set; }
        /// <summary>
        /// Nullable, allowing a result with no linked patrol record.
        /// </summary>
        public long? PatrolRecordId { get; set; }
        public virtual PatrolRecord PatrolRecord { get; set; }
        public virtual ICollection<Attachment> Attachments { get; set; }
    }
}
