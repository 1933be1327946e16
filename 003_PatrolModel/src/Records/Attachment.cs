/*
 * Station-scoped attachment of text, speech, photo or video content, stamped with a time and an
 * employee and optionally linked to a patrol record and a patrol result.
 */
namespace PatrolModel.Records
{
    using PatrolModel.Account;
    using PatrolModel.App;
    using System;
    using System.Collections.Generic;

    public class Attachment : IData, IStationData
    {
        public static string AttachmentType_Text = "TEXT";
        public static string AttachmentType_Speech = "SPEECH";
        public static string AttachmentType_Photo = "PHOTO";
        public static string AttachmentType_Video = "VIDEO";
        /// <summary>
        /// Built once from the four type fields when the class initializes; these are static
        /// fields, not constants, and a later change to one leaves this list as it was.
        /// </summary>
        public static List<string> AttachmentTypes = new List<string>() {
                AttachmentType_Text,
                AttachmentType_Speech,
                AttachmentType_Photo,
                AttachmentType_Video,
            };

        public long Id { get; set; }
        public string KeyName { get { return "Id"; } }
        public long KeyValue { get { return this.Id; } }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public long StationId { get; set; }
        public Station Station { get; set; }
        public string Type { get; set; }
        public string Content { get; set; }
        public DateTime Time { get; set; }
        public long? EmployeeId { get; set; }
        public virtual User Employee { get; set; }
        /// <summary>
        /// The employee name is stored as text alongside the optional EmployeeId.
        /// </summary>
        public string EmployeeName { get; set; }
        public long? PatrolRecordId { get; set; }
        public virtual PatrolRecord PatrolRecord { get; set; }
        public long? PatrolResultId { get; set; }
        public virtual PatrolResult PatrolResult { get; set; }
    }
}
