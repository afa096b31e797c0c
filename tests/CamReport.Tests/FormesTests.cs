using System;
using System.Windows;
using WeldaTix.Model;
using WeldaTix.Model.Formes;
using Xunit;

namespace CamReport.Tests
{
    /// <summary>
    /// Pixels and statistics of the shapes drawn on an IR image (Model/Formes). The polygon is left out:
    /// its CalculPoints builds a PointCollection (PresentationCore).
    /// </summary>
    public class FormesTests
    {
        /// <summary>
        /// Under Mono the first shape computation stops on loading VideoIR (its fields are PresentationCore
        /// types), named on the video branch these image shapes never take; once the type is known to be
        /// unloadable, the same methods compile and run.
        /// </summary>
        static FormesTests()
        {
            try { new PointModel { TemperaturesActuelles = new float[1, 1] }.CalculPoints(); }
            catch (TypeLoadException) { }
        }

        /// <summary>4 × 3 image, pixel (x, y) = 10·y + x.</summary>
        private static float[,] Image4x3()
        {
            var t = new float[3, 4];
            for (int y = 0; y < 3; y++)
                for (int x = 0; x < 4; x++)
                    t[y, x] = 10 * y + x;
            return t;
        }

        [Fact]
        public void LeRectangleEtLePointNeGardentQueLesPixelsDeLImage()
        {
            // Top-left (-1, 1), 3 × 5: columns 0-1, rows 1-2 once clipped.
            var rectangle = new RectangleModel { TemperaturesActuelles = Image4x3(), RectanglePointTopLeft = new Point(-1, 1), RectangleWidth = 3, RectangleHeight = 5 };
            rectangle.CalculPoints();
            Assert.Equal(4, rectangle.ListePoint.Count);
            Assert.Equal(10f, rectangle.TempMin);
            Assert.Equal(21f, rectangle.TempMax);
            Assert.Equal(15.5f, rectangle.TempMoy);

            var point = new PointModel { TemperaturesActuelles = Image4x3(), Point = new Point(1.9, 2.7) };
            point.CalculPoints();
            Assert.Equal(21f, point.TempMoy);

            point.Point = new Point(4.2, 0);
            point.CalculPoints();
            Assert.Empty(point.ListePoint);
            Assert.Equal(0f, point.TempMoy);
        }

        [Fact]
        public void LEllipseNePrendQueLesPixelsDeSonInterieur()
        {
            var t = new float[6, 6];
            for (int y = 0; y < 6; y++)
                for (int x = 0; x < 6; x++)
                    t[y, x] = 20;
            t[0, 0] = 90;
            t[2, 2] = 40;
            var ellipse = new EllipseModel { TemperaturesActuelles = t, EllipsePointTopLeft = new Point(0, 0), EllipseWidth = 5, EllipseHeight = 5 };
            ellipse.CalculPoints();

            Assert.Equal(16, ellipse.ListePoint.Count);
            Assert.DoesNotContain(ellipse.ListePoint, p => p.X == 0 && p.Y == 0);
            Assert.Equal(40f, ellipse.TempMax);
            Assert.Equal(20f, ellipse.TempMin);
            Assert.Equal(21.25f, ellipse.TempMoy);
        }

        [Fact]
        public void LeSeparateurDesSegmentsDUnePolyligneNeComptePasDansLesStatistiques()
        {
            var polyligne = new PolylineModel { TemperaturesActuelles = new float[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } } };
            polyligne.PolylinePoints.Add(new Point(0, 0));
            polyligne.PolylinePoints.Add(new Point(2, 0));
            polyligne.PolylinePoints.Add(new Point(2, 2));
            polyligne.CalculPoints();

            // (0,0) (1,0) (2,0), separator, (2,1) (2,2): the corner pixel is taken once.
            Assert.Equal(6, polyligne.ListePoint.Count);
            Assert.Equal(-1, polyligne.ListePoint[3].X);
            Assert.Equal(4.2f, polyligne.TempMoy, 5);

            polyligne.RecalculerStat();
            Assert.Equal(1f, polyligne.TempMin);
            Assert.Equal(9f, polyligne.TempMax);
            Assert.Equal(4.2f, polyligne.TempMoy, 5);
        }
    }
}
