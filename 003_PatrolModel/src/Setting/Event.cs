/*
 * A station-scoped event entity with soft-delete fields and Id exposed as KeyName/KeyValue. Name
 * and Card raise PropertyChanged through SetProperty. Card is stored uppercased. Clone uses
 * MemberwiseClone and is shallow, so a copy keeps the same Station reference.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolModel.Account;
using PatrolModel.App;
using System;

namespace PatrolModel.Setting
{
    public class Event : BindableBase, ICloneable, IStationData
    {
        public long Id { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? DeletedTime { get; set; }

        public virtual Station Station { get; set; }

        public long StationId { get; set; }

        public string KeyName { get { return nameof(Id); } }

        public long KeyValue { get { return Id; } }

        private string _Name;

        public string Name
        {
            get { return _Name; }

            set
            {
                SetProperty(ref _Name,value);
            }
        }

        private string _Card;

        public string Card
        {
            get { return _Card; }
            set
            {
                // Uppercasing before storing gives a card such as "0a1b2c3d4e" as "0A1B2C3D4E". A
                // null value passes through unchanged.
                value = value?.ToUpper();
                SetProperty(ref _Card ,value);
            }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
