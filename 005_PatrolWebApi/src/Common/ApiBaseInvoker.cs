/*
 * Sends the REST calls for one resource type T and turns every reply into an ApiResponse. A
 * derived invoker names its path in API_URI, GetUri, DateQuery and StationQuery build relative
 * paths with encoded query strings, and the public Get, Post, Put, Delete and Init methods send
 * them through PatrolHttpClient. ParseHttpResponse then blocks on each request and reads the JSON
 * envelope. TicketHandler adds the current ticket to every request at send time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PatrolWebApi
{
    /// <summary>
    /// 接口调用基类. 路径均相对于 ApiConstant.SERVER_ADDRESS.
    /// 初始化(清空机构数据): DELETE {API_URI}/init?stationId=N.
    /// </summary>
    public abstract class ApiBaseInvoker<T> where T : class
    {
        public const string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        public abstract string API_URI { get; }

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so
        /// ApiBaseInvoker&lt;Device&gt; and ApiBaseInvoker&lt;Event&gt; each keep their own client.
        /// The lock makes the check-and-rebuild below atomic when several threads read the property
        /// at once.
        /// </summary>
        private static readonly object ClientLock = new object();
        private static HttpClient _client;
        private static string _clientAddress;

        /// <summary>
        /// 共用的 HttpClient, 服务器地址改变时重建.
        /// </summary>
        protected static HttpClient PatrolHttpClient
        {
            get
            {
                lock (ClientLock)
                {
                    var address = ApiConstant.SERVER_ADDRESS;
                    if (_client == null || _clientAddress != address)
                    {
                        _client = new HttpClient(new TicketHandler());
                        // With no address set, BaseAddress stays unset and only absolute URLs,
                        // such as an absolute attachment link, can be requested.
                        if (!string.IsNullOrEmpty(address))
                        {
                            // The trailing slash matters for resolution. Against a base whose last
                            // segment app has no slash, api/v1/Devices replaces app. With the
                            // slash, the path lands under app/.
                            _client.BaseAddress = new Uri(address.EndsWith("/") ? address : address + "/");
                        }
                        _clientAddress = address;
                    }
                    return _client;
                }
            }
        }

        /// <summary>
        /// 每次请求附上当前票据.
        /// </summary>
        private class TicketHandler : DelegatingHandler
        {
            public TicketHandler() : base(new HttpClientHandler()) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The ticket is read on each send, so a ticket set at login reaches a client built
                // earlier. TryAddWithoutValidation skips header format checks on the value.
                var ticket = ApiConstant.AuthorizationTicket;
                if (!string.IsNullOrEmpty(ticket))
                {
                    request.Headers.TryAddWithoutValidation("AuthorizationTicket", ticket);
                }
                return base.SendAsync(request, cancellationToken);
            }
        }

        protected string GetUri(NameValueCollection nvc)
        {
            // This relies on nvc coming from HttpUtility.ParseQueryString, whose ToString yields
            // an encoded a=1&b=2 string. For example, stationId 5 on DeviceInvoker gives
            // api/v1/Devices?stationId=5.
            return nvc == null || nvc.Count == 0 ? API_URI : API_URI + "?" + nvc.ToString();
        }

        /// <summary>
        /// 起止时间查询参数(begin/end, 为空时不传).
        /// </summary>
        protected static NameValueCollection DateQuery(DateTime? begin, DateTime? end)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            if (begin != null)
            {
                nvc["begin"] = begin.Value.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
            }
            if (end != null)
            {
                nvc["end"] = end.Value.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
            }
            return nvc;
        }

        /// <summary>
        /// 机构查询参数: stationId 及起止时间(为空时不传).
        /// </summary>
        protected static NameValueCollection StationQuery(long stationId, DateTime? begin = null, DateTime? end = null)
        {
            var nvc = DateQuery(begin, end);
            nvc["stationId"] = stationId.ToString();
            return nvc;
        }

        /// <summary>
        /// 等待应答并解析为 ApiResponse. 网络错误或应答不是 {Status,Message,Content} 时 Status 为 -1.
        /// </summary>
        protected ApiResponse<R> ParseHttpResponse<R>(Task<HttpResponseMessage> request)
        {
            try
            {
                // Result blocks until the reply arrives. Failures come wrapped in
                // AggregateException, which is why the catch reports GetBaseException.
                using (var res = request.Result)
                {
                    var body = res.Content.ReadAsStringAsync().Result;
                    JObject json = null;
                    try
                    {
                        // DateParseHandling.None keeps date-like strings as strings, so ToObject
                        // converts them to each target type itself.
                        json = JObject.Load(new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None });
                    }
                    catch (JsonException) { }
                    // Any body without a top-level Status becomes Status -1 with the HTTP code,
                    // for example "404 Not Found". This covers an HTML error page, and also a JSON
                    // array, on which JObject.Load throws.
                    if (json == null || json.Property("Status") == null)
                    {
                        return new ApiResponse<R>
                        {
                            Status = ApiResponseStatus.FAILED,
                            Message = string.Format("服务器应答无效:{0} {1}", (int)res.StatusCode, res.ReasonPhrase)
                        };
                    }
                    // Envelope fields are taken as sent whatever the HTTP status code. A Content
                    // that doesn't fit R throws and lands in the catch as Status -1.
                    return json.ToObject<ApiResponse<R>>();
                }
            }
            catch (Exception e)
            {
                ApiDBug.w(e);
                return new ApiResponse<R> { Status = ApiResponseStatus.FAILED, Message = e.GetBaseException().Message };
            }
        }

        public ApiResponse<T> GetData(NameValueCollection nvc)
        {
            return ParseHttpResponse<T>(PatrolHttpClient.GetAsync(GetUri(nvc)));
        }

        public ApiResponse<IList<T>> GetDatas(NameValueCollection nvc)
        {
            return ParseHttpResponse<IList<T>>(PatrolHttpClient.GetAsync(GetUri(nvc)));
        }

        public ApiResponse<T> PostData(T data)
        {
            return ParseHttpResponse<T>(PatrolHttpClient.PostAsJsonAsync(API_URI, data));
        }

        public ApiResponse<T> PutData(T data, NameValueCollection nvc = null)
        {
            return ParseHttpResponse<T>(PatrolHttpClient.PutAsJsonAsync(GetUri(nvc), data));
        }

        /// <summary>
        /// DELETE {API_URI}?{keyName}={keyValue}
        /// </summary>
        public ApiResponse DeleteData(string keyName, object keyValue)
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            // Convert.ToString gives an empty string for null, so a null keyValue sends keyName=
            // with nothing after it.
            nvc[keyName] = Convert.ToString(keyValue, CultureInfo.InvariantCulture);
            return DeleteData(nvc);
        }

        protected ApiResponse DeleteData(NameValueCollection nvc)
        {
            return ParseHttpResponse<object>(PatrolHttpClient.DeleteAsync(GetUri(nvc)));
        }

        /// <summary>
        /// 清空机构下该类数据(系统初始化).
        /// </summary>
        public bool Init(long stationId, out string error)
        {
            var response = ParseHttpResponse<object>(PatrolHttpClient.DeleteAsync(API_URI + "/init?stationId=" + stationId));
            // Only Status 1 counts, so a 0 (no data) reply also hands back its Message as the
            // error.
            error = response.IsSuccessful ? null : response.Message;
            return response.IsSuccessful;
        }
    }
}
