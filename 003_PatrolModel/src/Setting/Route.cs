/*
 * A station-scoped route entity with soft-delete fields, a name and an ordered-capable list of
 * Places. Its RoutePlaces join rows are left out of JSON through JsonIgnore. Clone uses
 * MemberwiseClone and is shallow, so a copy shares the Places and RoutePlaces collections with its
 * source.
 */
using Microsoft.Practices.Prism.Mvvm;
using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.App;
using System;
using System.Collections.Generic;

namespace PatrolModel.Setting
{
    public class Route : BindableBase, ICloneable, IStationData
    {
        public long Id { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? DeletedTime { get; set; }

        public virtual Station Station { get; set; }

        public long StationId { get; set; }

        public string KeyName { get { return nameof(Id); } }

        public long KeyValue { get { return Id; } }

        public string Name { get; set; }

        public virtual IList<Place> Places { get; set; }

        [JsonIgnore]
        public virtual ICollection<RoutePlace> RoutePlaces { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
