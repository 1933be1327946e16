/*
 * Holds a multi-step read's outcome: it starts as SUCCESS, and Check passes only while Result
 * stays SUCCESS, ignoring any read length.
 */
namespace DravaRo
{
    /// <summary>
    /// SerialPortUtil 中多步读取的结果: 成功时 Value 为设备号或记录列表
    /// </summary>
    public class BundleFlow : WriteFlow
    {
        public object Value { get; set; }

        public BundleFlow() : base()
        {
            Result = TResult.SUCCESS;
        }

        public override bool Check(int readDataLength = -1)
        {
            return Result == TResult.SUCCESS;
        }
    }
}
