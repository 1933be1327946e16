/*
 * One field of a bulletin form, with a header, description, required flag, a type from the TYPE_
 * constants and its content. The link back to its bulletins is left out of JSON.
 */
using Newtonsoft.Json;
using PatrolModel.App;
using System;
using System.Collections.Generic;

namespace PatrolModel.Notificaton
{
    public class FormInfo : IData
    {
        public const string TYPE_TEXT = "text";
        public const string TYPE_NUMBER = "number";
        public const string TYPE_SELECT = "select";
        public const string TYPE_BOOL = "bool";
        public const string TYPE_DATE = "date";
        public const string TYPE_IMAGE = "image";

        public long Id { get; set; }
        public string Header { get; set; }
        public string Desc { get; set; }
        public bool Required { get; set; }
        /// <summary>
        /// Expected to hold one of the TYPE_ texts; nothing here enforces it.
        /// </summary>
        public string Type { get; set; }
        public string Content { get; set; }


        public string KeyName => "Id";
        public long KeyValue => this.Id;

        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        [JsonIgnore]
        public ICollection<Bulletin> Bulletins { get; set; }
    }
}
