/*
 * Owns the serial link to the patrol device. It finds the device by probing every port with a wake
 * byte, keeps the ports that answer, and runs each request flow as send, wait for a parsable
 * reply, and retry. One shared instance holds the port list, the time of the last exchange and a
 * one-shot timer that closes all ports when it fires; starting a write arms that timer. Write
 * calls PrepareWrite, which probes when no port is listed and sends a wake-up after two idle
 * seconds, and then WriteToPort, which talks only to the first listed port.
 */
using Microsoft;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;

namespace DravaRo
{
    public class SerialPortManager
    {
        private const String LOG = "SerialPortManager";
        private static readonly object locker = new object();
        private static SerialPortManager instance = null;

        /// <summary>
        /// The close timer is created once here, and every later ResetCloseTimer call reuses it.
        /// </summary>
        private SerialPortManager()
        {
            InitClosePortTimer();
        } 
        /// <summary>
        /// The instance is created lazily. The second null check inside the lock keeps two threads
        /// from both creating one.
        /// </summary>
        public static SerialPortManager Instance
        {
            get {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new SerialPortManager();
                        }
                    }
                }
                return instance;
            }
        }

        List<ISerialPortStateChangedListener> Listeners { get; set; }
        /// <summary>
        /// The list is created on the first add. Listeners are called in the order they were added.
        /// </summary>
        public void AddListener(ISerialPortStateChangedListener lis)
        {
            if (Listeners == null)
            {
                Listeners = new List<ISerialPortStateChangedListener>();
            }
            Listeners.Add(lis);
        }
        public void RemoveListener(ISerialPortStateChangedListener lis)
        {
            if (Listeners == null)
            {
                return;
            }
            Listeners.Remove(lis);
        }

        private bool isWritting = false;
        public Boolean IsWritting
        {
            get { return isWritting; }
            // Listeners hear only real changes, so setting the same value twice notifies once.
            // Switching on arms the close timer for 10 s, while switching off leaves it running,
            // so the ports close about 10 s after a write starts unless PrepareWrite lengthens the
            // wait.
            private set
            {
                Boolean newState = isWritting != value;
                isWritting = value;
                if (newState)
                {
                    if (IsWritting)
                    {
                        ResetCloseTimer(10000);
                    }
                    if (Listeners != null)
                    {
                        foreach (var i in Listeners)
                        {
                            i.onPortWrittingStateChanged(value);
                        }
                    }
                }
            }
        }

        System.Timers.Timer ClosePortTimer { get; set; }

        /// <summary>
        /// Restarts the countdown from zero. A wait of 0 or less leaves the timer stopped.
        /// </summary>
        private void ResetCloseTimer(int waitMilliseconds = 10000)
        {
            ClosePortTimer.Stop();
            ClosePortTimer.Close();
            if (waitMilliseconds > 0)
            {
                ClosePortTimer.Interval = waitMilliseconds;
                ClosePortTimer.Start();
            }
        }
        private void InitClosePortTimer()
        {
            ClosePortTimer = new System.Timers.Timer();
            // With AutoReset off, the timer fires once per start.
            ClosePortTimer.AutoReset = false;
            ClosePortTimer.Elapsed += new System.Timers.ElapsedEventHandler(Timeout_event);
        }
        /// <summary>
        /// Runs on a timer thread and closes and forgets every port, so the next write has to probe
        /// again.
        /// </summary>
        private void Timeout_event(object source, System.Timers.ElapsedEventArgs e)
        {
            SerialPortDebug.w("Timer关闭串口");
            CloseDevicePort();
        }


        /// <summary>
        /// Set on each successful probe, send and wake-up. PrepareWrite compares it with the clock
        /// to decide whether the device needs waking.
        /// </summary>
        DateTime LastCommTime { get; set; }


        private const String CP210X_NAME = "CP210x";
        /// <summary>
        /// Extra milliseconds added to every flow's reply window. SetConnectTime keeps it between 0
        /// and 10000.
        /// </summary>
        private static int ConnectTime = 500;
        /// <summary>
        /// The width in bytes of record counts and indexes, set by GetPatrolCount.Count and read by
        /// GetPatrolRecord. It is static and shared by every request.
        /// </summary>
        public static int DeviceRecordCountByteLength { get; set; } = 2;
        /// <summary>
        /// Static and 0 until SetBaudRate is called; probing opens no port while it is 0.
        /// </summary>
        private static int BaudRate;
        List<SerialPort> Devices { get; set; }
        /// <summary>
        /// Closes every listed port and then empties the list. An exception from Close goes to the
        /// caller before the list is cleared.
        /// </summary>
        public void CloseDevicePort()
        {
            if (Devices == null)
            {
                return;
            }
            foreach (var i in Devices)
            {
                try
                {
                    i.Close();
                }
                catch (Exception)
                {
                    throw;
                }
            }
            Devices.Clear();
        }

        /// <summary>
        /// Probes every port name. For each, it opens the port at the stored baud rate and sends
        /// the wake byte up to five times, waiting up to 1 s (5 × 200 ms) each time for any input.
        /// It then reads for up to 2 s and keeps the port if a read chunk starts with the wake
        /// byte. Existing list entries are kept, because the list is not cleared first.
        /// </summary>
        public TResult InitObviRiaDevices()
        {
            TResult result = TResult.SUCCESS;
            if (Devices == null)
            {
                Devices = new List<SerialPort>();
            }
            String[] ss = SerialPort.GetPortNames();
            if (ss.Length == 0)
            {
                result = TResult.NO_DEVICE;
                return result;
            }
            foreach (var i in ss)
            {
                SerialPort port = null;
                try
                {
                    SerialPortDebug.w(LOG, "正在尝试连接到端口: " + i);
                    if (BaudRate == 0) 
                    {
                        // Throwing here sends an unset baud rate through the same catch as an open
                        // failure, so it reports NO_DEVICE_OR_OCCUPY.
                        throw new Exception("串口初始化失败:请先设置波特率");
                    }
                    port = new SerialPort(i, BaudRate, Parity.None, 8, StopBits.One);
                    port.Open();
                    for (int j = 1; j <= 5; j++) {
                        Boolean leave = false;
                        SerialPortDebug.w(LOG, "正在向该端口发送AA ");
                        port.Write(new Byte[] { DeviceInput.WAKE }, 0, 1);
                       
                        for (int k = 0; k< 5;k++) {
                            Thread.Sleep(200);
                            if (port.BytesToRead != 0)
                            {
                                leave = true;
                                break;
                            }
                        }
                        if (leave)
                        {
                            break;
                        }
                    }
                    DateTime start = DateTime.Now;
                    while (DateTime.Now.Subtract(start).TotalMilliseconds < 2000)
                    {
                        if (port.BytesToRead <= 0)
                        {
                            Thread.Sleep(10);
                            continue;
                        }
                        Byte[] bs = new Byte[port.BytesToRead];
                        port.Read(bs, 0, bs.Length);
                        // Only the first byte of each chunk is checked. Chunks starting with
                        // anything else are dropped, and reading goes on until the 2 s window
                        // ends.
                        if (bs.Length >= 1 && bs[0] == DeviceInput.WAKE)
                        {
                            Devices.Add(port);
                            LastCommTime = DateTime.Now;
                            SerialPortDebug.w(LOG, "添加了一个恒远巡更设备: 端口" + port.PortName);
                            break;
                        } else
                        {
                            continue;
                        }
                    }

                }
                catch (Exception e)
                {
                    SerialPortDebug.w(e.ToString());
                    // This status is kept even when another port answers, so one failing port
                    // alongside one found device still returns NO_DEVICE_OR_OCCUPY.
                    result = TResult.NO_DEVICE_OR_OCCUPY;
                }
                finally
                {
                    //未应答或出错的端口不保留, 关闭以释放
                    if (port != null && !Devices.Contains(port))
                    {
                        try
                        {
                            port.Close();
                        }
                        catch (Exception e)
                        {
                            SerialPortDebug.w(e.ToString());
                        }
                    }
                }
            }
            // The device count overrides the per-port status: none gives NO_DEVICE, and two or
            // more give MULTI_DEVICE while those ports stay open and listed.
            if (Devices.Count == 0)
            {
                result = TResult.NO_DEVICE;
            }
            if (Devices.Count >= 2)
            {
                result = TResult.MULTI_DEVICE;
            }

            return result;
        }
        /// <summary>
        /// Queries WMI for serial ports and returns the values of the given property that contain
        /// the constant's text. Any exception returns null rather than an empty array.
        /// </summary>
        public static String[] MulGetHardwareInfo(String propKey)
        {
            var strs = new List<string>();
            try
            {
                using (var searcher = new ManagementObjectSearcher("select * from Win32_SerialPort"))
                {
                    foreach (var hardInfo in searcher.Get())
                    {
                        if (Convert.ToString(hardInfo.Properties[propKey].Value).Contains(CP210X_NAME))
                        {
                            strs.Add(hardInfo.Properties[propKey].Value.ToString());
                        }
                    }
                }
                return strs.ToArray();
            }
            catch
            {
                return null;
            }
            finally
            {
                strs = null;
            }
        }
        /// <summary>
        /// Stores the rate for later probing and applies it to listed ports whose rate differs. The
        /// return value counts changes minus failures and is true only when that total is at least
        /// 1. So no ports, or ports already at that rate, return false even though the rate was
        /// stored; one change plus one failure gives 0 and false.
        /// </summary>
        public Boolean SetBaudRate(int baudRate)
        {
            int successCount = 0;
            BaudRate = baudRate;
            if (Devices != null)
            {
                foreach (var i in Devices)
                {
                    try
                    {
                        if (i.BaudRate != BaudRate)
                        {
                            i.BaudRate = BaudRate;
                            successCount += 1;
                        }
                    }
                    catch (Exception)
                    {
                        successCount -= 1;
                    }

                }
            }
            return successCount >= 1;
        }
        public DeviceLanguage DeviceLanguage
        {
            get; set;
        }

        public void SetConnectTime(int connectTimeMilsec)
        {
            // Both bounds are allowed, so 0 and 10000 are accepted.
            if (connectTimeMilsec < 0 || connectTimeMilsec > 10000)
            {
                throw new Exception("通信连接时间必须在0-10000毫秒直接");
            }
            ConnectTime = connectTimeMilsec;
        }


        /// <summary>
        /// Readies the link for one attempt and reports failures only through flow.Result.
        /// </summary>
        private void PrepareWrite(ref WriteFlow flow)
        {
            // The close timer defaults to 10 s, so a longer reply window pushes it out and keeps
            // the ports from closing mid-wait. For example, WaitTime 9000 plus ConnectTime 2000
            // sets 11000 ms.
            if (flow.WaitTime + ConnectTime > 10000)
            {
                ResetCloseTimer(flow.WaitTime + ConnectTime);
            }
            if (Devices == null || Devices.Count == 0)
            {
                TResult result = InitObviRiaDevices();
                if (result != TResult.SUCCESS)
                {
                    flow.Result = result;
                    return;
                }
            }
            // After more than 2 s of silence the device is woken first. This takes up to the wake
            // flow's 3 tries, each with a window of 2000 ms plus ConnectTime.
            if (DateTime.Now.Subtract(LastCommTime).TotalMilliseconds > 2000)
            {
                WriteFlow wakeFlow = new WakeUp();
                int i = 1;
                for (; i <= wakeFlow.TryCount; i++)//连续发送
                {
                    WriteToPort(ref wakeFlow);
                    if (wakeFlow.Check())
                    {
                        LastCommTime = DateTime.Now;
                        break;
                    } else
                    {
                        // WriteToPort drops a port that fails on send, so an empty list here means
                        // the only device was lost.
                        if (Devices.Count == 0)
                        {
                            flow.Result = TResult.NO_DEVICE;
                            return;
                        }
                        continue;
                    }
                }
                // The counter passes TryCount only when no attempt broke out, that is, when every
                // wake-up failed.
                if (i > wakeFlow.TryCount)
                {
                    SerialPortDebug.w(LOG, "AA唤醒失败!!!");
                    flow.Result = TResult.WAKE_UP_FAILED;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs a flow for up to TryCount attempts. Each attempt prepares the link, sends, and
        /// checks the reply without a length check, pausing 1 s after a failure. The writing flag
        /// stays raised for the whole run, which arms the close timer and makes
        /// SerialPortUtil.Write reject overlapping calls.
        /// </summary>
        public void Write(ref WriteFlow flow)
        {
            IsWritting = true;
            for (int i = 1; i <= flow.TryCount; i++)
            {
                PrepareWrite(ref flow);
                WriteToPort(ref flow);
                if (flow.Check())
                {
                    break;
                } else
                {
                    Thread.Sleep(1000);
                    continue;
                }
            }
            IsWritting = false;
        }
        /// <summary>
        /// Sends the frame on the first listed port only, then polls for a reply for WaitTime plus
        /// ConnectTime milliseconds. GetPatrolRecord's 500 ms with the default 500 gives 1 s.
        /// </summary>
        private void WriteToPort(ref WriteFlow writeFlow)
        {
            if (Devices.Count == 0)
            {
                SerialPortDebug.w(LOG, "当前没有巡检设备!");
                return;
            }
            SerialPort serialPort = null;
            try
            {
                serialPort = Devices[0];
                if (!serialPort.IsOpen)
                {
                    serialPort.Open();
                }
                Byte[] bytes2Send = writeFlow.Output.Source;
                serialPort.Write(bytes2Send, 0, bytes2Send.Length);
                LastCommTime = DateTime.Now;
                SerialPortDebug.w(LOG, "串口发送>>>>> " + ByteConverter.ByteToHexString(bytes2Send, " "));
            }
            catch (Exception)
            {
                SerialPortDebug.w(LOG, "串口发送数据时出现异常!!! ");
                // A port that fails to send is removed and closed. If it was the last one, the
                // next PrepareWrite probes again.
                Devices.Remove(serialPort);
                try
                {
                    serialPort.Close();
                }
                catch (Exception e)
                {
                    SerialPortDebug.w(e.ToString());
                }
                writeFlow.Result = TResult.PORT_INIT_ERROR;
                return;
            }
            //读取数据
            DateTime start = DateTime.Now;

            Byte[] bytes = new Byte[64];
            int alreadyRead = 0;
            while (DateTime.Now.Subtract(start).TotalMilliseconds < writeFlow.WaitTime + ConnectTime)
            {
                try
                {
                    var n = serialPort.BytesToRead;
                    if (n > 0)
                    {
                        // The buffer starts at 64 bytes and grows to fit: 60 bytes held plus 10
                        // arriving resize it to 70.
                        if (alreadyRead + n > bytes.Length)
                        {
                            Array.Resize(ref bytes, alreadyRead + n);
                        }
                        serialPort.Read(bytes, alreadyRead, n);
                        alreadyRead += n;
                        var source = new Byte[alreadyRead];
                        Array.Copy(bytes, source, alreadyRead);
                        //解析读取数据
                        DeviceInput input = DeviceInput.Init(source);
                        if (input != null)
                        {
                            writeFlow.Input = input;
                            writeFlow.Result = TResult.SUCCESS;
                            SerialPortDebug.w(LOG, "串口接收<<<<< " + ByteConverter.ByteToHexString(input.Source, " "));
                            return;
                        }

                    }
                } catch (Exception e)
                {
                    // A read error ends the wait early and is reported like a timeout or a partial
                    // reply.
                    SerialPortDebug.w(LOG, e);
                    break;
                }
            }
            // Bytes that never formed a frame give WRONG, and silence gives TIMEOUT.
            if (alreadyRead != 0)
            {
                writeFlow.Result = TResult.WRONG;
            }
            else
            {
                writeFlow.Result = TResult.TIMEOUT;
            }
            SerialPortDebug.w(LOG, "通信失败:" + writeFlow.Result);
        }
    }
}
