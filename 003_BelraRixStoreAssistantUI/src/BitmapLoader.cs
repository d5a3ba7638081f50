using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Turns the GDI+ bitmaps of the image resources into WPF image sources.
    /// </summary>
    public static class BitmapLoader
    {
        /// <summary>
        /// Copies the bitmap, as PNG, into a frozen image source that no longer needs the bitmap.
        /// </summary>
        public static ImageSource LoadBitmap(this Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
