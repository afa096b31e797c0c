/*
 * Reads a BitmapSource into a raw byte buffer and reports its stride and pixel size. It also
 * builds a Bgra32 BitmapSource from a byte[x, y] edge-strength array by writing one coloured,
 * alpha-weighted pixel per cell.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WeldaTix.Model.Images;

namespace Fusion
{
    class ImageProcessing
    {
        #region gestion du gradient et génération d'images
        public static int GetBytesPerPixel(BitmapSource bmp)
        {
            // Rounds bits up to whole bytes: 24 bits give 3, 32 give 4 and a 1-bit format gives 1.
            return (bmp.Format.BitsPerPixel + 7) / 8;
        }

        public static int GetStrideFromeBitmapSource(BitmapSource bmp)
        {
            // Each row is padded to a multiple of 4 bytes; e.g. 5 pixels at 3 bytes is 15 bytes,
            // rounded up to 16.
            return 4 * ((bmp.PixelWidth * GetBytesPerPixel(bmp) + 3) / 4);
        }

        public static byte[] GetBytesFromBitmapSource(BitmapSource bmp)
        {
            int height = bmp.PixelHeight;
            int stride = ImageProcessing.GetStrideFromeBitmapSource(bmp);
            byte[] bits = new byte[height * stride];
            // CopyPixels fills the buffer using the stride computed above, so it holds PixelHeight
            // rows of exactly that many bytes.
            bmp.CopyPixels(bits, stride, 0);
            return bits;
        }

        public static int GetWidth(int stride, int bytesPerPixel)
        {
            return (int)((float)stride / bytesPerPixel);
        }

        public static int GetHeight(byte[] bits, int stride)
        {
            return (int)((float)bits.Length / stride);
        }

      
        public static BitmapSource GenerateBitmapSourceFromByteArray(byte[,] tableauDesContours, byte seuil,
            Couleur couleurContour)
        {
            // The first dimension is the width and the second the height, matching the [x, y]
            // arrays built by DetectionContours.
            var width = tableauDesContours.GetLength(0);
            var height = tableauDesContours.GetLength(1);
            WeldaTix.Model.Images.Couleur couleurResultat;
            // One Couleur is reused for every pixel. Below the threshold only its alpha is reset
            // to 0, so the pixel is written transparent while RGB keeps the previous values.
            couleurResultat = new Couleur();

            var pf = PixelFormats.Bgra32;
            var stride = 32 * width;
            var pixels = new byte[stride * height];

            for (var y = 0; y < height; ++y)
                for (var x = 0; x < width; ++x)
                {
                    // The test is strictly greater, so a cell equal to seuil stays transparent.
                    // The edge strength becomes the alpha, so stronger edges are more opaque.
                    if (tableauDesContours[x, y] > seuil)
                    {
                        couleurResultat.A = tableauDesContours[x, y];
                        couleurResultat.R = couleurContour.R;
                        couleurResultat.G = couleurContour.G;
                        couleurResultat.B = couleurContour.B;
                    }
                    else
                    {
                        couleurResultat.A = 0;
                    }
                   
                    SetPixelBgra32(ref pixels, x, y, stride, couleurResultat);
                }

              // Uses 96 dpi on both axes and no palette, since Bgra32 does not use one.
              return BitmapSource.Create(width, height, 96, 96, pf, null, pixels, stride);
        }

        /// <summary>
        /// Writes three bytes in R, G, B order at offset x*3 + y*stride.
        /// </summary>
        public static void SetPixelRgb24(ref byte[] bits, int x, int y, int stride, Color c)
        {
            // No Alpha
            bits[x * 3 + y * stride] = c.R; // R
            bits[x * 3 + y * stride + 1] = c.G; // G
            bits[x * 3 + y * stride + 2] = c.B; // B
        }

        /// <summary>
        /// Stores each pixel as 4 bytes in B, G, R, A order at offset x*4 + y*stride, the byte
        /// order of Bgra32.
        /// </summary>
        public static void SetPixelBgra32(ref byte[] bits, int x, int y, int stride, Couleur c)
        {
            // A0RGB : format donnée de base des images en C#
            bits[x * 4 + y * stride] = c.B;
            bits[x * 4 + y * stride + 1] = c.G;
            bits[x * 4 + y * stride + 2] = c.R;
            bits[x * 4 + y * stride + 3] = c.A;
        }
        #endregion
    }

}
