/*
 * Drives the client's device commands through SerialPortUtil and SerialPortManager against a
 * serial reader found under /dev/ttyUSB*. Each effect is checked by reading state.txt in the
 * directory named by PATROL_DEVICE_DIR, whose lines begin with a key such as id, patrol, hit,
 * worker or place. DeviceFactAttribute skips every test when that variable or device is absent.
 * The constructor sets the baud rate and Dispose closes the device port, so each test opens the
 * port afresh. The patrol-record test also logs in through ServerTestBase and uploads what it
 * read, then checks the places, employee and route the server assigns.
 */
using DravaRo;
using DravaRo.Flows;
using PatrolModel.Extention;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

namespace PatrolTests
{
    /// <summary>Runs only beside the patrol reader stand-in (stubs/PatrolDevice/run.sh); skipped elsewhere.</summary>
    public sealed class DeviceFactAttribute : FactAttribute
    {
        /// <summary>
        /// xUnit builds this attribute for each test method, so setting Skip here marks the test
        /// skipped before DeviceTests is ever constructed.
        /// </summary>
        public DeviceFactAttribute()
        {
            // Dir comes from the environment; if no ttyUSB entry exists under /dev, there is no
            // reader to talk to.
            if (DeviceTests.Dir == null || !Directory.Exists("/dev") || !Directory.GetFiles("/dev", "ttyUSB*").Any())
            {
                Skip = "no patrol reader stand-in: run through stubs/PatrolDevice/run.sh";
            }
        }
    }

    /// <summary>The client's device jobs through SerialPortUtil and SerialPortManager, against the stand-in (and the server stand-in for the upload).</summary>
    public class DeviceTests : ServerTestBase
    {
        /// <summary>
        /// Null when PATROL_DEVICE_DIR is unset, which DeviceFactAttribute treats as a reason to
        /// skip.
        /// </summary>
        public static readonly string Dir = Environment.GetEnvironmentVariable("PATROL_DEVICE_DIR");
        /// <summary>
        /// Matches the time text in state.txt, so records can be compared with its lines as plain
        /// strings.
        /// </summary>
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        public DeviceTests()
        {
            // SerialPortManager.Instance is one shared object, so each test sets 9600 baud on it
            // before any command.
            SerialPortManager.Instance.SetBaudRate(9600);
        }

        public override void Dispose()
        {
            // Closing the port in Dispose frees it before the next test opens it; base.Dispose
            // then does the ServerTestBase cleanup.
            SerialPortManager.Instance.CloseDevicePort();
            base.Dispose();
        }

        static WriteFlow Run(WriteFlow flow)
        {
            // Blocks on the task; if the task faults, .Result throws an AggregateException that
            // fails the test.
            return SerialPortUtil.Write(flow).Result;
        }

        static List<string> State(string key)
        {
            // The file is read anew on each call, so it reflects the reader after the last
            // command; the trailing space keeps State("place") from also matching "places 0 2"
            // lines.
            return File.ReadAllLines(Path.Combine(Dir, "state.txt")).Where(l => l.StartsWith(key + " ")).ToList();
        }

        /// <summary>
        /// The first id line with its three-character "id " prefix removed.
        /// </summary>
        static string Id => State("id")[0].Substring(3);

        /// <summary>
        /// POSIX readlink returns the number of bytes written, or -1 on failure, and adds no
        /// terminating zero.
        /// </summary>
        [DllImport("libc")]
        static extern int readlink(string path, byte[] buf, int size);

        /// <summary>The target of a symbolic link (a /dev name, or an open descriptor in /proc/self/fd), null if none.</summary>
        static string Link(string path)
        {
            var buf = new byte[256];
            int n = readlink(path, buf, buf.Length);
            // Only the first n bytes are decoded because readlink leaves no terminator; a target
            // longer than 256 bytes is cut short.
            return n > 0 ? Encoding.UTF8.GetString(buf, 0, n) : null;
        }

        [DeviceFact]
        public void ReadDeviceId()
        {
            var flow = Run(new GetDeviceID());
            Assert.True(flow.Check(5));
            Assert.Equal(Id, (flow as GetDeviceID).DeviceID);
        }

