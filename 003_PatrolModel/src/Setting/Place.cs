/*
 * Patrol point at a station with a card, coordinates and an order index. It is bindable through
 * Prism's BindableBase, so Index, Name, Card, Longitude and Latitude raise change notifications
 * when their values change. The other properties are plain and raise none.
 */
namespace PatrolModel.Setting
{
    using Microsoft.Practices.Prism.Mvvm;
    using Newtonsoft.Json;
    using PatrolModel.Account;
    using PatrolModel.App;
    using System;
    using System.Collections.Generic;

    public class Place : BindableBase, ICloneable, IStationData, IData
    {
        private int _Index;
        private string name;
        private string card;
        private decimal? _Longitude;
        private decimal? _Latitude;

        public Place(PlaceType type)
        {
            // Stores the enum member's name as text; for example, PlaceType.RFID becomes "RFID".
            this.CardType = type.ToString();
        }

        public Place()
        {
        }

        public object Clone()
        {
            // Shallow copy; RoutePlaces and Station are shared with the original.
            return this.MemberwiseClone();
        }

        public long Id { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public virtual Station Station { get; set; }
        public long StationId { get; set; }
        public string KeyName { get { return "Id"; } }
        public long KeyValue { get { return this.Id; } }
        public int Index { get { return this._Index; } set { this.SetProperty<int>(ref this._Index, value, nameof(this.Index)); } }
        public string Name { get { return this.name; } set { this.SetProperty<string>(ref this.name, value, nameof(this.Name)); } }
        /// <summary>
        /// Card is uppercased with the current culture before it is stored, so "a1b2" is kept as
        /// "A1B2"; null stays null.
        /// </summary>
        public string Card { get { return this.card; } set { value = value?.ToUpper(); this.SetProperty<string>(ref this.card, value, nameof(this.Card)); } }
        public decimal? Longitude { get { return this._Longitude; } set { this.SetProperty<decimal?>(ref this._Longitude, value, nameof(this.Longitude)); } }
        public decimal? Latitude { get { return this._Latitude; } set { this.SetProperty<decimal?>(ref this._Latitude, value, nameof(this.Latitude)); } }
        public string CardType { get; set; }
        public double? MaxValidDistance { get; set; }
        /// <summary>
        /// Route membership is omitted from JSON.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<RoutePlace> RoutePlaces { get; set; }
        public bool Editable { get; set; }
    }
}
