namespace PatrolWebApi.Dto.Location
{
    public class LocationRecordCountDto
    {
        /// <summary>
        /// 上传者ID
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// 轨迹总量.
        /// </summary>
        public long RecordCount { get; set; }
    }
}
