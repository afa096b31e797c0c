using System;
using System.IO;
using System.Xml;
using Fusion;
using WeldaTix.Model;
using WeldaTix.ViewModel;
using Xunit;

namespace CamReport.Tests
{
    /// <summary>
    /// The fused window: offsets kept per camera, and the score that picks the saved or the
    /// calibration offset when it opens.
    /// </summary>
    public class ReleveFusionTests
    {
        [Fact]
        public void LesPositionsParCameraSontRelues()
        {
            var positions = new SerializableDictionary<string, PointInt>
            {
                { "CA1958-TESTSENSSN_000001", new PointInt(12, -3) },
                { "CA1958-AUTRESENSSN_000002", new PointInt(0, 40) }
            };
            string chemin = Path.GetTempFileName();
            try
            {
                // As GestionImageFusionneeViewModel writes the file when the main window closes,
                // then reads it at the next start.
                using (XmlWriter writer = XmlWriter.Create(chemin))
                {
                    positions.WriteXml(writer);
                }
                var relues = new SerializableDictionary<string, PointInt>();
                using (XmlReader reader = XmlReader.Create(chemin))
                {
                    relues.ReadXml(reader);
                }

                Assert.Equal(2, relues.Count);
                Assert.Equal(12, relues["CA1958-TESTSENSSN_000001"].X);
                Assert.Equal(-3, relues["CA1958-TESTSENSSN_000001"].Y);
                Assert.Equal(40, relues["CA1958-AUTRESENSSN_000002"].Y);
            }
            finally
            {
                File.Delete(chemin);
            }
        }

        [Fact]
        public void LeScoreNormeVautUnPourDeuxImagesAligneesEtMoinsSinon()
        {
            // The calibration score of ImageFusionneeViewModel: correlation over the product of the norms.
            var image = new byte[12, 10];
            for (int x = 0; x < 12; x++)
                for (int y = 0; y < 10; y++)
                    image[x, y] = (byte)((x * 37 + y * 11 + x * y) % 251);
            double moyenne = ImagesIntercorrelation.MoyenneMatricielle(ref image);
            double norme = CalculsMatriciels.NormeMatricielle(ref image, moyenne);

            double aligne = ImagesIntercorrelation.Intercorrelation2Matrices(ref image, ref image, new PointInt(0, 0), moyenne, moyenne) / (norme * norme);
            double decale = ImagesIntercorrelation.Intercorrelation2Matrices(ref image, ref image, new PointInt(2, 1), moyenne, moyenne) / (norme * norme);

            Assert.Equal(1.0, aligne, 6);
            Assert.True(decale < aligne);
        }
    }
}
