/*
 * Checks the report screen's file helpers without running any view model constructor.
 * SetCollection refuses duplicates and survives a round trip through XmlSerializer and through
 * Serialization.Enregistrer/Charger. The recent-reports collection keeps at most six distinct
 * entries, newest first. A working folder zipped to .rap extracts back identically, and the
 * template listing filters files by pattern. Each instance works in its own temporary folder,
 * removed on Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using WeldaTix.Model;
using WeldaTix.Model.Rapport;
using WeldaTix.ViewModel;
using WeldaTix.ViewModel.Rapport;
using Xunit;

namespace CamReport.Tests
{
    /// <summary>
    /// The report screen's files: saved lists, recent reports, the .rap archive and the template
    /// folder. The view models themselves reach the main window and cannot be built under Mono.
    /// </summary>
    public class RapportEcranTests : IDisposable
    {
        private readonly string dossier = Path.Combine(Path.GetTempPath(), "RapportEcranTests_" + Guid.NewGuid().ToString("N"));

        public RapportEcranTests()
        {
            Directory.CreateDirectory(dossier);
        }

        public void Dispose()
        {
            Directory.Delete(dossier, true);
        }

        [Fact]
        public void LesListesDeTitresEtDAuteursGardentChaqueEntreeUneFoisEtSeRelisent()
        {
            // titres.xml, as RapViewModel writes and reads it.
            var titres = new SetCollection<string> { "Chaufferie", "Toiture" };
            // Adding an existing title, or assigning one at another index, leaves the list as it
            // was, so duplicates are refused both by Add and by the indexer.
            titres.Add("Chaufferie");
            titres[1] = "Chaufferie";
            Assert.Equal(new[] { "Chaufferie", "Toiture" }, titres);

            var xml = new XmlSerializer(typeof(SetCollection<string>));
            string fichierTitres = Path.Combine(dossier, "titres.xml");
            using (var ecrit = new StreamWriter(fichierTitres))
                xml.Serialize(ecrit, titres);
            // ArrayOfString is the root name XmlSerializer gives a string collection, so the saved
            // file reads as a plain list of strings.
            Assert.Contains("<ArrayOfString", File.ReadAllText(fichierTitres));
            using (var lu = new StreamReader(fichierTitres))
                Assert.Equal(titres, (SetCollection<string>)xml.Deserialize(lu));

            // auteurs.sauv; a first start has none.
            string fichierAuteurs = Path.Combine(dossier, "auteurs.sauv");
            // Loading a file that does not exist gives null instead of throwing.
            Assert.Null(Serialization.Charger<SetCollection<AuteurModel>>(fichierAuteurs));
            var auteurs = new SetCollection<AuteurModel> { new AuteurModel { NomAuteur = "Durand", Tel = "01", Mail = "d@x.fr" } };
            Serialization.Enregistrer(auteurs, fichierAuteurs);
            AuteurModel relu = Assert.Single(Serialization.Charger<SetCollection<AuteurModel>>(fichierAuteurs));
            // The tuple comparison checks all three fields of the reloaded author in one
            // assertion.
            Assert.Equal(("Durand", "01", "d@x.fr"), (relu.NomAuteur, relu.Tel, relu.Mail));
        }

        [Fact]
        public void LesRapportsRecentsSontSixAuPlusLePlusRecentDevantSansDoublon()
        {
            var historique = new ObservableNoDoublonWithRemplacementCollection<string>();
            // Eight inserts at the front leave only the six newest, r8 down to r3, because entries
            // beyond the sixth are dropped.
            for (int i = 1; i <= 8; i++)
                historique.Insert(0, "r" + i + ".rap");
            Assert.Equal(new[] { "r8.rap", "r7.rap", "r6.rap", "r5.rap", "r4.rap", "r3.rap" }, historique);

            // Saving or opening a listed report moves it to the front.
            historique.Insert(0, "r5.rap");
            // Inserting r5 again moves it instead of adding a copy, so the count stays six and r4
            // and r3 remain.
            Assert.Equal(new[] { "r5.rap", "r8.rap", "r7.rap", "r6.rap", "r4.rap", "r3.rap" }, historique);

            // HistoriqueSauvegarde.xml
            var xml = new XmlSerializer(typeof(ObservableNoDoublonWithRemplacementCollection<string>));
            var texte = new StringWriter();
            xml.Serialize(texte, historique);
            // The round trip through XML text must keep the same order.
            Assert.Equal(historique, (ObservableNoDoublonWithRemplacementCollection<string>)xml.Deserialize(new StringReader(texte.ToString())));
        }

        [Fact]
        public void UnDossierDeTravailZippeEnRapSeRetrouveALExtraction()
        {
            // A subfolder and a non-ASCII file name check that nested paths and name encoding
            // survive the archive.
            string source = Path.Combine(dossier, "ExtRepNormevex74S");
            Directory.CreateDirectory(Path.Combine(source, "sous"));
            File.WriteAllText(Path.Combine(source, "rapport.fab"), "rapport");
            File.WriteAllText(Path.Combine(source, "Façade_IR.wav"), "son");
            File.WriteAllText(Path.Combine(source, "sous", "autre.fab"), "autre");
            string rap = Path.Combine(dossier, "Essai.RAP");
            // An upper-case .RAP is accepted and .RAPx is refused, so a name that merely starts
            // with the extension is not enough.
            Assert.True(RapportModel.IsRapFile(new Uri(rap)));
            Assert.False(RapportModel.IsRapFile(new Uri(rap + "x")));

            // The zip methods touch no state of the view model, whose constructor needs the main
            // window: they run on an instance built without it.
            var vm = (OpenSaveRapViewModel)FormatterServices.GetUninitializedObject(typeof(OpenSaveRapViewModel));
            vm.CreateZipFromDirectory(source, rap);
            string extraction = Path.Combine(dossier, "ExtRepeNormevex74D");
            // Extraction goes to a separate folder, so the compared files can only come from the
            // archive.
            vm.ExtractAllZipSharpZipLib(rap, extraction);

            Assert.Equal("rapport", File.ReadAllText(Path.Combine(extraction, "rapport.fab")));
            Assert.Equal("son", File.ReadAllText(Path.Combine(extraction, "Façade_IR.wav")));
            Assert.Equal("autre", File.ReadAllText(Path.Combine(extraction, "sous", "autre.fab")));
        }

        [Fact]
        public void LeDossierDesModelesListeLesFichiersDInspection()
        {
            // Empty files are enough, because only the names are listed.
            File.WriteAllText(Path.Combine(dossier, "Standard-Inspection.docx"), "");
            File.WriteAllText(Path.Combine(dossier, "Standard-PageDeGarde.docx"), "");
            File.WriteAllText(Path.Combine(dossier, "Rapport-A-Inspection.docx"), "");

            // The pattern keeps both inspection templates and leaves out the cover page. Names are
            // sorted because enumeration order is not guaranteed.
            var inspections = ExplorerViewModel.ListerFichiers(dossier, "*-Inspection.docx").Select(f => f.Name).OrderBy(n => n);
            Assert.Equal(new[] { "Rapport-A-Inspection.docx", "Standard-Inspection.docx" }, inspections);
        }
    }
}