        [DeviceFact]
        public void ReadPatrolRecords_UploadThenClear()
        {
            var expected = State("patrol");
            Assert.NotEmpty(expected);
            int count = -1;
            // The callback receives the number of records read; count starts at -1, so the later
            // assert also proves the callback ran.
            var result = SerialPortUtil.GetAllCardRecords(n => count = n).Result;
            Assert.True(result.Check(-1));
            var records = (List<DeviceCardRecord>)result.Value;
            Assert.Equal(expected.Count, count);
            // Each record is formatted like its state.txt line, so both contents and order must
            // match line for line.
            Assert.Equal(expected, records.Select(r => "patrol " + r.Time.ToString(TimeFormat) + " " + r.Card));
            Assert.All(records, r => Assert.Equal(Id, r.Device));

            // The reader is a device of the seed's station 东区一队: its records upload there as patrol records.
            LogIn("yidui", "123456");
            var invoker = new CardRecordInvoker();
            // The server has to accept this device id for the logged-in account before the upload
            // is tried.
            Assert.True(invoker.CanPostDeviceRecord(Id).IsSuccessful);
            // Each device record is turned into a USB RFID card record; the response Content lists
            // the saved records in the order sent, as the place-name assert relies on.
            var uploaded = invoker.PostUsbRecords(records.Select(r => CardRecordExtension.CreateUsbRfidRecord(r.Time, r.Card, r.Device)).ToList()).Content;
            Assert.Equal(new[] { "大门", "仓库", "机房" }, uploaded.Select(r => r.PlaceName));
            Assert.All(uploaded, r => Assert.Equal(("张三", "一号线路"), (r.EmployeeName, r.RouteName)));

            Assert.True(Run(new ClearPatrolRecord()).Check(-1));
            // After the clear command, state.txt holds no patrol lines.
            Assert.Empty(State("patrol"));
            // No records: the reading still succeeds, with an empty list.
            result = SerialPortUtil.GetAllCardRecords().Result;
            Assert.True(result.Check(-1));
            Assert.Empty((List<DeviceCardRecord>)result.Value);
        }

        [DeviceFact]
        public void ReadHitRecordsThenClear()
        {
            var expected = State("hit");
            Assert.NotEmpty(expected);
            var result = SerialPortUtil.GetAllHitRecords().Result;
            Assert.True(result.Check());
            var records = (List<DeviceHitRecord>)result.Value;
            // Hit records carry only a time, so the comparison line has no card part.
            Assert.Equal(expected, records.Select(r => "hit " + r.Time.ToString(TimeFormat)));
            Assert.All(records, r => Assert.Equal(Id, r.Device));

            Assert.True(Run(new ClearHitRecord()).Check());
            result = SerialPortUtil.GetAllHitRecords().Result;
            Assert.True(result.Check());
            Assert.Empty((List<DeviceHitRecord>)result.Value);
        }

        [DeviceFact]
        public void SendWorkers()
        {
            // Clearing first makes the counts start from empty whatever an earlier run left on the
            // reader.
            Assert.True(Run(new ClearWorkerInfo()).Check());
            Assert.True(Run(new SetWorkerCount(2)).Check());
            Assert.True(Run(new SetWorkerInfo(0, "00000000B1", "张三")).Check());
            Assert.True(Run(new SetWorkerInfo(1, "0000000000", "Li Si")).Check());
            Assert.Equal(new[] { "workers 2" }, State("workers"));
            // Each worker is stored by index with its card and name as sent, non-ASCII names
            // included.
            Assert.Equal(new[] { "worker 0 00000000B1 张三", "worker 1 0000000000 Li Si" }, State("worker"));

            // Clearing empties the reader's list.
            Assert.True(Run(new ClearWorkerInfo()).Check());
            Assert.Equal(new[] { "workers 0" }, State("workers"));
            Assert.Empty(State("worker"));
        }

