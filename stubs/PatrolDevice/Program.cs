// Stands in for the patrol reader: the guard-tour device that 001_DravaRo talks to over a serial port.
// run.sh starts it on one end of a pseudo-terminal pair made by socat; the other end is /dev/ttyUSB0.
// It keeps the device id, clock, patrol and hit records (seeded from device.txt), workers, routes, places
// and alarms in memory and computes every answer from them. Requests and answers are framed
// EB | command | length | data | sum of the bytes before it; an answer carries the RCommand named like the
// request's WCommand; the wake-up byte AA is answered with AA. A malformed request gets no answer.
// Byte layouts (decoded here on their own, as DravaRo's ByteConverter writes them): time YY MM DD hh mm ss
// (year 2000 + YY), card 5 bytes, worker name 16 and place name 32 bytes of GB2312 padded with 0x00.
// Usage: PatrolDevice <pty> <seed file> <state dir>. After every request it writes <state dir>/state.txt;
// it answers GET_SINGLE_READ only while the file <state dir>/card holds the card held to the reader.
using DravaRo;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PatrolDevice
{
    class Program
    {
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        static readonly Encoding Gb = Encoding.GetEncoding(936);
        static string stateDir;
        static byte[] id;
        static TimeSpan clockOffset = TimeSpan.Zero;
        static readonly List<Tuple<DateTime, string>> patrols = new List<Tuple<DateTime, string>>();
        static readonly List<DateTime> hits = new List<DateTime>();
        static int workerCount, routeCount;
        static readonly SortedDictionary<int, string> workers = new SortedDictionary<int, string>();
        static readonly SortedDictionary<int, int> placeCounts = new SortedDictionary<int, int>();
        static readonly SortedDictionary<int, string> places = new SortedDictionary<int, string>();
        static readonly SortedDictionary<int, TimeSpan> alarms = new SortedDictionary<int, TimeSpan>();

        static void Main(string[] args)
        {
            foreach (var line in File.ReadAllLines(args[1]).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var p = line.Split(' ');
                if (p[0] == "id") id = Card(p[1]);
                if (p[0] == "patrol") patrols.Add(Tuple.Create(Parse(p[1] + " " + p[2]), p[3]));
                if (p[0] == "hit") hits.Add(Parse(p[1] + " " + p[2]));
            }
            stateDir = args[2];
            using (var port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                WriteState();
                var buf = new List<byte>();
                var chunk = new byte[256];
                int n;
                while ((n = port.Read(chunk, 0, chunk.Length)) > 0)
                {
                    buf.AddRange(chunk.Take(n));
                    while (buf.Count > 0)
                    {
                        if (buf[0] == 0xAA) { Send(port, new byte[] { 0xAA }); buf.RemoveAt(0); continue; }
                        if (buf[0] != 0xEB) { buf.RemoveAt(0); continue; }
                        if (buf.Count < 3 || buf.Count < buf[2] + 4) break;
                        var frame = buf.Take(buf[2] + 4).ToArray();
                        buf.RemoveRange(0, frame.Length);
                        if ((byte)frame.Take(frame.Length - 1).Sum(b => b) != frame[frame.Length - 1]) continue;
                        var cmd = (WCommand)frame[1];
                        byte[] answer;
                        try { answer = Answer(cmd, frame.Skip(3).Take(frame[2]).ToArray()); }
                        catch (Exception) { answer = null; }
                        WriteState();
                        if (answer == null) continue;
                        var rcmd = (RCommand)Enum.Parse(typeof(RCommand), cmd.ToString());
                        var head = new byte[] { 0xEB, (byte)rcmd, (byte)answer.Length }.Concat(answer).ToList();
                        head.Add((byte)head.Sum(b => b));
                        Send(port, head.ToArray());
                    }
                }
            }
        }

        static byte[] Answer(WCommand cmd, byte[] d)
        {
            var done = new byte[0];
            switch (cmd)
            {
                case WCommand.GET_DEVICE_ID: return id;
                case WCommand.GET_PATROL_COUNT: return Count(patrols.Count);
                case WCommand.GET_PATROL_RECORD:
                    var p = patrols[Index(d)];
                    return Time(p.Item1).Concat(Card(p.Item2)).ToArray();
                case WCommand.CLEAR_PATROL_RECORD: patrols.Clear(); return done;
                case WCommand.GET_HIT_COUNT: return Count(hits.Count);
                case WCommand.GET_HIT_RECORD: return Time(hits[Index(d)]);
                case WCommand.CLEAR_HIT_RECORD: hits.Clear(); return done;
                case WCommand.GET_DEVICE_TIME: return Time(DateTime.Now + clockOffset);
                case WCommand.SET_DEVICE_TIME:
                    clockOffset = new DateTime(2000 + d[0], d[1], d[2], d[3], d[4], d[5]) - DateTime.Now;
                    return done;
                case WCommand.GET_SINGLE_READ:
                    var held = Path.Combine(stateDir, "card");
                    return File.Exists(held) ? Card(File.ReadAllText(held).Trim()) : null;
                case WCommand.CLEAR_WORKER_INFO: workerCount = 0; workers.Clear(); return done;
                case WCommand.SET_WORKER_COUNT: workerCount = d[0]; return done;
                case WCommand.SET_WORKER_INFO:
                    if (d.Length != 22 || d[0] >= workerCount) return null;
                    workers[d[0]] = Hex(d, 1) + " " + Name(d, 6, 16);
                    return done;
                case WCommand.CLEAR_PLACE_INFO: routeCount = 0; placeCounts.Clear(); places.Clear(); return done;
                case WCommand.SET_ROUTE_COUNT: routeCount = d[0]; return done;
                case WCommand.SET_PLACE_COUNT:
                    if (d[0] >= routeCount) return null;
                    placeCounts[d[0]] = d[1];
                    return done;
                case WCommand.SET_PLACE_INFO:
                    if (d.Length != 39 || !placeCounts.TryGetValue(d[0], out int count) || d[1] >= count) return null;
                    places[d[0] * 256 + d[1]] = Hex(d, 2) + " " + Name(d, 7, 32);
                    return done;
                case WCommand.CLEAR_ALARM: alarms.Clear(); return done;
                case WCommand.SET_ALARM: alarms[d[0]] = new TimeSpan(d[1], d[2], d[3]); return done;
                case WCommand.TEST_LED:
                case WCommand.TEST_BUZZER: return done;
                default: return null;
            }
        }

        static void WriteState()
        {
            var s = new StringBuilder();
            s.AppendLine("id " + Hex(id, 0));
            s.AppendLine("clock " + (DateTime.Now + clockOffset).ToString(TimeFormat));
            patrols.ForEach(p => s.AppendLine("patrol " + p.Item1.ToString(TimeFormat) + " " + p.Item2));
            hits.ForEach(h => s.AppendLine("hit " + h.ToString(TimeFormat)));
            s.AppendLine("workers " + workerCount);
            foreach (var w in workers) s.AppendLine("worker " + w.Key + " " + w.Value);
            s.AppendLine("routes " + routeCount);
            foreach (var c in placeCounts) s.AppendLine("places " + c.Key + " " + c.Value);
            foreach (var p in places) s.AppendLine("place " + p.Key / 256 + " " + p.Key % 256 + " " + p.Value);
            foreach (var a in alarms) s.AppendLine("alarm " + a.Key + " " + a.Value);
            File.WriteAllText(Path.Combine(stateDir, "state.txt"), s.ToString());
        }

        static void Send(FileStream port, byte[] bs)
        {
            port.Write(bs, 0, bs.Length);
            port.Flush();
        }

        static DateTime Parse(string s) => DateTime.ParseExact(s, TimeFormat, CultureInfo.InvariantCulture);
        static byte[] Count(int n) => new byte[] { (byte)(n / 256), (byte)(n % 256) };
        static int Index(byte[] d) => d.Take(d.Length - 1).Aggregate(0, (a, b) => a * 256 + b);
        static byte[] Time(DateTime t) => new byte[] { (byte)(t.Year - 2000), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second };
        static byte[] Card(string hex) => Enumerable.Range(0, 5).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        static string Hex(byte[] d, int offset) => string.Concat(d.Skip(offset).Take(5).Select(b => b.ToString("X2")));
        static string Name(byte[] d, int offset, int length) => Gb.GetString(d, offset, length).TrimEnd('\0');
    }
}
