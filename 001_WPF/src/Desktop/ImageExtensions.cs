/*
 * Shrinks picture bytes to fit a box, keeping the aspect ratio (pictures already smaller stay as
 * they are), encodes them in the given format and quality and returns them as a WPF image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using WPF;

namespace Qualeria.Utilities.Desktop
{
    public static class ImageExtensions
    {
        public static BitmapSource GetAsCompressedImage(this byte[] data, ImageFormat format, int maxWidth, int maxHeight, long quality)
        {
            using (var input = new MemoryStream(data))
            using (var image = Image.FromStream(input))
            {
                double scale = Math.Min(1d, Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height));
                int width = Math.Max(1, (int)Math.Round(image.Width * scale));
                int height = Math.Max(1, (int)Math.Round(image.Height * scale));

                using (var resized = new Bitmap(image, width, height))
                using (var output = new MemoryStream())
                {
                    ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == format.Guid);
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                        resized.Save(output, codec, parameters);
                    }

                    return UIHelper.ConvertBytesToImage(output.ToArray());
                }
            }
        }
    }
}
