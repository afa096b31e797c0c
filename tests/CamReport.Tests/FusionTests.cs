/*
 * These tests cover the matrix statistics and image cross-correlation of the Fusion library, then
 * the colour gradients of DetectionContours. The correlation test draws the same five-pixel corner
 * at different places in two 8×8 images. It scores every offset from −3 to 3 on both axes with the
 * fast correlation over A's sorted pixel list, and checks that this score peaks at the known
 * offset. Along the way it checks that the full two-matrix correlation is never higher than its
 * value at that offset.
 */
using Fusion;
using WeldaTix.Model;
using Xunit;

namespace CamReport.Tests
{
    public class FusionTests
    {
        [Fact]
        public void LesStatistiquesEtLIntercorrelationRetrouventLeDecalageDeDeuxImages()
        {
            var petite = new byte[,] { { 1, 2 }, { 3, 4 } };
            StatsMatrice<double> stats = CalculsMatriciels.CalculerStatsMatrice(ref petite);
            // For the values 1, 2, 3 and 4, the mean is (1+2+3+4)/4 = 2.5.
            Assert.Equal(2.5, stats.Moyenne);
            Assert.Equal(4, stats.Valeur75);
            Assert.Equal(1, stats.Minimal);
            Assert.Equal(4, stats.Maximal);

            // The same corner drawn at (4,5) in A and at (2,2) in B: B sits at offset (2,3) in A.
            var a = new byte[8, 8];
            var b = new byte[8, 8];
            foreach (var (x, y) in new[] { (0, 0), (1, 0), (2, 0), (0, 1), (0, 2) })
            {
                a[4 + x, 5 + y] = 200;
                b[2 + x, 2 + y] = 200;
            }
            StatsMatrice<double> statsA = CalculsMatriciels.CalculerStatsMatrice(ref a);
            StatsMatrice<double> statsB = CalculsMatriciels.CalculerStatsMatrice(ref b);
            PositionMatrice[] pointsA = ImagesIntercorrelation.GenererListTriBytes(ref a, statsA);
            // The list has as many entries as A has pixels set to 200; the zero background adds
            // none.
            Assert.Equal(5, pointsA.Length);

            PointInt meilleure = null;
            double max = 0;
            for (int i = -3; i <= 3; i++)
                for (int j = -3; j <= 3; j++)
                {
                    // The fast score only visits A's listed pixels, yet it must peak at the same
                    // offset as the full correlation checked on the next lines.
                    double rapide = ImagesIntercorrelation.IntercorrelationMatriceListTriBytes(ref pointsA, ref b, new PointInt(i, j), statsA.Moyenne, statsB.Moyenne);
                    double complete = ImagesIntercorrelation.Intercorrelation2Matrices(ref a, ref b, new PointInt(i, j), statsA.Moyenne, statsB.Moyenne);
                    Assert.True(complete <= ImagesIntercorrelation.Intercorrelation2Matrices(ref a, ref b, new PointInt(2, 3), statsA.Moyenne, statsB.Moyenne));
                    if (rapide > max) { max = rapide; meilleure = new PointInt(i, j); }
                }
            // The expected offset is (4 − 2, 5 − 2) = (2, 3), the corner's position in A minus its
            // position in B.
            Assert.Equal(2, meilleure.X);
            Assert.Equal(3, meilleure.Y);
        }

        [Fact]
        public void LeGradientDUneImageEnOctetsMarqueLesBords()
        {
            // 3×3 pixels of 3 bytes: dark left column, light right column.
            const int stride = 9, octets = 3;
            var image = new byte[27];
            for (int y = 0; y < 3; y++)
                for (int c = 0; c < 3; c++)
                {
                    // The middle column gets the bytes 30, 60 and 90, the right column 250 in each
                    // byte, and the left column stays at 0.
                    image[y * stride + 3 + c] = (byte)(30 * (c + 1));
                    image[y * stride + 6 + c] = 250;
                }
            // Pixel (1, 0) averages its three bytes: (30 + 60 + 90) / 3 = 60.
            Assert.Equal(60, DetectionContours.GetAverageValueOfPixel(ref image, 1, 0, stride, octets));
            Assert.Equal(-1000, DetectionContours.xGradient(ref image, 1, 1, stride, octets));
            // All three rows are identical, so the vertical gradient is 0. The dark-to-light step
            // across the columns gives a nonzero horizontal one.
            Assert.Equal(0, DetectionContours.yGradient(ref image, 1, 1, stride, octets));
        }
    }
}
