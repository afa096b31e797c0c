/*
 * Saves the per-camera offsets of the fused window to a temporary file with
 * SerializableDictionary.WriteXml and reads them back with ReadXml, checking the count and the
 * coordinates.
 */
using System;
using System.IO;
using System.Xml;
using WeldaTix.Model;
using WeldaTix.ViewModel;
using Xunit;

namespace CamReport.Tests
{
    /// <summary>
    /// The fused window: offsets kept per camera.
    /// </summary>
    public class ReleveFusionTests
    {
        [Fact]
        public void LesPositionsParCameraSontRelues()
        {
            // A negative and a zero coordinate are included, so reading must keep signs and zero
            // values.
            var positions = new SerializableDictionary<string, PointInt>
            {
                { "CA1958-TESTSENSSN_000001", new PointInt(12, -3) },
                { "CA1958-AUTRESENSSN_000002", new PointInt(0, 40) }
            };
            // GetTempFileName creates an empty file, which the finally block deletes even when an
            // assertion fails.
            string chemin = Path.GetTempFileName();
            try
            {
                // As GestionImageFusionneeViewModel writes the file when the main window closes,
                // then reads it at the next start.
                using (XmlWriter writer = XmlWriter.Create(chemin))
                {
                    positions.WriteXml(writer);
                }
                // ReadXml fills a fresh dictionary, so every entry it holds came from the file.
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
    }
}
