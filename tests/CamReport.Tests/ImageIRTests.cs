/*
 * Synthetic IR blocks built with the OctetsIR helpers are parsed by ChunkInfo, ChunkImgc and
 * ChunkData. The tests check the fields read from each layout, whether 16-bit counts or floats,
 * and that a block whose checksum no longer matches is refused. A further test appends the IR
 * chunks to a minimal PNG and walks the file chunk by chunk, checking each CRC. The last test
 * covers the vernier maths of a line cursor.
 */
using System;
using System.IO;
using System.Text;
using WeldaTix.Model;
using WeldaTix.Model.Images;
using WeldaTix.Model.Images.Chunk;
using Xunit;

namespace CamReport.Tests
{
    /// <summary>
    /// The blocks of an IR image file (ImageIR itself holds WPF fields and cannot load under Mono).
    /// </summary>
    public class ImageIRTests
    {
        [Fact]
        public void LesBlocsDUneImageIRDonnentTemperaturesCameraEtBluetooth()
        {
            byte[] info = OctetsIR.Info(40);
            var chunkInfo = new ChunkInfo(info, 0, info.Length, true);
            Assert.Equal("CA1958-TEST", chunkInfo.IDENT_);
            Assert.Equal("SENSSN_000001", chunkInfo.SENSID_);

            var imgc = new ChunkImgc(OctetsIR.Imgc16(2, 2, 100, 2000, 4500, 5000, 1000, 7000), 0, true, 0);
            // The expected temperatures fit (count − 2000) / 100: 4500 gives 25, 5000 gives 30,
            // 1000 gives −10 and 7000 gives 50. The rows are filled in the order the counts are
            // given.
            Assert.Equal(new float[,] { { 25, 30 }, { -10, 50 } }, imgc.Donnees);

            // Three Bluetooth devices: only the one in use and connected is kept, without its empty measure slot.
            byte[] data = OctetsIR.Data16(4500, 1732);
            OctetsIR.U16(data, 1228, 1);
            int dev = 1288;
            OctetsIR.I32(data, dev, 1);
            Encoding.ASCII.GetBytes("Pince").CopyTo(data, dev + 26);
            data[dev + 56] = 1;
            OctetsIR.F32(data, dev + 64, 12.5f);
            OctetsIR.I32(data, dev + 72, 2);
            OctetsIR.I32(data, dev + 116 + 12, 1);
            OctetsIR.I32(data, dev + 148, 2);
            data[dev + 148 + 56] = 1;
            OctetsIR.I32(data, dev + 296, 1);
            // The checksum is added only after every field has been written, so that the block is
            // accepted.
            var chunkData = new ChunkData(OctetsIR.AvecChecksum(data), 0, imgc, data.Length);

            Assert.Equal(0, chunkData.Origin);
            Assert.Equal(new DateTime(1970, 1, 2), chunkData.AcqDateTime);
            Assert.Equal(25f, chunkData.EnvReflectedAmbientTemp);
            Assert.Equal(0.95f, chunkData.EnvEmissivity);
            var appareil = Assert.Single(chunkData.Bluetooth.ListBTDevice);
            Assert.Equal("Pince", appareil.Name);
            // The kept device has two measure slots: the filled one, with 12.5, and a second one
            // marked unused.
            Assert.Equal(2, appareil.ListMeasure.Count);
            Assert.Equal(12.5f, appareil.ListMeasure[0].value);
            Assert.Equal(e_BtMeasureUse.BT_MEAS_UNUSED, appareil.ListMeasure[1].use);

            // A byte changed after the checksum was written: the block is refused.
            data[500]++;
            // Any exception type passes, since the test only checks that the block is refused.
            Assert.ThrowsAny<Exception>(() => new ChunkData(data, 0, imgc, data.Length));
        }

        [Fact]
        public void LExportPngAjouteInfoDataImgcPuisIendAvecLeursCrc()
        {
            string chemin = Path.GetTempFileName();
            try
            {
                // A PNG reduced to its signature and IEND.
                var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
                File.WriteAllBytes(chemin, png);
                using (var fs = new FileStream(chemin, FileMode.Open, FileAccess.ReadWrite))
                {
                    // The chunk walk below finds inFO right after the signature, so the appended
                    // chunks take the place of the PNG's original IEND instead of following it.
                    Screenshot.AppendChunkInfo(fs, OctetsIR.Info());
                    Screenshot.AppendChunkData(fs, new byte[3500]);
                    Screenshot.AppendChunkImgc(fs, new byte[16], 2, 2);
                    Screenshot.AppendChunkIend(fs);
                }

                byte[] fichier = File.ReadAllBytes(chemin);
                int index = 8;
                foreach (var attendu in new[] { "inFO", "daTA", "imGC", "IEND" })
                {
                    // Each chunk is read as a 4-byte length, a 4-byte type, the data, and a 4-byte
                    // CRC.
                    int longueur = LectureFichier.ValeurChamp(fichier, index, 4, false);
                    Assert.Equal(attendu, Encoding.ASCII.GetString(fichier, index + 4, 4));
                    var typeEtDonnees = new byte[longueur + 4];
                    Array.Copy(fichier, index + 4, typeEtDonnees, 0, typeEtDonnees.Length);
                    // As in PNG, the CRC covers the type and the data, not the length.
                    Screenshot.ChunkCrcCalculation(typeEtDonnees, typeEtDonnees.Length, out ulong crc);
                    Assert.Equal((uint)crc, (uint)LectureFichier.ValeurChamp(fichier, index + 8 + longueur, 4, false));
                    // The 12 extra bytes are the length, type and CRC fields around the data.
                    index += 12 + longueur;
                }
                // The walk must land exactly on the end of the file, so nothing follows the new
                // IEND.
                Assert.Equal(fichier.Length, index);
                Assert.Equal(0xAE426082u, (uint)LectureFichier.ValeurChamp(fichier, index - 4, 4, false));
            }
            finally
            {
                File.Delete(chemin);
            }
        }

