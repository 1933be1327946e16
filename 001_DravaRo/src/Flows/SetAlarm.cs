using System;
using System.Linq;

namespace DravaRo.Flows
{
    /// <summary>
    /// 写入第 index 个闹铃时刻: index, hh, mm, ss
    /// </summary>
    public class SetAlarm : WriteFlow
    {
        public SetAlarm(int index, TimeSpan time) : base(2000, 2)
        {
            byte[] datas = new byte[] { (byte)index }.Concat(ByteConverter.GetBytesOfTime(time)).ToArray();
            this.Output = new DeviceOutput(WCommand.SET_ALARM, datas);
        }
    }
}
