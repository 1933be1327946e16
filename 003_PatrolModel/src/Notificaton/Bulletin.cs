/*
 * Notice published by someone, optionally tied to a station, carrying a set of form fields and the
 * users who have read it; Readers is left out of JSON, while FormInfos is not.
 */
using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.App;
using System;
using System.Collections.Generic;

namespace PatrolModel.Notificaton
{
    public class Bulletin : IData
    {
        public long Id { get; set; }

        public string KeyName => "Id";

        public long KeyValue => this.Id;

        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public string Publisher { get; set; }
        public string Name { get; set; }
        public DateTime Time { get; set; }
        /// <summary>
        /// Null when the bulletin is not bound to a station.
        /// </summary>
        public long? StationId { get; set; }
        public virtual Station Station { get; set; }
        public bool IsTemplate { get; set; }
        public bool Readed { get; set; }
        public virtual ICollection<FormInfo> FormInfos { get; set; }
        [JsonIgnore]
        public virtual ICollection<User> Readers { get; set; }
    }
}
