/*
 * Pairs one outgoing frame with its reply and the outcome of sending it, along with the reply
 * window and attempt count that the serial manager reads. Subclasses set Output in their
 * constructors and add properties that decode Input. Check then decides whether the reply can be
 * used, and ResultText turns the status into a message.
 */
using System;

namespace DravaRo
{
    public class WriteFlow
    {
        public DeviceOutput Output { get; set; }
        public DeviceInput Input { get; set; }
        public TResult Result { get; set; }
        public int WaitTime { get; set; }
        private int tryCount;
        /// <summary>
        /// Only 1 to 10 attempts are accepted; any other value throws, including when set from the
        /// constructors.
        /// </summary>
        public int TryCount { get {
                return tryCount;
            }
            set {
                if (value < 1 || value > 10)
                {
                    throw new Exception("请设置正确的发送次数");
                }
                tryCount = value;
            }
        }
        /// <summary>
        /// Intended for subclasses, which must set Output themselves before the flow is written.
        /// </summary>
        protected WriteFlow(int waitTime = 2000, int tryCount = 2) {
            WaitTime = waitTime;
            TryCount = tryCount;
        }
        public WriteFlow(DeviceOutput output, int waitTime = 2000,int tryCount = 3) {
            Output = output;
            WaitTime = waitTime;
            TryCount = tryCount;
        }
        /// <summary>
        /// 检查响应的结果是否符合要求
        /// </summary>
        /// <returns>true=可用,false=出现异常</returns>
        public virtual Boolean Check(int readDataLength = -1)
        {
            // A reply passes only if the send succeeded, its command name equals the sent one,
            // and, when a length is given, the payload has exactly that many bytes. Either
            // mismatch sets Result to WRONG, which later checks also see.
            if (TResult.SUCCESS != Result) {
                return false;
            }
            String outputCmd = Output.Command.ToString();
            String inputCmd = Input.Command.ToString();
            if (!outputCmd.Equals(inputCmd))
            {
                Result = TResult.WRONG;
                return false;
            }
            if (readDataLength != -1)
            {
                if (this.Input == null || this.Input.Data == null || readDataLength != this.Input.Data.Length) {
                    Result = TResult.WRONG;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Statuses without a case fall back to the same text as WRONG.
        /// </summary>
        public string ResultText{get{
                switch (this.Result)
                {
                    case TResult.WAKE_UP_FAILED:
                        return "巡检机未响应";
                    case TResult.PORT_INIT_ERROR:
                        return "USB口初始化失败";
                    case TResult.NO_DEVICE:
                        return "未找到巡检设备";
                    case TResult.NO_DEVICE_OR_OCCUPY:
                        return "没有巡检设备或设备USB口被占用";
                    case TResult.MULTI_DEVICE:
                        return "巡检设备不唯一";
                    case TResult.TIMEOUT:
                        return "通信超时";
                    case TResult.WRONG:
                        return "错误的响应数据";
                    case TResult.SUCCESS:
                        return "通信成功";
                }
                return "错误的响应数据";
            } }
    }
}
