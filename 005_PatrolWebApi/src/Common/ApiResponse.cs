/*
 * Defines the JSON reply envelope that ParseHttpResponse deserializes into: a Status code from
 * ApiResponseStatus, a Message, and, in the generic form, a typed Content.
 */
using Newtonsoft.Json;

namespace PatrolWebApi
{
    /// <summary>
    /// 服务器应答: HTTP 200, JSON {"Status":n,"Message":s,"Content":x}.
    /// </summary>
    public class ApiResponse
    {
        /// <summary>
        /// 见 ApiResponseStatus: 1-成功, 0-无数据, -1-失败.
        /// </summary>
        public int Status { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Kept out of JSON. Only Status 1 is success, so 0 (no data) is not.
        /// </summary>
        [JsonIgnore]
        public bool IsSuccessful { get { return Status == ApiResponseStatus.SUCCESSFUL; } }
    }

    public class ApiResponse<T> : ApiResponse
    {
        public T Content { get; set; }
    }

    public static class ApiResponseStatus
    {
        public const int SUCCESSFUL = 1;
        public const int NONE_DATA = 0;
        public const int FAILED = -1;
    }
}
