/*
 * Raw card read: which card was read, by which device and patroller card, when, and through which
 * reader type, optionally tied to a station, a patroller and a plan.
 */
namespace PatrolModel.Records
{
    using PatrolModel.Account;
    using PatrolModel.App;
    using System;

    public class CardRecord : IData
    {
        public const string TYPE_BLE = "BLE";
        public const string TYPE_RFID_USB = "RFID_USB";
        public const string TYPE_RFID_NBIOT = "RFID_NBIOT";

        public long Id { get; set; }
        public string KeyName { get { return nameof(this.Id); } }
        public long KeyValue { get { return this.Id; } }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public virtual Station Station { get; set; }
        public long? StationId { get; set; }
        public DateTime Time { get; set; }
        /// <summary>
        /// Holds a reader type; the TYPE_ constants list BLE, USB RFID and NB-IoT RFID.
        /// </summary>
        public string Type { get; set; }
        public string Card { get; set; }
        public string Device { get; set; }
        public string PatrollerCard { get; set; }
        public string NbIotId { get; set; }
        public long? PatrollerId { get; set; }
        public long? PlanId { get; set; }


        public string GetNbIotRecordString()
        {
            // Time is formatted with the current culture's default pattern.
            return $"[机号]{this.Device}[时间]{this.Time}[巡检员]{this.PatrollerCard}[地点卡]{this.Card}";
        }
    }
}
