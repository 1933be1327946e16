// Paths: GET <Attachment.Content> - an absolute http(s) URL, or a path relative to SERVER_ADDRESS;
// answer: the raw file bytes with HTTP 200 (no envelope).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using PatrolModel.Records;

namespace PatrolWebApi
{
    /// <summary>
    /// 附件下载
    /// </summary>
    public class AttachmentInvoker : ApiBaseInvoker<Attachment>
    {
        public override string API_URI { get { return @"api/v1/Attachments"; } }

        /// <summary>
        /// 下载附件内容所指的文件并保存到本地.
        /// </summary>
        public async Task<bool> DownloadAttachment(string content, string localPath)
        {
            try
            {
                // HttpClient resolves a relative content against its BaseAddress
                using (var res = await PatrolHttpClient.GetAsync(content, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    if (res.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        return false;
                    }
                    var dir = Path.GetDirectoryName(localPath);
                    if (!string.IsNullOrEmpty(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    try
                    {
                        using (var fs = File.Create(localPath))
                        {
                            await res.Content.CopyToAsync(fs).ConfigureAwait(false);
                        }
                    }
                    catch
                    {
                        File.Delete(localPath);
                        throw;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ApiDBug.w(ex);
                return false;
            }
        }
    }
}
