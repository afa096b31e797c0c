/*
 * Tests readings-screen logic that needs no window. It covers the visible-image path derived from
 * an IR file name and the listing of a folder's files. It also checks conversion and formatting of
 * Temperature values, the physical-quantities view model writing back to its model, and a
 * Bluetooth measure shown with a unit prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WeldaTix.Model;
using WeldaTix.Model.Images;
using WeldaTix.ViewModel;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.Releve;
using Xunit;

namespace CamReport.Tests
{
    /// <summary>
    /// The logic beneath the readings screen that runs without WPF: the visible image of an IR
    /// file, the explorer, units, physical quantities and Bluetooth values.
    /// </summary>
    public class ReleveTests
    {
        [Fact]
        public void LImageReelleEstCelleDuMemeNomSansLeSuffixeIR()
        {
            // "_IR" is removed before the given extension. Comparing against Uri.LocalPath keeps
            // the expected path in the platform's own form.
            string chemin = GestionImageEtVideoViewModel.GetLocalPathImageNum(new Uri("file:///d/IMG1_IR.bmp"), ".bmp");
            Assert.Equal(new Uri("file:///d/IMG1.bmp").LocalPath, chemin);
        }

        [Fact]
        public void LExplorateurListeTousLesFichiersDuDossier()
        {
            string dossier = Path.Combine(Path.GetTempPath(), "explorer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dossier, "sous-dossier"));
            try
            {
                File.WriteAllText(Path.Combine(dossier, "a_IR.png"), "");
                File.WriteAllText(Path.Combine(dossier, "b.vid"), "");
                File.WriteAllText(Path.Combine(dossier, "c.txt"), "");

                // Every file is listed whatever its extension, the subfolder is not, and a missing
                // folder gives an empty list instead of an exception.
                List<FileInfo> fichiers = ExplorerViewModel.ListerFichiers(dossier);
                Assert.Equal(new[] { "a_IR.png", "b.vid", "c.txt" }, fichiers.Select(f => f.Name).OrderBy(n => n, StringComparer.Ordinal));
                Assert.Empty(ExplorerViewModel.ListerFichiers(Path.Combine(dossier, "absent")));
            }
            finally
            {
                Directory.Delete(dossier, true);
            }
        }

        [Fact]
        public void LesTemperaturesSAffichentDansLUniteChoisie()
        {
            // 212 °F is 100 °C and 0 K is -273.15 °C, and Celsius returns the stored value in
            // degrees Celsius.
            Assert.Equal(100m, new Temperature("F", 212m).Celsius);
            Assert.Equal(-273.15m, new Temperature("K", 0m).Celsius);
            Assert.Equal("373.15 K", new Temperature(100m).ToString("K", CultureInfo.InvariantCulture, "F2"));
            Assert.Equal("212.0 °F", new Temperature(100m).ToString("F", CultureInfo.InvariantCulture, "F1"));
            // -274 °C is below absolute zero and is refused at construction, while an unknown unit
            // letter fails only when formatting.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Temperature(-274m));
            Assert.Throws<FormatException>(() => new Temperature(20m).ToString("X", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Minimal model with only the current quantities the view model reads and writes.
        /// </summary>
        private class Materiel : IMaterielModel
        {
            public GrandeursPhysiques GrandeursPhysiquesActuelles { get; set; }
        }

        [Fact]
        public void LaTransmittanceDuHublotChangeLaTransmittanceAffichee()
        {
            var materiel = new Materiel { GrandeursPhysiquesActuelles = new GrandeursPhysiques(0.95f, 50f, 20f, 2f) };
            var vm = new GrandeursPhysiquesViewModel(materiel);
            var notifiees = new List<string>();
            vm.PropertyChanged += (s, e) => notifiees.Add(e.PropertyName);

            // Setting the window transmittance raises its own change and then Transmittance,
            // writes the value through to the model, and lowers the overall transmittance.
            float avant = vm.Transmittance;
            vm.TransHublot = 0.5f;
            Assert.Equal(new[] { "TransHublot", "Transmittance" }, notifiees);
            Assert.Equal(0.5f, materiel.GrandeursPhysiquesActuelles.TransHublot);
            Assert.True(vm.Transmittance < avant);

            // Setting the same humidity again recomputes the air and keeps the window factor.
            float avecHublot = vm.Transmittance;
            vm.Humidite = 50f;
            Assert.Equal(avecHublot, vm.Transmittance);

            // The ambient field writes the reflected temperature of the model.
            vm.TempAmbiante = 31f;
            Assert.Equal(31f, materiel.GrandeursPhysiquesActuelles.TempAmbiantReflect);
        }

        [Fact]
        public void LaMesureBluetoothSAfficheAvecSonPrefixe()
        {
            // 0.0123 V is shown as 12.30 with the milli prefix and no space before the unit.
            Assert.Equal("12.30mV", new Measure(0.0123, "V", 4, 2).ToString(CultureInfo.InvariantCulture));
        }
    }
}
