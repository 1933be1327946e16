/*
 * Hit-record read that reuses GetPatrolRecord's index data and time decoding, swapping only the
 * command.
 */
using System;

namespace DravaRo
{
    /// <summary>
    /// 与 GetPatrolRecord 相同的序号格式, 应答为 6 字节时间
    /// </summary>
    public class GetHitRecord : GetPatrolRecord
    {
        public GetHitRecord(int i) : base(i)
        {
            // Output.Data here is what the base constructor built from i, so the index bytes carry
            // over.
            this.Output = new DeviceOutput(WCommand.GET_HIT_RECORD, this.Output.Data);
        }

        public DateTime HitTime
        {
            get
            {
                return PatrolTime;
            }
        }
    }
}
