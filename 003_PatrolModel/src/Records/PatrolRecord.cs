/*
 * One patrol check-in: who read which place card, on which device and route, when and where, with
 * an optional plan and attachments. The constructor copies patroller and place details into flat
 * fields, GetTextEvents joins the text attachments, and Clone gives a shallow copy.
 */
namespace PatrolModel.Records
{
    using Newtonsoft.Json;
    using PatrolModel.Account;
    using PatrolModel.App;
    using PatrolModel.Setting;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PatrolRecord : IStationData, IData, ICloneable
    {
        public long Id { get; set; }
        public long KeyValue { get { return this.Id; } }
        public string KeyName { get { return "Id"; } }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public virtual Station Station { get; set; }
        public long StationId { get; set; }
        public string Device { get; set; }
        public string RouteName { get; set; }
        public long? EmployeeId { get; set; }
        public string EmployeeCard { get; set; }
        public string EmployeeName { get; set; }
        public long? PlaceId { get; set; }
        public string PlaceName { get; set; }
        public string PlaceCard { get; set; }
        public DateTime PlaceTime { get; set; }
        public decimal? Longitude { get; set; }
        public decimal? Latitude { get; set; }
        public long? PlanId { get; set; }
        [JsonIgnore]
        public virtual Plan Plan { get; set; }
        public List<Attachment> Attachments { get; set; }

        public PatrolRecord()
        {

        }

        /// <summary>
        /// patroller must not be null; place may be null, in which case the Id, card and
        /// coordinates stay null and the name gets a placeholder.
        /// </summary>
        public PatrolRecord(User patroller, Place place)
        {
            this.EmployeeId = patroller.Id;
            this.EmployeeName = patroller.Name;
            // Card is null when the user has no UserInfo.
            this.EmployeeCard = patroller.UserInfo?.Card;
            this.PlaceId = place?.Id;
            this.PlaceCard = place?.Card;
            this.PlaceName = place?.Name??"<未设置的巡检卡>";
            this.Longitude = place?.Longitude;
            this.Latitude = place?.Latitude;
        }

        public string GetTextEvents()
        {
            // Returns null when Attachments is null or has no text entries; otherwise returns the
            // contents joined with ';', for example "door open;lamp off".
            var results = this.Attachments?.Where(a => a.Type == Attachment.AttachmentType_Text).ToList();
            if (results?.Count > 0)
                return string.Join(";", results.Select(a => a.Content));
            else
                return null;
        }

        public object Clone()
        {
            // The Attachments list and the Plan and Station objects are shared with the original.
            return this.MemberwiseClone();
        }
    }
}
