/*
 * Exercises the native palette and statistics libraries and the managed temperature routines on
 * small hand-built inputs whose expected outputs can be worked out by hand. The two palette
 * exports and the shape statistics export are declared here and called directly.
 * GrandeursPhysiques and ImageVideoIR are called as the program calls them. Each assertion pins
 * one rule, such as which pixel index picks an extreme, where a colour comes from, or how far a
 * byte block is read.
 */
using System;
using System.Runtime.InteropServices;
using WeldaTix.Model.Images;
using WeldaTix.Model.Video;
using Xunit;

namespace CamReport.Tests
{
    /// <summary>
    /// The native libraries through the program's DllImports. Palette and FormeViewModel hold WPF fields and
    /// cannot load under Mono, so their exports are declared here with the signatures of Palette.cs and
    /// FormeViewModel.cs.
    /// </summary>
    public class BibliothequesNativesTests
    {
        /// <summary>
        /// pixels is [In, Out], so the native side writes its colours back into this managed
        /// buffer, stride bytes per row.
        /// </summary>
        [DllImport("CamReport_PaletteLib_x86.dll")]
        private static extern void calculerCouleurImage(int width, int height, int stride, [In] float[,] temperatures, [In, Out] byte[] pixels, float tempMin, float tempMax, float borneInfPalette, float borneSupPalette, [In] Couleur[] paletteCouleur);

        [DllImport("CamReport_PaletteLib_x86.dll")]
        private static extern void calculerCouleurImageAvecIsotherme(int width, int height, int stride, [In] float[,] temperatures, [In, Out] byte[] pixels, float tempMin, float tempMax, float borneInfPalette, float borneSupPalette, float isothermeMin, float isothermeMax, byte isothermeOpacity, Couleur isothermeColor, [In] Couleur[] paletteCouleur);

        /// <summary>
        /// The order is max before min, then the mean; taille bounds how many values of donnees are
        /// read.
        /// </summary>
        [DllImport("CamReport_ImageVideoIRLib_x86.dll")]
        private static extern void MinMaxMoyForme(float[] donnees, ref float max, ref float min, ref float moy, int taille);

        [Fact]
        public void LaCouleurDUnPixelVientDeLaPaletteEntreSesBornes()
        {
            // Index 0 is the hot end of the table.
            var palette = new Couleur[2000];
            palette[0] = new Couleur { A = 255, R = 255, G = 255, B = 255 };
            palette[1500] = new Couleur { A = 255, G = 255 };
            var temperatures = new float[,] { { 45f, 25f } };
            var pixels = new byte[8];
            // Byte 7 is set to 9 to show that neither call writes the fourth byte of the second
            // pixel.
            pixels[7] = 9;

            // Called as Palette.couleurImage calls it: lower bound, then upper bound.
            calculerCouleurImage(2, 1, 8, temperatures, pixels, 0f, 50f, 20f, 40f, palette);
            // 45 is above the upper bound 40, so it takes palette[0]. 25 sits at (40 − 25) / 20 ·
            // 2000 = 1500, the green entry. Full 255 channels come out as 254.
            Assert.Equal(new byte[] { 254, 254, 254, 0, 254, 0, 0, 9 }, pixels);

            calculerCouleurImageAvecIsotherme(2, 1, 8, temperatures, pixels, 0f, 50f, 20f, 40f, 44f, 46f, 255, new Couleur { A = 255, B = 255 }, palette);
            // 45 lies inside the isotherm 44–46 at full opacity and takes its blue; 25 lies
            // outside and keeps its palette colour.
            Assert.Equal(new byte[] { 0, 0, 254, 0, 254, 0, 0, 9 }, pixels);
        }