        [DeviceFact]
        public void SendRoutesAndPlaces()
        {
            // The order is the route count, then each route's place count, then each place by
            // route index and place index.
            Assert.True(Run(new ClearPlaceInfo()).Check());
            Assert.True(Run(new SetRouteCount(2)).Check());
            Assert.True(Run(new SetPlaceCount(0, 2)).Check());
            Assert.True(Run(new SetPlaceCount(1, 1)).Check());
            Assert.True(Run(new SetPlaceInfo(0, 0, "00000000C1", "东门")).Check());
            Assert.True(Run(new SetPlaceInfo(0, 1, "00000000c2", "二号楼B座")).Check());
            Assert.True(Run(new SetPlaceInfo(1, 0, "00000000C3", "一二三四五六七八九十一二三四五六七")).Check());
            Assert.Equal(new[] { "routes 2" }, State("routes"));
            Assert.Equal(new[] { "places 0 2", "places 1 1" }, State("places"));
            // Cards are sent as written (read back upper case); a name is cut to its 32 bytes at a whole character.
            Assert.Equal(new[] { "place 0 0 00000000C1 东门", "place 0 1 00000000C2 二号楼B座", "place 1 0 00000000C3 一二三四五六七八九十一二三四五六" },
                State("place"));
        }

        [DeviceFact]
        public void DeviceTestAndAlarms()
        {
            var time = new DateTime(2030, 1, 2, 3, 4, 5);
            Assert.True(Run(new SetDeviceTime(time)).Check(-1));
            var read = Run(new GetDeviceTime());
            Assert.True(read.Check(6));
            // Allows up to five seconds of clock movement between setting the time and reading it
            // back.
            Assert.InRange(((GetDeviceTime)read).DeviceTime, time, time.AddSeconds(5));
            Assert.True(Run(new TestLed()).Check());
            Assert.True(Run(new TestBuzzer()).Check());

            Assert.True(Run(new ClearAlarm()).Check());
            Assert.True(Run(new SetAlarm(0, new TimeSpan(8, 30, 0))).Check());
            Assert.True(Run(new SetAlarm(1, new TimeSpan(20, 0, 15))).Check());
            // Each alarm is kept by index with its time of day as HH:mm:ss.
            Assert.Equal(new[] { "alarm 0 08:30:00", "alarm 1 20:00:15" }, State("alarm"));
        }

        [DeviceFact]
        public void SingleReadTimesOutWithoutCard()
        {
            // While this file exists its text is the card the reader reports; deleting it means no
            // card is present.
            var card = Path.Combine(Dir, "card");
            File.WriteAllText(card, "00000000D4");
            var flow = Run(new GetSingleRead());
            Assert.True(flow.Check(-1));
            Assert.Equal("00000000D4", (flow as GetSingleRead).Card);

            // The reader stays silent while no card is held to it.
            File.Delete(card);
            flow = Run(new GetSingleRead());
            Assert.False(flow.Check(-1));
            // A timeout sets Result to TIMEOUT and ResultText to the matching text.
            Assert.Equal(TResult.TIMEOUT, flow.Result);
            Assert.Equal("通信超时", flow.ResultText);
        }

        [DeviceFact]
        public void SilentPortIsClosedAfterProbe()
        {
            // A second serial port whose device does not answer the probe: the reader is found, the other port let go.
            var other = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=/dev/ttyUSB1 pty,raw,echo=0") { UseShellExecute = false });
            try
            {
                // Waits up to five seconds for socat to create the link before the probe can see
                // the port.
                Assert.True(SpinWait.SpinUntil(() => Link("/dev/ttyUSB1") != null, 5000));
                Assert.True(Run(new GetDeviceID()).Check(5));
                var pty = Link("/dev/ttyUSB1");
                // Each entry in /proc/self/fd links to what that descriptor holds open, so the pty
                // missing from them means the process no longer holds that port open.
                Assert.DoesNotContain(pty, Directory.GetFiles("/proc/self/fd").Select(Link));
            }
            finally
            {
                // The process is killed and waited for, then the link is deleted so a later run
                // can create /dev/ttyUSB1 again.
                other.Kill();
                other.WaitForExit();
                File.Delete("/dev/ttyUSB1");
            }
        }
    }
}
