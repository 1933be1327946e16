/*
 * Stands in for the patrol server that the 005_PatrolWebApi invokers call. An HttpListener on 127.0.0.1
 * answers api/v1/... with HTTP 200 and the JSON envelope {"Status":n,"Message":s,"Content":x}
 * (1 ok, 0 no data, -1 failure with the reason in Message). All data lives in one JSON file that is
 * loaded at start (copied from seed/seed.json when missing) and saved after every request; attachment
 * files and the client package are kept in the "files" folder beside the data file.
 * The login ticket comes back in the request header AuthorizationTicket.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using PatrolModel.Account;
using PatrolModel.App;
using PatrolModel.Extension;
using PatrolModel.Notificaton;
using PatrolModel.Records;
using PatrolModel.Setting;

namespace PatrolServer
{
    /// <summary>存储的全部数据（数据文件的内容）</summary>
    public class Db
    {
        public long NextId = 1000;
        public List<Agent> Agents = new List<Agent>();
        public List<Station> Stations = new List<Station>();
        public List<User> Users = new List<User>();
        public List<Device> Devices = new List<Device>();
        public List<Event> Events = new List<Event>();
        public List<Place> Places = new List<Place>();
        public List<Route> Routes = new List<Route>();
        public List<RoutePlace> RoutePlaces = new List<RoutePlace>();
        public List<Plan> Plans = new List<Plan>();
        public List<Bulletin> Bulletins = new List<Bulletin>();
        public List<CardRecord> CardRecords = new List<CardRecord>();
        public List<PatrolRecord> PatrolRecords = new List<PatrolRecord>();
        public List<HitRecord> HitRecords = new List<HitRecord>();
        public List<Duty> Duties = new List<Duty>();
        public List<LocationRecord> LocationRecords = new List<LocationRecord>();
        public List<OperateLog> OperateLogs = new List<OperateLog>();
        public ClientVersion Version;
        public string VersionPackage;
    }

    public class ApiException : Exception
    {
        public ApiException(string message) : base(message) { }
    }

    /// <summary>一次请求</summary>
    public class Req
    {
        public string Verb, Resource, Sub, Body, Base;
        public NameValueCollection Q;
        public IAuthorizeUser Caller;
        public User User => Caller as User;
        public bool Has(string key) => !string.IsNullOrEmpty(Q[key]);
        public long L(string key) => long.TryParse(Q[key], out var v) ? v : throw new ApiException("参数错误: " + key);
        public bool B(string key) => bool.TryParse(Q[key]?.Trim(), out var v) && v;
        public DateTime D(string key, DateTime? absent = null) => absent != null && !Has(key) ? absent.Value : DateTime.TryParse(Q[key], CultureInfo.InvariantCulture, DateTimeStyles.None, out var v) ? v : throw new ApiException("参数错误: " + key);
        public T Json<T>() => JsonConvert.DeserializeObject<T>(Body ?? "", Server.Json) ?? throw new ApiException("参数不能为空");
    }

    public class Result
    {
        public int Status;
        public string Message;
        public object Content;
        public string File;
        public int Http = 200;
    }

    public partial class Server
    {
        /// <summary>与客户端相同的密码盐（原样使用）</summary>
        const string Salt = "{PASSWORD-SALT-PLACEHOLDER}";

        public static readonly JsonSerializerSettings Json = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        public Db Db;
        public string DataFile, FilesDir;
        HttpListener listener;
        readonly object sync = new object();
        Dictionary<string, Func<Req, Result>> handlers;

        public void Start(int port, string dataFile, string seedDir = null)
        {
            DataFile = Path.GetFullPath(dataFile);
            FilesDir = Path.Combine(Path.GetDirectoryName(DataFile), "files");
            seedDir = seedDir ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed");
            if (!File.Exists(DataFile))
                File.Copy(Path.Combine(seedDir, "seed.json"), DataFile);
            if (!Directory.Exists(FilesDir))
            {
                Directory.CreateDirectory(FilesDir);
                foreach (var f in Directory.GetFiles(Path.Combine(seedDir, "files")))
                    File.Copy(f, Path.Combine(FilesDir, Path.GetFileName(f)));
            }
            Db = JsonConvert.DeserializeObject<Db>(File.ReadAllText(DataFile), Json);
            handlers = new Dictionary<string, Func<Req, Result>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Users"] = Users, ["Agents"] = Agents, ["Stations"] = Stations, ["StationInfos"] = StationInfos,
                ["Version"] = Version, ["Bulletins"] = Bulletins, ["Places"] = Places, ["Routes"] = Routes,
                ["Plans"] = Plans, ["ScheduleWeeklies"] = Schedules, ["ScheduleMonthlies"] = Schedules,
                ["Devices"] = Devices, ["Events"] = Events, ["Rfids"] = Rfids, ["HitRecords"] = HitRecords,
                ["CardRecords"] = CardRecords, ["PatrolRecords"] = PatrolRecords, ["Duties"] = Duties,
                ["Admins"] = Admins, ["CountInfos"] = CountInfos, ["LocationRecords"] = LocationRecords,
                ["OperateLogs"] = OperateLogs,
            };
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener?.Stop();
            listener?.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var watch = Stopwatch.StartNew();
            var rq = ctx.Request;
            Req r = null;
            Result result;
            lock (sync)
            {
                try
                {
                    r = Parse(rq);
                    baseUrl = r.Base;
                    result = Dispatch(r);
                }
                catch (Exception e)
                {
                    result = Fail(e is ApiException ? e.Message : "服务器错误: " + e.Message);
                }
                if (r?.Caller != null)
                    Log(r, rq, watch);
                var tmp = DataFile + ".tmp";
                File.WriteAllText(tmp, JsonConvert.SerializeObject(Db, Formatting.Indented, Json));
                File.Copy(tmp, DataFile, true);
                File.Delete(tmp);
            }
            try { Write(ctx.Response, result); }
            catch (Exception) { }
        }

        Req Parse(HttpListenerRequest rq)
        {
            var seg = rq.Url.AbsolutePath.Trim('/').Split('/');
            var at = seg.Length > 2 && seg[0] == "api" ? 2 : 0;
            var r = new Req
            {
                Verb = rq.HttpMethod.ToUpperInvariant(),
                Q = HttpUtility.ParseQueryString(rq.Url.Query, Encoding.UTF8),
                Base = rq.Url.GetLeftPart(UriPartial.Authority) + "/",
                Resource = seg[at],
                Sub = seg.Length > at + 1 ? seg[at + 1] : null,
            };
            using (var reader = new StreamReader(rq.InputStream, Encoding.UTF8))
                r.Body = reader.ReadToEnd();
            var ticket = rq.Headers["AuthorizationTicket"];
            if (!string.IsNullOrEmpty(ticket))
                r.Caller = (IAuthorizeUser)Db.Users.Find(u => u.AuthorizeTicket == ticket) ?? Db.Agents.Find(a => a.AuthorizeTicket == ticket);
            return r;
        }

        Result Dispatch(Req r)
        {
            if (r.Resource.Equals("files", StringComparison.OrdinalIgnoreCase))
                return FileOf(Path.GetFileName(r.Sub ?? ""));
            if (!handlers.TryGetValue(r.Resource, out var handler))
                throw new ApiException("未知的接口: " + r.Resource);
            var anonymous = Is(r.Resource, "Version") || (r.Verb == "GET" && r.Q["code"] != null && (Is(r.Resource, "Users") || Is(r.Resource, "Agents")));
            if (r.Caller == null && !anonymous)
                throw new ApiException("未登录或登录已失效,请重新登录");
            if (r.Verb == "DELETE" && "init".Equals(r.Sub, StringComparison.OrdinalIgnoreCase))
            {
                var id = r.L("stationId");
                Scope(r, id, false);
                if (!Inits().TryGetValue(r.Resource, out var init))
                    throw new ApiException("该数据不支持初始化");
                init(id);
                return Ok(null, "初始化成功");
            }
            return handler(r);
        }

        static readonly Dictionary<string, string> Operates = new Dictionary<string, string> { ["GET"] = "查询", ["POST"] = "新增", ["PUT"] = "修改", ["DELETE"] = "删除" };

        /// <summary>记录操作日志：操作员来自登录凭证</summary>
        void Log(Req r, HttpListenerRequest rq, Stopwatch watch)
        {
            var param = HttpUtility.UrlDecode(rq.Url.Query.TrimStart('?')) + (string.IsNullOrEmpty(r.Body) ? "" : " " + r.Body);
            param = Regex.Replace(param, "(password\\w*\"?\\s*[=:]\\s*\"?)[^&\",]*", "$1***", RegexOptions.IgnoreCase);
            Db.OperateLogs.Add(new OperateLog
            {
                Id = NewId(),
                StationId = r.User?.StationId ?? 0,
                OperatorType = r.Caller.UserType.ToString(),
                OperatorId = r.Caller.Id,
                OperatorName = r.Caller.Name,
                OperateTime = DateTime.Now,
                Operate = Operates.TryGetValue(r.Verb, out var op) ? op : r.Verb,
                Resource = r.Resource,
                Detail = r.Verb + " " + r.Resource + (r.Sub == null ? "" : "/" + r.Sub),
                Url = rq.Url.AbsolutePath,
                UserAgent = rq.UserAgent,
                Ip = rq.RemoteEndPoint?.Address.ToString(),
                Param = param.Length > 1000 ? param.Substring(0, 1000) : param,
                CostTime = watch.Elapsed.TotalMilliseconds,
            });
        }

        void Write(HttpListenerResponse resp, Result result)
        {
            resp.StatusCode = result.Http;
            if (result.File != null)
            {
                resp.ContentType = "application/octet-stream";
                resp.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(result.File) + "\"");
                using (var fs = File.OpenRead(result.File))
                {
                    resp.ContentLength64 = fs.Length;
                    fs.CopyTo(resp.OutputStream);
                }
            }
            else
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { result.Status, result.Message, result.Content }, Json));
                resp.ContentType = "application/json; charset=utf-8";
                resp.ContentLength64 = bytes.Length;
                resp.OutputStream.Write(bytes, 0, bytes.Length);
            }
            resp.Close();
        }

        Result FileOf(string name)
        {
            var path = Path.Combine(FilesDir, name);
            if (name == "" || !File.Exists(path))
                return new Result { Status = -1, Message = "文件不存在", Http = 404 };
            return new Result { Status = 1, File = path };
        }

        #region helpers
        static Result Ok(object content, string message = "成功") => new Result { Status = 1, Message = message, Content = content };

        static Result Fail(string message, object content = null) => new Result { Status = -1, Message = message, Content = content };

        static Result List<T>(IEnumerable<T> items)
        {
            var list = items.ToList();
            return list.Count > 0 ? Ok(list) : new Result { Status = 0, Message = "没有符合查询条件的数据", Content = list };
        }

        static void Check(bool valid, string error)
        {
            if (!valid) throw new ApiException(error);
        }

        static T Copy<T>(T x) where T : class => x == null ? null : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(x, Json), Json);

        long NewId() => ++Db.NextId;

        static DateTime Now => DateTime.Now;

        static bool Is(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        #endregion
    }
}
