/*
 * A station-scoped entity with soft-delete fields whose DeviceId and Desc setters go through
 * SetProperty, so each assignment raises PropertyChanged for bound views. Id is also exposed as
 * the KeyName/KeyValue pair. Clone uses MemberwiseClone, so a copy shares the Station reference
 * and the Plans collection with its source.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolModel.Account;
using PatrolModel.App;
using System;
using System.Collections.Generic;

namespace PatrolModel.Setting
{
    public class Device : BindableBase, ICloneable, IStationData
    {
        public long Id { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? DeletedTime { get; set; }

        public virtual Station Station { get; set; }

        public long StationId { get; set; }

        public string KeyName { get { return nameof(Id); } }

        public long KeyValue { get { return Id; } }

        public virtual ICollection<Plan> Plans { get; set; }

        private string _DeviceId;

        public string DeviceId
        {
            get { return _DeviceId; }

            set
            {
                // Uppercasing before storing means "ab12" is kept and reported as "AB12". A null
                // value stays null because of the null-conditional call.
                value = value?.ToUpper();
                SetProperty(ref _DeviceId,value);
            }
        }

        private string _Desc;

        public string Desc
        {
            get { return _Desc; }
            set { SetProperty(ref _Desc,value); }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
