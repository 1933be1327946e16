/*
 * Fetches the latest client version record from api/v1/Version and downloads its installer.
 * QueryLatestVersion goes through the base invoker. DownloadLatestVersion uses its own short-lived
 * HttpClient, streams the body to a file in fileDir and reports percent progress. The download
 * returns the saved file name, or null when the reply is not OK, the name is unusable or an
 * exception occurs.
 */
using System;
using System.Threading.Tasks;
using System.Web;
using PatrolModel.App;
using PatrolModel.Extension;
using System.IO;
using System.Net;
using System.Threading;
using System.Net.Http;

namespace PatrolWebApi
{
    public class VersionInvoker : ApiBaseInvoker<ClientVersion>
    {
        public override string API_URI
        {
            get { return @"api/v1/Version"; }
        }
        /// <summary>
        /// 获取最新版本信息.api/09_版本.md
        /// </summary>
        public ApiResponse<ClientVersion> QueryLatestVersion(string platform="windows")
        {
            var nvc = HttpUtility.ParseQueryString(string.Empty);
            nvc["platform"] = platform;
            return GetData(nvc);
        }

        /// <summary>
        /// 下载最新版本的安装文件.
        /// </summary>
        /// <param name="fileDir">保存目录,不存在时创建</param>
        /// <returns>下载的文件名</returns>
        public async System.Threading.Tasks.Task<string> DownloadLatestVersion(string fileDir, Action<double> progress = null)
        {
            string fileName = null;
            // A separate client with a two-minute timeout, created here instead of using
            // PatrolHttpClient and disposed in finally.
            HttpClient client = new HttpClient() { BaseAddress = new Uri(ApiConstant.SERVER_ADDRESS), Timeout=TimeSpan.FromMinutes(2)};
            HttpResponseMessage res = null;
            try
            {
                res =
            await client.GetAsync(API_URI + "/download?platform=windows", HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Path.GetFileName keeps only the last segment, so a header name of
                    // dir/setup.exe becomes setup.exe. A missing Content-Disposition header throws
                    // here and ends in the catch with null.
                    fileName = Path.GetFileName(res.Content.Headers.ContentDisposition.FileName.Trim('"'));
                }
                else
                {
                    return fileName;
                }
                // Rejects names that would point at the directory itself or at its parent.
                if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                {
                    return null;
                }
                // Without a Content-Length header, totalLength is -1 and progress is not reported.
                long totalLength = res.Content.Headers.ContentLength ?? -1;
                bool progressReport = totalLength != -1 && progress != null;
                if (!Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }
                // File.Create overwrites any existing file with the same name in fileDir.
                using (var fs = File.Create(fileDir + "\\" + fileName))
                {
                    using (var stream = res.Content.ReadAsStreamAsync().Result)
                    {
                        long readingLength = 0;
                        byte[] bytes = new byte[4096];
                        int readCount = 0;
                        while ((readCount = stream.Read(bytes, 0, bytes.Length)) > 0)
                        {
                            fs.Write(bytes, 0, readCount);
                            readingLength += readCount;
                            if (progressReport)
                            {
                                // Reports the percent of bytes read so far: with a totalLength of
                                // 8192, the first 4096-byte read reports 50.
                                progress(readingLength * 1.0 / totalLength * 100);

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ApiDBug.w(ex);
                // Any failure, including the header lookup and the file writing, returns null to
                // the caller.
                fileName = null;
            }
            finally
            {
                // Also runs on the early returns inside try, so the response and client are
                // released on every path out.
                res?.Dispose();
                client.Dispose();
            }

            return fileName;
        }
    }
}
