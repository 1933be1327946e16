namespace DravaRo
{
    /// <summary>
    /// 与 GetPatrolCount 相同, 读取敲击记录数
    /// </summary>
    public class GetHitCount : GetPatrolCount
    {
        public GetHitCount()
        {
            this.Output = new DeviceOutput(WCommand.GET_HIT_COUNT, this.Output.Data);
        }
    }
}