        [Fact]
        public void LaCorrectionRadiometriqueSuitEmissiviteEtTransmittance()
        {
            float t = 30f, corrigee = 0f;
            GrandeursPhysiques.InfluenceCorrectionFluxSimple(0.7, 0.8f, 30f, 30f, ref t, ref corrigee);
            // When the scene equals the reflected temperature, correcting for emissivity leaves
            // the value unchanged: 30 stays 30.
            Assert.Equal(30f, corrigee, 3);

            // Emissivity 0.8, reflected 30, transmittance 1: a hotter scene is corrected upwards.
            var source = new float[,] { { 30f, 60f } };
            var resultat = new float[1, 2];
            GrandeursPhysiques.CalculerTableauTemperature1958(new GrandeursPhysiques(0.8f, 30f, 1f), source, resultat);
            Assert.Equal(30f, resultat[0, 0], 3);
            Assert.InRange(resultat[0, 1], 65f, 70f);
            // With emissivity 1 there is nothing to correct, so 60 stays 60.
            GrandeursPhysiques.CalculerTableauTemperature1958(new GrandeursPhysiques(1f, 30f, 1f), source, resultat);
            Assert.Equal(60f, resultat[0, 1], 3);
        }

        [Fact]
        public void LesPixelsFlottantsSontCopiesJusquALaFinDuBloc()
        {
            var octets = new byte[3 + 16];
            for (int i = 0; i < 4; i++) BitConverter.GetBytes(1.5f * i).CopyTo(octets, 3 + 4 * i);
            var donnees = new float[2, 2];
            // The floats start at offset 3 and fill the array row by row: 0, 1.5, 3, 4.5.
            ImageVideoIR.TbPixels(donnees, octets, 2, 2, 3, octets.Length);
            Assert.Equal(new float[,] { { 0f, 1.5f }, { 3f, 4.5f } }, donnees);

            donnees[1, 1] = -1f;
            // With the block one byte short, the last float would cross its end, so that pixel
            // keeps its −1.
            ImageVideoIR.TbPixels(donnees, octets, 2, 2, 3, octets.Length - 1);
            Assert.Equal(-1f, donnees[1, 1]);
        }

        [Fact]
        public void LesStatistiquesDUneImageGardentLaPlaceRelativeDesBornes()
        {
            var temperatures = new float[,] { { 10f, 0f, 80f }, { 30f, 40f, 80f } };
            float ajMin = 20f, ajMax = 40f, min = 10f, max = 50f, moy = 0f;
            int minX = 0, minY = 0, maxX = 0, maxY = 0;
            // Ids as the camera gives them: row-major pixel index.
            ImageVideoIR.CalculerStatImageIR(3, 2, ref ajMin, ref ajMax, 1, 5, temperatures, ref min, ref max, ref moy, ref minX, ref minY, ref maxX, ref maxY);
            // Mean = (10 + 0 + 80 + 30 + 40 + 80) / 6 = 40.
            Assert.Equal(new[] { 0f, 80f, 40f }, new[] { min, max, moy });
            // Id 1 gives (1, 0). Id 5 gives (2, 1), the second 80 rather than the first at (2, 0).
            Assert.Equal(new[] { 1, 0, 2, 1 }, new[] { minX, minY, maxX, maxY });
            Assert.Equal(20f, ajMin);
            // 20 sat a quarter of the way along the old range 10–50, and 40 three quarters. On the
            // new range 0–80 that gives 20 and 60.
            Assert.Equal(60f, ajMax);

            // Ids outside the image: the first extreme in row order; unset bounds take the full range.
            ajMin = 0f;
            ImageVideoIR.CalculerStatImageIR(3, 2, ref ajMin, ref ajMax, -1, 6, temperatures, ref min, ref max, ref moy, ref minX, ref minY, ref maxX, ref maxY);
            Assert.Equal(new[] { 1, 0, 2, 0 }, new[] { minX, minY, maxX, maxY });
            Assert.Equal(new[] { 0f, 80f }, new[] { ajMin, ajMax });

            // A shape's pixels: only the first taille values count.
            MinMaxMoyForme(new[] { 12f, -4f, 31f, 5f, 99f }, ref max, ref min, ref moy, 4);
            // (12 − 4 + 31 + 5) / 4 = 11; the 99 beyond taille is ignored.
            Assert.Equal(new[] { 31f, -4f, 11f }, new[] { max, min, moy });
        }
    }
}
