/*
 * Offers task-based entry points over the shared serial manager. Write runs one flow on a
 * background task, and the helpers chain flows to read the device ID or to download every stored
 * patrol or hit record. The download helpers fetch the count, then the device ID, then each record
 * by index. They await each step so that only one flow uses the port at a time, and they report
 * progress and errors through optional callbacks. Results come back in a BundleFlow holding a
 * status and a value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravaRo
{
    public class SerialPortUtil
    {
        /// <summary>
        /// Rejects a new flow while the manager is still writing instead of queueing it. The
        /// manager clears its flag before the task returns the flow, so an awaited call frees the
        /// port for the next one.
        /// </summary>
        public static Task<WriteFlow> Write(WriteFlow flow)
        {
            if (SerialPortManager.Instance.IsWritting)
            {
                throw new Exception("串口正在输出,请稍等");
            }
            return Task.Factory.StartNew(()=>{
                SerialPortManager.Instance.Write(ref flow);
                return flow;
            });
        }
        public async static Task<BundleFlow> GetDeviceID()
        {
            BundleFlow result = new BundleFlow();
            WriteFlow f2 = await SerialPortUtil.Write(new GetDeviceID());
            // The ID reply must carry exactly 5 data bytes; otherwise the flow's status is passed
            // back with no value.
            if (f2.Check(5))
            {
                result.Value = (f2 as GetDeviceID).DeviceID;
            }
            else
            {
                result.Result = f2.Result;
                return result;
            }
            return result;
            
        }

        public static async Task<BundleFlow> GetAllCardRecords(Action<int> GetCountAction = null, Action<int> ProgressAction = null, Action<String> OnError = null)
        {
            BundleFlow result = new BundleFlow();
            // The count request must come first, because reading Count fixes the index width that
            // each GetPatrolRecord constructor uses.
            WriteFlow flow = await Write(new GetPatrolCount());
            if (!flow.Check())
            {
                result.Result = flow.Result;
                return result;
            }
            List<DeviceCardRecord> list = new List<DeviceCardRecord>();
            // Value is set before the loop, so a run that stops on an error still returns the
            // records read so far.
            result.Value = list;

            int count = (flow as GetPatrolCount).Count;
            if (GetCountAction!=null)
            {
                GetCountAction(count);
            }
            // A count of 0 returns the empty list without touching Result or asking for the device
            // ID.
            if (count == 0)
            {
                return result;
            }
            WriteFlow f2 = await SerialPortUtil.Write(new GetDeviceID());
            if (!f2.Check(5))
            {
                result.Result = f2.Result;
                return result;
            }
            String device = (f2 as GetDeviceID).DeviceID;
            // Records are fetched one per flow for indexes 0 to count-1. For 3 records,
            // ProgressAction receives 1, 2 and 3.
            for (int i = 0; i < count; i++)
            {
                WriteFlow f = await Write(new GetPatrolRecord(i));
                if (!f.Check())
                {
                    // The first failed record ends the download. OnError receives a fixed message,
                    // and Result holds the failure status.
                    result.Result = f.Result;
                    if (OnError != null) {
                        SerialPortDebug.w("OnError");
                        OnError("获取巡检数据时出错,请重试");
                    }

                    return result;
                }
                if (ProgressAction!=null)
                {
                    ProgressAction(i+1);
                }
                GetPatrolRecord patrol = f as GetPatrolRecord;
                DeviceCardRecord record = new DeviceCardRecord() {
                    Device = device,
                    Card = patrol.Card,
                    Time = patrol.PatrolTime
                };
                list.Add(record);
            }
            result.Result = TResult.SUCCESS;
            result.Value = list;
            return result;
        }

        /// <summary>
        /// Follows the same sequence as GetAllCardRecords using the hit count and hit record flows.
        /// Each hit record carries only the device ID and the time.
        /// </summary>
        public static async Task<BundleFlow> GetAllHitRecords(Action<int> GetCountAction = null, Action<int> ProgressAction = null, Action<String> OnError = null)
        {
            BundleFlow result = new BundleFlow();
            WriteFlow flow = await Write(new GetHitCount());
            if (!flow.Check())
            {
                result.Result = flow.Result;
                return result;
            }
            List<DeviceHitRecord> list = new List<DeviceHitRecord>();
            result.Value = list;

            int count = (flow as GetHitCount).Count;
            if (GetCountAction!=null)
            {
                GetCountAction(count);
            }
            if (count == 0)
            {
                return result;
            }
            WriteFlow f2 = await SerialPortUtil.Write(new GetDeviceID());
            if (!f2.Check(5))
            {
                result.Result = f2.Result;
                return result;
            }
            String device = (f2 as GetDeviceID).DeviceID;
            for (int i = 0; i < count; i++)
            {
                WriteFlow f = await Write(new GetHitRecord(i));
                if (!f.Check())
                {
                    result.Result = f.Result;
                    if (OnError != null) {
                        SerialPortDebug.w("OnError");
                        OnError("获取敲击数据时出错,请重试");
                    }

                    return result;
                }
                if (ProgressAction!=null)
                {
                    ProgressAction(i+1);
                }
                GetHitRecord hit = f as GetHitRecord;
                DeviceHitRecord record = new DeviceHitRecord()
                {
                    Device = device,
                    Time = hit.HitTime
                };
                list.Add(record);
            }
            result.Result = TResult.SUCCESS;
            result.Value = list;
            return result;
        }
    }
}