        [Fact]
        public void LeBlocDe3500OctetsSeLitAvecLesChampsFlottantsDeSaDisposition()
        {
            var imgc = new ChunkImgc(OctetsIR.Imgc16(1, 1, 100, 2000, 4500), 0, true, 0);

            // Other lengths: the 16-bit layout, values in counts of the image block.
            byte[] data16 = OctetsIR.Data16(4500);
            OctetsIR.U16(data16, 112, 5000);
            OctetsIR.U16(data16, 1184, 7000);
            OctetsIR.U16(data16, 1186, 1000);
            var chunk16 = new ChunkData(OctetsIR.AvecChecksum(data16), 0, imgc, data16.Length);
            Assert.Equal(0, chunk16.Origin);
            // The same count rule as the image block applies here: 5000 gives 30, 7000 gives 50
            // and 1000 gives −10.
            Assert.Equal(30f, chunk16.CursIsoRef);
            Assert.Equal(50f, chunk16.DispPaletteMax);
            Assert.Equal(-10f, chunk16.DispPaletteMin);

            // 3500 bytes: the 1958 layout, its floats read as floats.
            byte[] data1958 = OctetsIR.Data1958(21.5f, 19f);
            OctetsIR.F32(data1958, 244, 30f);
            OctetsIR.F32(data1958, 248, 600f);
            OctetsIR.F32(data1958, 1948, 50f);
            OctetsIR.F32(data1958, 1952, -10f);
            OctetsIR.U16(data1958, 364, 1250);
            var chunk1958 = new ChunkData(OctetsIR.AvecChecksum(data1958), 0, imgc, data1958.Length);
            // A 3500-byte block is read with the 1958 layout, reported as Origin 1.
            Assert.Equal(1, chunk1958.Origin);
            Assert.Equal(30f, chunk1958.CursIsoRef);
            Assert.Equal(3f, chunk1958.CursIsoWidth);
            Assert.Equal(50f, chunk1958.DispPaletteMax);
            Assert.Equal(-10f, chunk1958.DispPaletteMin);
            Assert.Equal(21.5f, chunk1958.EnvReflectedAmbientTemp);
            Assert.Equal(19f, chunk1958.EnvAtmospheriqueTemp);
            // The 16-bit value 1250 is read back as a distance of 12.5.
            Assert.Equal(12.5f, chunk1958.EnvDistance);
        }

        [Fact]
        public void LOrigineDuBlocImageChoisitComptes16BitsOuFlottants()
        {
            // Origin 1: w, h, 4, a skipped extra field, then float32 °C.
            var flottants = new byte[14 + 8];
            // The header holds width 2, height 1 and the value 4.
            OctetsIR.U16(flottants, 0, 2); OctetsIR.U16(flottants, 2, 1); OctetsIR.U16(flottants, 4, 4);
            // The 4-byte extra field ends at byte 14, where the two float pixels begin.
            OctetsIR.I32(flottants, 6, 4);
            OctetsIR.F32(flottants, 14, 21.25f);
            OctetsIR.F32(flottants, 18, -3.5f);
            var imgcFlottant = new ChunkImgc(flottants, 0, true, 1);
            Assert.Equal(new float[,] { { 21.25f, -3.5f } }, imgcFlottant.Donnees);
            // Float pixels are already in °C, so the gain is 1.
            Assert.Equal(1f, imgcFlottant.GainA);

            // A block shorter than its pixels is refused.
            Assert.Throws<InvalidDataException>(() => new ChunkImgc(OctetsIR.Imgc16(2, 2, 100, 2000, 4500), 0, true, 0));
        }

        [Fact]
        public void LeVernierDUneLigneSePlaceEnFractionDuSegment()
        {
            // Cursor type 4 of an IR image: a line across the image with a vernier at the cursor.
            var debut = new System.Windows.Point(0, 5);
            var fin = new System.Windows.Point(320, 5);
            // Along the 320-pixel horizontal line, the point at x = 80 lies at 80 / 320 = 0.25 of
            // the segment.
            Assert.Equal(0.25, Mesures.GetPourcentageVernierByPoint(debut, fin, new System.Windows.Point(80, 5)));
            Assert.Equal(new System.Windows.Point(80, 5), Mesures.GetVernierPoint(debut, fin, 0.25));
            // A point past the end, and off the line, is brought back to the segment's end point.
            Assert.Equal(new System.Windows.Point(320, 5), Mesures.CorrectionVernier(debut, fin, new System.Windows.Point(400, 9)));
        }
    }
}
