// Stand-in for the Windows Phone SDK's bitmaps (System.Windows.Media.Imaging) and WriteableBitmapEx's Resize:
// decoding, resampling and JPEG encoding are done for real by SkiaSharp.
using System.IO;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal SKBitmap Bitmap;

        public int PixelWidth
        {
            // Before any source is set, Bitmap is null and this throws a NullReferenceException,
            // whereas Silverlight's BitmapSource gives 0 until an image has loaded.
            get { return Bitmap.Width; }
        }

        public int PixelHeight
        {
            get { return Bitmap.Height; }
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        /// <summary>Decodes the stream from where it stands, as the phone does.</summary>
        public void SetSource(Stream streamSource)
        {
            Bitmap = SKBitmap.Decode(streamSource) ?? throw new InvalidOperationException("The stream holds no image.");
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source)
        {
            Bitmap = source.Bitmap.Copy();
        }

        internal WriteableBitmap(SKBitmap bitmap)
        {
            Bitmap = bitmap;
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            SKBitmap source = bitmap.Bitmap;
            if (source.Width != targetWidth || source.Height != targetHeight)
            {
                source = source.Resize(new SKImageInfo(targetWidth, targetHeight), new SKSamplingOptions(SKFilterMode.Linear));
            }
            using (SKData data = source.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                data.SaveTo(targetStream);
            }
        }
    }

    public static class WriteableBitmapExtensions
    {
        public enum Interpolation { NearestNeighbor, Bilinear }

        public static WriteableBitmap Resize(this WriteableBitmap bmp, int width, int height, Interpolation interpolation)
        {
            var sampling = new SKSamplingOptions(interpolation == Interpolation.Bilinear ? SKFilterMode.Linear : SKFilterMode.Nearest);
            return new WriteableBitmap(bmp.Bitmap.Resize(new SKImageInfo(width, height), sampling));
        }
    }
}
