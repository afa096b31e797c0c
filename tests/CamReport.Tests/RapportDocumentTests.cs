/*
 * Runs the Word report path from start to finish. GemBoxHelper loads a .docx, replaces <<<Name>>>
 * markers, merges pages with BuildDocument and saves to Word or PDF. Each result is then reopened
 * with the Open XML SDK to check its paragraphs, sections and headers. Every test instance creates
 * its own temporary folder in the constructor and deletes it, with its contents, in Dispose, so
 * filled files never land beside the templates. Templates come from the fr-FR folder under the
 * test binaries, so they must be present there.
 */
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using WeldaTix.Model.Helpers;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace CamReport.Tests
{
    /// <summary>
    /// The report document through GemBoxHelper and the shipped Word templates (the page threads
    /// themselves hold WPF types and cannot load under Mono).
    /// </summary>
    public class RapportDocumentTests : IDisposable
    {
        /// <summary>
        /// Shipped templates, found from the base directory of the test binaries rather than from
        /// the current directory.
        /// </summary>
        private static readonly string Modeles = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ressources", "TemplateWord", "fr-FR");
        /// <summary>
        /// xUnit builds a new instance for each test, and the GUID gives each one its own folder,
        /// so no two tests share a file.
        /// </summary>
        private readonly string dossier = Path.Combine(Path.GetTempPath(), "RapportDocumentTests_" + Guid.NewGuid().ToString("N"));

        public RapportDocumentTests()
        {
            Directory.CreateDirectory(dossier);
        }

        public void Dispose()
        {
            // The recursive delete removes every filled document the test wrote.
            Directory.Delete(dossier, true);
        }

        /// <summary>
        /// Joins the inner text of every body paragraph with newlines, from a read-only open.
        /// Header parts are not read, so header text has to be checked through HeaderParts.
        /// </summary>
        private static string Texte(string docx)
        {
            using (var document = WordprocessingDocument.Open(docx, false))
            {
                return string.Join("\n", document.MainDocumentPart.Document.Body.Descendants<W.Paragraph>().Select(p => p.InnerText));
            }
        }

        [Fact]
        public void LaPageDeGardeLivreeSeRemplitEtSEnregistreSansToucherAuModele()
        {
            string modele = Path.Combine(Modeles, "Standard-PageDeGarde.docx");
            // Snapshot of the template bytes, compared at the end to show that filling and saving
            // only change the loaded copy.
            byte[] avant = File.ReadAllBytes(modele);

            // The text markers the cover page thread fills (PageDeGardeThread.RemplirInformations);
            // an empty comment (null) only takes its marker away.
            string[] marqueurs = { "Title", "CompanyName", "CompanyAddress", "CompanyPhone", "ControllerName", "ControllerPhone",
                                   "ControllerEMail", "CameraModel", "CameraNumberSeries", "Date" };
            // Each value starts with "valeur " so it can be found again in the saved text.
            var page = GemBoxHelper.LoadFile(modele);
            foreach (string m in marqueurs)
                GemBoxHelper.Replace(page, "<<<" + m + ">>>", "valeur " + m);
            GemBoxHelper.Replace(page, "<<<Comments>>>", null);

            string rempli = Path.Combine(dossier, "garde.docx");
            GemBoxHelper.Save(page, rempli);

            // The lines that still hold "<<<" after filling must be exactly the logo one, so any
            // unfilled text marker would show up in the joined string.
            string texte = Texte(rempli);
            foreach (string m in marqueurs)
                Assert.Contains("valeur " + m, texte);
            // Only the logo's paragraph marker is left for the picture.
            Assert.Equal("<<<Logo>>>", string.Join("|", texte.Split('\n').Where(l => l.Contains("<<<"))));
            Assert.Equal(avant, File.ReadAllBytes(modele));
        }

        [Fact]
        public void UnMarqueurCoupeEnDeuxRunsEstRemplace()
        {
            // Word often splits a marker over runs of different formatting.
            string modele = Path.Combine(dossier, "coupe.docx");
            // Builds a minimal document whose "<<<Title>>>" marker is split across a plain run and
            // a bold run.
            using (var document = WordprocessingDocument.Create(modele, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new W.Document(new W.Body(
                    new W.Paragraph(new W.Run(new W.Text("Titre : <<<Ti")), new W.Run(new W.RunProperties(new W.Bold()), new W.Text("tle>>> fin") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }))));
            }

            var page = GemBoxHelper.LoadFile(modele);
            GemBoxHelper.Replace(page, "<<<Title>>>", "Rapport 2024");
            GemBoxHelper.Save(page, Path.Combine(dossier, "rempli.docx"));

            // The expected text shows that the replacement spans both runs and keeps the text
            // around it in order.
            Assert.Equal("Titre : Rapport 2024 fin", Texte(Path.Combine(dossier, "rempli.docx")));
        }

        [Fact]
        public void LeRapportAssembleGardeEtInspectionsDansLOrdreUneSectionChacune()
        {
            // The cover page and the first inspection get different words so their order can be
            // found in the merged text.
            var garde = GemBoxHelper.LoadFile(Path.Combine(Modeles, "Standard-PageDeGarde.docx"));
            GemBoxHelper.Replace(garde, "<<<Title>>>", "GARDE");
            var p1 = GemBoxHelper.LoadFile(Path.Combine(Modeles, "Standard-Inspection.docx"));
            GemBoxHelper.Replace(p1, "<<<InspectionName>>>", "PREMIERE");
            // The second page has a header of its own, with a marker.
            string avecEntete = Path.Combine(dossier, "entete.docx");
            // The template is copied and the copy edited, so the shipped file stays unchanged.
            File.Copy(Path.Combine(Modeles, "Standard-Inspection.docx"), avecEntete);
            using (var document = WordprocessingDocument.Open(avecEntete, true))
            {
                var main = document.MainDocumentPart;
                var entete = main.AddNewPart<HeaderPart>();
                entete.Header = new W.Header(new W.Paragraph(new W.Run(new W.Text("Inspection <<<InspectionName>>>"))));
                // Reuses the body's last section properties, or appends new ones, and puts a
                // default header reference to the new part first.
                var section = main.Document.Body.Elements<W.SectionProperties>().LastOrDefault() ?? main.Document.Body.AppendChild(new W.SectionProperties());
                section.PrependChild(new W.HeaderReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(entete) });
            }
            var p2 = GemBoxHelper.LoadFile(avecEntete);
            GemBoxHelper.Replace(p2, "<<<InspectionName>>>", "SECONDE");

            // A page whose thread produced nothing is skipped.
            string rapport = Path.Combine(dossier, "TemplateRempli.docx");
            // The null between p1 and p2 stands for a page with no output, which BuildDocument
            // must skip without failing.
            GemBoxHelper.Save(GemBoxHelper.BuildDocument(garde, new[] { p1, null, p2 }), rapport);

            string texte = Texte(rapport);
            // IndexOf gives -1 for a missing word, so g >= 0 together with the strict chain checks
            // that all three words are present and in cover, first, second order.
            int g = texte.IndexOf("GARDE"), a = texte.IndexOf("PREMIERE"), b = texte.IndexOf("SECONDE");
            Assert.True(g >= 0 && g < a && a < b);
            using (var document = WordprocessingDocument.Open(rapport, false))
            {
                // Each part keeps its own section, so each starts on a new page.
                Assert.Equal(3, document.MainDocumentPart.Document.Body.Descendants<W.SectionProperties>().Count());
                // Only the second inspection's header exists, and its marker was replaced as well,
                // which shows Replace reaches header text too.
                Assert.Equal("Inspection SECONDE", string.Join("|", document.MainDocumentPart.HeaderParts.Select(h => h.Header.InnerText)));
            }
        }

        [Fact]
        public void LExportPdfChoisitLeFormatParLExtension()
        {
            string rapport = Path.Combine(dossier, "TemplateRempli.docx");
            GemBoxHelper.Save(GemBoxHelper.LoadFile(Path.Combine(Modeles, "Standard-Inspection.docx")), rapport);

            // ApercuViewModel.DoEnregistrerPdf: the same call as the Word export, with a .pdf name.
            string pdf = Path.Combine(dossier, "rapport.pdf");
            // The overload that takes two paths chooses the output format from the target's .pdf
            // extension.
            GemBoxHelper.Save(rapport, pdf);

            byte[] octets = File.ReadAllBytes(pdf);
            // Every PDF file starts with the bytes "%PDF".
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(octets, 0, 4));
        }
    }
}
