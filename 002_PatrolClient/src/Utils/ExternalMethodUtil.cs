using PatrolModel.Records;
using System;
using System.IO;

namespace PatrolClient.Utils
{
    public static class ExternalMethodUtil
    {
        public static readonly string ATTACHMENT_DIRECTORY = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Attachments");

        /// <summary>
        /// Where an attachment downloaded from its Content URL is kept: Attachments\{Id}{extension
        /// of the URL}, e.g. Attachments\12.webp. The folder is made when missing.
        /// </summary>
        public static string GetLocalFilePath(this Attachment attachment)
        {
            Directory.CreateDirectory(ATTACHMENT_DIRECTORY);
            string extension = Path.GetExtension(attachment.Content?.Split('?')[0] ?? "");
            return Path.Combine(ATTACHMENT_DIRECTORY, attachment.Id + extension);
        }
    }
}
