/*
 * Decodes an image file with SkiaSharp and re-encodes it as PNG bytes in memory. Both public
 * methods wrap those bytes in a MemoryStream, one for a GDI+ Bitmap and one for a frozen WPF
 * image.
 */
using SkiaSharp;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PatrolClient.Utils
{
    /// <summary>
    /// Decodes photos (WebP, and the other formats Skia reads) that WPF and GDI+ cannot open.
    /// </summary>
    public static class WebpImageUtil
    {
        private static byte[] DecodeToPng(string path)
        {
            using (var bitmap = SKBitmap.Decode(path))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            {
                return data.ToArray();
            }
        }

        public static System.Drawing.Bitmap DecodeFromPath(string path)
        {
            return new System.Drawing.Bitmap(new MemoryStream(DecodeToPng(path)));
        }

        public static ImageSource ImageSourceFromPath(string path)
        {
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole stream during EndInit, and Freeze lets the image be used from
            // other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(DecodeToPng(path));
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
