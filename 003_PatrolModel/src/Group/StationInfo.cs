/*
 * Per-station settings record keyed by StationId, holding contract dates and prices, customer
 * contact data, enabled device flags and patrol input options. It implements IData without soft
 * deletion: IsDeleted always reads false and DeletedTime null, and setting either throws
 * NotSupportedException.
 */
namespace PatrolModel.Group
{
    using Newtonsoft.Json;
    using PatrolModel.Account;
    using PatrolModel.App;
    using System;

    public class StationInfo : IData, ICloneable
    {
        public StationInfo()
        {
            // Each new instance is stamped with the local current time.
            this.CreateDate = System.DateTime.Now;
        }

        public long StationId { get; set; }
        public string KeyName { get { return nameof(this.StationId); } }
        public long KeyValue { get { return this.StationId; } }
        public bool IsDeleted { get { return false; } set { throw new NotSupportedException(); } }
        public DateTime? DeletedTime { get { return null; } set { throw new NotSupportedException(); } }
        /// <summary>
        /// The back-reference to Station is left out of JSON output.
        /// </summary>
        [JsonIgnore]
        public virtual Station Station { get; set; }

        public DateTime CreateDate { get; set; }
        public DateTime ExpiredDate { get; set; }
        public bool Activated { get; set; }
        public int CardLimit { get; set; }
        public float AgentPrice { get; set; }
        public float CustomerPrice { get; set; }
        public string PaymentTelephone { get; set; }
        public string Customer { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Linkman { get; set; }
        public string Telephone { get; set; }
        public string Address { get; set; }
        //设备管理
        public bool RFID { get; set; }
        public bool BLE { get; set; }
        public bool NFC { get; set; }
        public bool GPS { get; set; }
        //巡更方式
        public bool PHOTO { get; set; }
        public bool BarCode { get; set; }
        public bool TextEvent { get; set; }
        public bool SpeechEvent { get; set; }
        public bool VideoEvent { get; set; }
        public int PatrolRecordSaveIntervals { get; set; }

        /// <summary>
        /// Shallow copy that shares the Station object with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
