/*
 * Stands in for an AMR (AMR-NB voice memo) decoder and player: no package served here decodes
 * AMR. It fetches the recording like the photos (to Attachments\ beside the program) and hands
 * the .amr file to the player that Windows associates with the extension.
 */
using PatrolWebApi;
using System;
using System.Diagnostics;
using System.IO;

namespace PatrolClient.Utils
{
    public static class VoiceUtil
    {
        public static async void PlayAMRFile(string file)
        {
            try
            {
                string path = file;
                if (Uri.TryCreate(file, UriKind.Absolute, out Uri uri) && !uri.IsFile)
                {
                    path = Path.Combine(ExternalMethodUtil.ATTACHMENT_DIRECTORY, Path.GetFileName(uri.LocalPath));
                    Directory.CreateDirectory(ExternalMethodUtil.ATTACHMENT_DIRECTORY);
                    if (!File.Exists(path) && !await new AttachmentInvoker().DownloadAttachment(file, path))
                    {
                        throw new Exception("语音下载失败");
                    }
                }
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                DBug.w(ex);
                System.Windows.MessageBox.Show(ex.Message, "语音播放失败");
            }
        }
    }
}
