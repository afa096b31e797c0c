/*
 * Finds edges in WPF bitmaps with a Sobel operator. Pixel bytes are read from a BitmapSource, each
 * pixel is reduced to the average of its channel bytes, and horizontal and vertical 3x3 gradients
 * are combined into an edge strength from 0 to 255. The strength map is returned as a byte[x, y]
 * array or handed to ImageProcessing. ImageProcessing builds a Bgra32 image in which pixels above
 * a threshold get the contour colour, with the strength as alpha.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using WeldaTix.Exceptions;
using WeldaTix.Model.Images;

namespace Fusion
{
    class DetectionContours
    {
        #region detection de contours brute

        public static BitmapSource DetectionCoutoursBitmapSource(BitmapSource bmp, byte seuil,
            Couleur couleurContour, double coefficientIntensiteContours = 1)
        {
            byte[] bits = ImageProcessing.GetBytesFromBitmapSource(bmp);
            int stride = ImageProcessing.GetStrideFromeBitmapSource(bmp);
            int bytesPerPixel = ImageProcessing.GetBytesPerPixel(bmp);

            return DetectionContoursFromBytes(ref bits, stride, bytesPerPixel, seuil, couleurContour, coefficientIntensiteContours);
        }

        /// <summary>
        /// Chains the two steps; the strength array is indexed [x, y], the layout
        /// GenerateBitmapSourceFromByteArray reads.
        /// </summary>
        public static BitmapSource DetectionContoursFromBytes(ref byte[] bits, int stride, int bytesPerPixel, byte seuil,
           Couleur couleurContour, double coefficientIntensiteContours)
        {
            return ImageProcessing.GenerateBitmapSourceFromByteArray(
                 DetectionContoursBytesArray(ref bits, stride, bytesPerPixel, coefficientIntensiteContours), seuil, couleurContour);
        }

        public static byte[,] DetectionContoursBytesArray(BitmapSource bmp)
        {
            byte[] bits = ImageProcessing.GetBytesFromBitmapSource(bmp);
            int stride = ImageProcessing.GetStrideFromeBitmapSource(bmp);
            int bytesPerPixel = ImageProcessing.GetBytesPerPixel(bmp);

            // A coefficient of 1 keeps the raw gradient values.
            return DetectionContoursBytesArray(ref bits, stride, bytesPerPixel, 1);
        }

        public static byte[,] DetectionContoursBytesArray(ref Byte[] bits, int stride, int bytesPerPixel,
             double coefficientIntensiteContours = 1)
        {
            int G, Gx, Gy;
            // Width and height come from the buffer size and stride, not from the image. For
            // example, 1 byte per pixel and 5 pixels give a stride of 8 and a width of 8, so the 3
            // padding bytes are treated as pixels.
            var height = ImageProcessing.GetHeight(bits, stride);
            var width = ImageProcessing.GetWidth(stride, bytesPerPixel);

            var bitmap = new Byte[width, height];

            // Loops start at 1 and stop one short of each edge so the 3x3 neighbourhood stays
            // inside the buffer; border cells keep their default 0.
            for (int y = 1; y < height - 1; y++)
                for (int x = 1; x < width - 1; x++)
                {

                    Gx = xGradient(ref bits, x, y, stride, bytesPerPixel);
                    // The coefficient scales each gradient before they are combined, so values
                    // above 1 strengthen faint edges before the result is clipped at 255.
                    Gx = (int)(coefficientIntensiteContours * Gx);

                    Gy = yGradient(ref bits, x, y, stride, bytesPerPixel);
                    Gy = (int)(coefficientIntensiteContours * Gy);
                    // |Gx|+|Gy| approximates the gradient magnitude; e.g. Gx=-300 and Gy=100 give
                    // 400, which is clipped to 255.
                    G = Math.Abs(Gx) + Math.Abs(Gy);

                    G = G > 255 ? 255 : G;
                    G = G < 0 ? 0 : G;

                    bitmap[x, y] = Convert.ToByte(G);
                }

            return bitmap;
        }

        /// <summary>
        /// Left column minus right column with weights 1, 2, 1, so a bright-to-dark step from left
        /// to right is positive; the result ranges from -1020 to 1020.
        /// </summary>
        public static int xGradient(ref byte[] bits, int x, int y, int stride, int bytesPerPixel)
        {
            return GetAverageValueOfPixel(ref bits, x - 1, y - 1, stride, bytesPerPixel)
                   + 2 * GetAverageValueOfPixel(ref bits, x - 1, y, stride, bytesPerPixel) + GetAverageValueOfPixel(ref bits, x - 1, y + 1, stride, bytesPerPixel)
                   - GetAverageValueOfPixel(ref bits, x + 1, y - 1, stride, bytesPerPixel)
                   - 2 * GetAverageValueOfPixel(ref bits, x + 1, y, stride, bytesPerPixel) - GetAverageValueOfPixel(ref bits, x + 1, y + 1, stride, bytesPerPixel);
        }

        /// <summary>
        /// Top row minus bottom row with the same 1, 2, 1 weights.
        /// </summary>
        public static int yGradient(ref byte[] bits, int x, int y, int stride, int bytesPerPixel)
        {
            return GetAverageValueOfPixel(ref bits, x - 1, y - 1, stride, bytesPerPixel) + 2 * GetAverageValueOfPixel(ref bits, x, y - 1, stride, bytesPerPixel) + GetAverageValueOfPixel(ref bits, x + 1, y - 1, stride, bytesPerPixel)
                   - GetAverageValueOfPixel(ref bits, x - 1, y + 1, stride, bytesPerPixel) - 2 * GetAverageValueOfPixel(ref bits, x, y + 1, stride, bytesPerPixel) - GetAverageValueOfPixel(ref bits, x + 1, y + 1, stride, bytesPerPixel);
        }
        /// <summary>
        /// Averages all bytes of the pixel, alpha included for 4-byte formats. Multiplying by
        /// 255/(255*bytesPerPixel) divides by bytesPerPixel and truncates; e.g. bytes 100, 150, 200
        /// and 255 sum to 705 and give 176.
        /// </summary>
        public static byte GetAverageValueOfPixel(ref byte[] bits, int x, int y, int stride, int bytesPerPixel)
        {
            int total = 0;

            for (int i = 0; i < bytesPerPixel; i++)
            {
                total += bits[x * bytesPerPixel + y * stride + i];
            }

            return (byte)(total * (255f / (255 * bytesPerPixel)));
        }
        #endregion

      
    }
}
