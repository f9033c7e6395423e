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
                int width = image.Width;
                int height = image.Height;
                if (width > maxWidth || height > maxHeight)
                {
                    width = Math.Max(1, (int)Math.Round(NumberUtilities.GetCorrectWidth(maxHeight, maxWidth, image.Height, image.Width)));
                    height = Math.Max(1, (int)Math.Round(NumberUtilities.GetCorrectHeight(maxHeight, maxWidth, image.Height, image.Width)));
                }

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
