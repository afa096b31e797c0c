/*
 * Covers the IR video and streaming paths. EcrireVideo writes a one-frame .vid file, and LireVideo
 * reads it back field by field to build an ImageVideoIR, whose temperatures, extremes and palette
 * bounds are then checked. The last test runs a session against the simulated camera on loopback.
 * It then runs against a silent UDP socket and expects OpenFlux to fail with a SocketException
 * within ten seconds.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using WeldaTix.Model;
using WeldaTix.Model.Images;
using WeldaTix.Model.Images.Chunk;
using WeldaTix.Model.Streaming;
using WeldaTix.Model.Video;
using WeldaTix.Model.Video.Chunk;
using Xunit;

namespace CamReport.Tests
{
    /// <summary>
    /// Both video tests use the same file layout from EcrireVideo and differ only in the database
    /// bytes and the bounds passed in.
    /// </summary>
    public class VideoEtFluxTests
    {
        /// <summary>
        /// Database size written in the .vid header and expected from the camera's database reply.
        /// </summary>
        private const int TailleDatabase = 3500;

        /// <summary>
        /// .vid with one 3×2 frame: ".IRVID", 0, 0, image count, database size, frame size, inFO 178, database,
        /// then the 128-byte frame header and the floats.
        /// </summary>
        private static string EcrireVideo(float[] pixels, int idMin, int idMax, byte[] database)
        {
            // One frame is its header plus one 4-byte float per pixel, so 128 + 4 × 6 = 152 bytes
            // for six pixels.
            int tailleImage = ImageVideoIR.HEADER_SIZE + 4 * pixels.Length;
            // 198 is the 20-byte file header plus the 178-byte inFO block, and the database and
            // then the frame follow.
            var fichier = new byte[198 + TailleDatabase + tailleImage];
            Encoding.ASCII.GetBytes(".IRVID").CopyTo(fichier, 0);
            OctetsIR.I32(fichier, 8, 1);
            OctetsIR.I32(fichier, 12, TailleDatabase);
            OctetsIR.I32(fichier, 16, tailleImage);
            OctetsIR.Info().CopyTo(fichier, 20);
            // AvecChecksum writes the checksum into the database's first four bytes before the
            // block is copied in.
            OctetsIR.AvecChecksum(database).CopyTo(fichier, 198);
            int image = 198 + TailleDatabase;
            // The frame header holds acquisition number 7 at 0, then the two dimensions 2 and 3 as
            // 16-bit values at 4 and 6.
            OctetsIR.I32(fichier, image, 7);
            OctetsIR.U16(fichier, image + 4, 2);
            OctetsIR.U16(fichier, image + 6, 3);
            // The coldest and hottest pixel indexes are in row-major order. With rows of three, 3
            // is (0,1) holding 19 and 2 is (2,0) holding 35.5.
            OctetsIR.I32(fichier, image + 108, idMin);
            OctetsIR.I32(fichier, image + 112, idMax);
            for (int i = 0; i < pixels.Length; i++) OctetsIR.F32(fichier, image + ImageVideoIR.HEADER_SIZE + 4 * i, pixels[i]);
            string chemin = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vid");
            File.WriteAllBytes(chemin, fichier);
            return chemin;
        }

        /// <summary>Reads the header and database as VideoIR does, then the frame; returns the palette bounds it leaves.</summary>
        private static ImageVideoIR LireVideo(string chemin, ref float ajustementMin, ref float ajustementMax)
        {
            // The stream goes by ref to ImageVideoIR, which reads the frame from it. The finally
            // block closes it and deletes the file in every case.
            var fs = new FileStream(chemin, FileMode.Open, FileAccess.Read);
            try
            {
                byte[] entete = LectureFichier.getByteTabFromFileStream(fs, 20, 0);
                // Database and frame sizes are the 4-byte fields at 12 and 16 of the file header.
                int tailleDatabase = LectureFichier.ValeurChamp(entete, 12, 4, true);
                int tailleImage = LectureFichier.ValeurChamp(entete, 16, 4, true);
                var info = new ChunkInfo(LectureFichier.getByteTabFromFileStream(fs, 178, 20), 0, 178, true);
                Assert.Equal("CA1958-TEST", info.IDENT_);
                var database = new ChunkDataVideo(LectureFichier.getByteTabFromFileStream(fs, tailleDatabase, 198), 0, tailleDatabase);
                // The database parses to emissivity 1, as Data1958 built it.
                Assert.Equal(1f, new GrandeursPhysiques(database).Emissivite);
                var paletteInfo = new PaletteInfo();
                // The frame starts right after the database, at 198 + database size. The palette
                // bounds go in by ref, and their values afterwards are what the tests check.
                return new ImageVideoIR(198 + tailleDatabase, ref fs, tailleImage, ref database, ref paletteInfo, ref ajustementMin, ref ajustementMax);
            }
            finally
            {
                fs.Close();
                File.Delete(chemin);
            }
        }

        [Fact]
        public void UneImageDeVideoIRDonneSesTemperaturesEtSonMaximum()
        {
            var pixels = new[] { 20f, 21f, 35.5f, 19f, 22f, 23f };
            float ajustementMin = 0, ajustementMax = 0;
            ImageVideoIR image = LireVideo(EcrireVideo(pixels, 3, 2, OctetsIR.Data1958(20f, 20f)), ref ajustementMin, ref ajustementMax);

            Assert.Equal(7, image.HeaderImg.AcqNb);
            // Donnees is rows by columns, so the six floats fill two rows of three.
            Assert.Equal(new float[,] { { 20f, 21f, 35.5f }, { 19f, 22f, 23f } }, image.Donnees);
            Assert.Equal(35.5f, image.TempMax);
            Assert.Equal(19f, image.TempMin);
            // The extremes follow the header indexes: 2 gives (2,0) and 3 gives (0,1).
            Assert.Equal(2, image.TempMaxPoint.X);
            Assert.Equal(0, image.TempMaxPoint.Y);
            Assert.Equal(0, image.TempMinPoint.X);
            Assert.Equal(1, image.TempMinPoint.Y);
            // The sum is 20+21+35.5+19+22+23 = 140.5, and 140.5 / 6 ≈ 23.4167, compared to three
            // decimals.
            Assert.Equal(23.4167f, image.TempMoy, 3);
        }

        [Fact]
        public void LesBornesDePaletteVerrouilleesNeValentQueDansLaPlageDeLImage()
        {
            var pixels = new[] { 20f, 21f, 35.5f, 19f, 22f, 23f };
            byte[] database = OctetsIR.Data1958(20f, 20f);
            // The flag at 1960 is set, with an upper bound of 30 at 1948 and a lower bound of 20
            // at 1952. Both lie inside the image range 19–35.5, so they replace the adjustment
            // bounds.
            database[1960] = 1;
            OctetsIR.F32(database, 1948, 30f);
            OctetsIR.F32(database, 1952, 20f);
            float ajustementMin = 0, ajustementMax = 0;
            // AvecChecksum writes into the array it gets, so each run receives a copy and database
            // stays editable for the second case.
            LireVideo(EcrireVideo(pixels, 3, 2, (byte[])database.Clone()), ref ajustementMin, ref ajustementMax);
            Assert.Equal(20f, ajustementMin);
            Assert.Equal(30f, ajustementMax);

            // Upper bound above the image maximum: the bounds stay as they were.
            OctetsIR.F32(database, 1948, 40f);
            ajustementMin = 19f;
            ajustementMax = 35.5f;
            LireVideo(EcrireVideo(pixels, 3, 2, (byte[])database.Clone()), ref ajustementMin, ref ajustementMax);
            Assert.Equal(19f, ajustementMin);
            Assert.Equal(35.5f, ajustementMax);
        }

        /// <summary>
        /// Session with the camera stand-in (stubs/CameraIR) on 127.0.0.1:50010: ping, ident, video on, info and
        /// database replies of their exact sizes; OpenFlux then stops on the palette (PresentationCore), after
        /// which one image comes in five packets and gives the camera's own hottest pixel.
        /// </summary>
        [Fact]
        public void LeFluxDeLaCameraDonneInfoDatabaseEtUneImageComplete()
        {
            // The using block ends the simulated camera before its port is bound again below.
            using (var camera = new CameraIR.CameraSimulee())
            {
                camera.Demarrer();
                var client = new StreamingClient(null);
                Assert.True(client.setIpAddress(127, 0, 0, 1));

                // OpenFlux is expected to throw, yet the info and database replies it received
                // stay on the client and are checked next.
                Assert.ThrowsAny<Exception>(() => client.OpenFlux());
                Assert.Equal(178, client.ChunkInFOByte.Length);
                Assert.Equal(TailleDatabase, client.DatabaseByte.Length);
                Assert.Equal("CA1958-SIM", new ChunkInfo(client.ChunkInFOByte, 0, 178, true).IDENT_);

                Assert.True(client.getImage());
                Assert.Equal(0, client.NbErrorImage);
                // A byte count equal to a full frame shows that all the packets were joined.
                Assert.Equal(StreamingClient.TAILLE_IMAGE_OCTETS, client.LastImageByte.Length);
                // The expected frame is rebuilt from the acquisition number in the received
                // header, so the test does not depend on which frame arrived.
                byte[] attendue = CameraIR.CameraSimulee.Image(client.LastImage.HeaderImg.AcqNb);
                // The hottest-pixel index at offset 112 gives the expected value, its column as
                // the index modulo the width and its row as the index divided by the width.
                int idMax = BitConverter.ToInt32(attendue, 112);
                Assert.Equal(BitConverter.ToSingle(attendue, CameraIR.CameraSimulee.TailleEnteteImage + 4 * idMax), client.LastImage.TempMax);
                Assert.Equal(idMax % CameraIR.CameraSimulee.Largeur, client.LastImage.TempMaxPoint.X);
                Assert.Equal(idMax / CameraIR.CameraSimulee.Largeur, client.LastImage.TempMaxPoint.Y);
            }

            // A camera that never answers the identification ends the opening after the socket's wait.
            using (new UdpClient(new IPEndPoint(IPAddress.Loopback, CameraIR.CameraSimulee.PortCamera)))
            {
                var client = new StreamingClient(null);
                Assert.True(client.setIpAddress(127, 0, 0, 1));
                // OpenFlux runs on its own thread so the test can bound the wait, with the port
                // held by a socket that never replies.
                Task ouverture = Task.Factory.StartNew(() => client.OpenFlux(), TaskCreationOptions.LongRunning);
                // WhenAny returns the opening task only if it finished first. If the delay wins,
                // the opening is still waiting after ten seconds.
                Assert.Same(ouverture, Task.WhenAny(ouverture, Task.Delay(10000)).Result);
                // The faulted task wraps the SocketException in an AggregateException.
                Assert.IsType<SocketException>(ouverture.Exception.InnerException);
            }
        }
    }
}
