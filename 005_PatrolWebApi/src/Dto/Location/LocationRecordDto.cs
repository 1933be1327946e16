using System;

namespace PatrolWebApi.Dto.Location
{
    /// <summary>
    /// 轨迹.
    /// </summary>
    public class LocationRecordDto
    {

        public long Id { get; set; }

        /// <summary>
        /// 轨迹记录时间（设备时间）
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 轨迹点经度
        /// </summary>
        public decimal Longitude { get; set; }


        public decimal Latitude { get; set; }

        /// <summary>
        /// 速度.米/每秒.
        /// </summary>
        public double Speed { get; set; }


        /// <summary>
        /// 上传者ID
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 上传者名称，额外的冗余字段.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 巡更记录ID
        /// </summary>
        public long DutyId { get; set; }

        /// <summary>
        /// 路线名称，额外的冗余字段.
        /// </summary>
        public string RouteName { get; set; }

        /// <summary>
        /// 计划名称,额外的冗余字段.
        /// </summary>
        public string PlanName { get; set; }
    }
}
