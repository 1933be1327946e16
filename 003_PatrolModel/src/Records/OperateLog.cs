/*
 * Audit entry for one operation: who did it, when, on which resource and with what detail, plus
 * the request URL, user agent, IP, parameters and elapsed time. Fields that carry DisplayName
 * attributes get Chinese display labels.
 */
namespace PatrolModel.Records
{
    using PatrolModel.Account;
    using PatrolModel.App;
    using System;
    using System.ComponentModel;

    public class OperateLog : IStationData, IData
    {
        public OperateLog()
        {
        }

        [DisplayName("主键Id")]
        public long Id { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedTime { get; set; }
        public string KeyName { get { return "Id"; } }
        public long KeyValue { get { return this.Id; } }
        public long StationId { get; set; }

        /// <summary>
        /// Read-only and always null, so this type exposes no station reference despite
        /// IStationData; only StationId links it.
        /// </summary>
        public Station Station
        {
            get { return null; }
        }

        [DisplayName("操作员类型")]
        public string OperatorType { get; set; }
        [DisplayName("操作员Id")]
        public long OperatorId { get; set; }
        [DisplayName("操作员姓名")]
        public string OperatorName { get; set; }
        [DisplayName("操作时间")]
        public DateTime OperateTime { get; set; }
        [DisplayName("操作类型")]
        public string Operate { get; set; }
        [DisplayName("操作资源")]
        public string Resource { get; set; }
        [DisplayName("具体操作")]
        public string Detail { get; set; }
        [DisplayName("URL")]
        public string Url { get; set; }
        public string UserAgent { get; set; }
        public string Ip { get; set; }
        public string Param { get; set; }
        public double CostTime { get; set; }
    }
}
