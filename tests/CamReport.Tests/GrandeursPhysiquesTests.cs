/*
 * Physical parameters are read from a synthetic data block and used to remap a row of
 * temperatures. The test checks that identical parameters leave the values unchanged, that a lower
 * emissivity moves only values away from the reflected temperature, and that the result is clamped
 * to the bounds given. It also checks that transmittance falls with the last and the second
 * constructor arguments, and that flux conversion round-trips.
 */
using WeldaTix.Model.Images;
using WeldaTix.Model.Images.Chunk;
using Xunit;

namespace CamReport.Tests
{
    public class GrandeursPhysiquesTests
    {
        [Fact]
        public void ChangerLesGrandeursPhysiquesRemesureLesTemperatures()
        {
            var imgc = new ChunkImgc(OctetsIR.Imgc16(1, 1, 100, 2000, 4500), 0, true, 0);
            byte[] data = OctetsIR.Data16(4500);
            // Byte 144 of the data block is set to the character '2' before the checksum is added.
            data[144] = (byte)'2';
            var initiales = new GrandeursPhysiques(new ChunkData(OctetsIR.AvecChecksum(data), 0, imgc, data.Length));
            // Type '2' takes the second user emissivity; distance 0 gives transmittance 1.
            Assert.Equal(0.5f, initiales.Emissivite);
            Assert.Equal(25f, initiales.TempAmbiantReflect);
            Assert.Equal(1f, initiales.Transmittance);

            var source = new float[,] { { 25f, 60f } };
            var resultat = new float[1, 2];
            // The second set of parameters is a copy of the first, so the temperatures must come
            // back unchanged.
            GrandeursPhysiques.CalculerTableauTemperature(initiales, new GrandeursPhysiques(initiales), source, resultat, -40, 500);
            Assert.Equal(25f, resultat[0, 0], 2);
            Assert.Equal(60f, resultat[0, 1], 2);

            // Lower emissivity: a scene hotter than the reflected temperature is hotter still, one at it stays.
            GrandeursPhysiques.CalculerTableauTemperature(initiales, new GrandeursPhysiques(0.25f, 50f, 25f, 0f), source, resultat, -40, 500);
            // The 25 °C pixel equals the reflected temperature of 25, so it keeps its value when
            // emissivity changes.
            Assert.Equal(25f, resultat[0, 0], 2);
            Assert.True(resultat[0, 1] > 70f);
            // Clamped to the range given.
            GrandeursPhysiques.CalculerTableauTemperature(initiales, new GrandeursPhysiques(0.25f, 50f, 25f, 0f), source, resultat, -40, 65);
            // With the upper bound at 65, the pixel that went above 70 is written as 65.
            Assert.Equal(65f, resultat[0, 1]);

            // Farther and more humid air lets less through.
            float proche = new GrandeursPhysiques(0.5f, 50f, 20f, 10f).Transmittance;
            float loin = new GrandeursPhysiques(0.5f, 50f, 20f, 100f).Transmittance;
            // Only the last argument differs between proche and loin, and only the second between
            // loin and humide.
            float humide = new GrandeursPhysiques(0.5f, 90f, 20f, 100f).Transmittance;
            Assert.True(1f > proche && proche > loin && loin > humide && humide > 0.01f);

            // TempMin and TempMax are static, so they are set before the round trip, which must
            // give back 37 to three decimals.
            FluxCalculate.TempMin = -40;
            FluxCalculate.TempMax = 500;
            Assert.Equal(37.0, FluxCalculate.FluxToTemperature(FluxCalculate.TemperatureToFlux(37.0)), 3);
        }
    }
}
