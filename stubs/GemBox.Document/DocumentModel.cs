// Stand-in for GemBox.Document, written from the program's calls (GemBoxHelper, PageDeGardeThread,
// PageInspectionThread, CreationEtApercuThread, ApercuViewModel). The document work is done on an
// in-memory copy of the .docx with DocumentFormat.OpenXml.
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace GemBox.Document
{
    /// <summary>
    /// A Word document held in memory. The file it was loaded from is never written back.
    /// </summary>
    public sealed class DocumentModel
    {
        private MemoryStream flux;
        private ConditionalWeakTable<OpenXmlElement, Element> enveloppes = new ConditionalWeakTable<OpenXmlElement, Element>();

        // Pictures whose image part is added once they sit in a part (body, header or footer).
        internal readonly List<Picture> ImagesEnAttente = new List<Picture>();

        internal WordprocessingDocument Package { get; private set; }

        /// <summary>
        /// An empty document: a body with no paragraph.
        /// </summary>
        public DocumentModel()
        {
            flux = new MemoryStream();
            Package = WordprocessingDocument.Create(flux, WordprocessingDocumentType.Document);
            Package.AddMainDocumentPart().Document = new W.Document(new W.Body());
        }

        private DocumentModel(byte[] octets)
        {
            Ouvrir(octets);
        }

        public static DocumentModel Load(string path)
        {
            return new DocumentModel(File.ReadAllBytes(path));
        }

        public ContentRange Content => new ContentRange(this);

        internal W.Body Corps => Package.MainDocumentPart.Document.Body;

        /// <summary>
        /// The format follows the extension: .pdf and .xps give the stand-in renderings, anything
        /// else the .docx package.
        /// </summary>
        public void Save(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".pdf":
                    Save(path, SaveOptions.PdfDefault);
                    break;
                case ".xps":
                    Save(path, SaveOptions.XpsDefault);
                    break;
                default:
                    Preparer();
                    File.WriteAllBytes(path, Octets());
                    break;
            }
        }

        public void Save(string path, SaveOptions options)
        {
            Preparer();
            if (options.Format == SaveOptions.Formats.Pdf)
                PdfSortie.Ecrire(this, path);
            else
                EcrireXps(path);
        }

        // Own method so that WPF's assemblies are only loaded when an XPS file is asked for.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EcrireXps(string path)
        {
            XpsSortie.Ecrire(this, path);
        }

        /// <summary>
        /// The section, then (recursive) every block, row, cell and run of the body in document
        /// order, then the headers and footers with their content.
        /// </summary>
        public IEnumerable<Element> GetChildElements(bool recursive)
        {
            var resultat = new List<Element> { Envelopper(Corps) };
            if (recursive)
                Parcourir(Corps, resultat);

            foreach (var racine in RacinesEnTetes())
            {
                resultat.Add(Envelopper(racine));
                if (recursive)
                    Parcourir(racine, resultat);
            }
            return resultat;
        }

        private void Parcourir(OpenXmlElement parent, List<Element> resultat)
        {
            foreach (var enfant in parent.ChildElements)
            {
                if (enfant is W.Paragraph || enfant is W.Run || enfant is W.Table || enfant is W.TableRow || enfant is W.TableCell)
                    resultat.Add(Envelopper(enfant));

                // Text boxes inside runs are not walked.
                if (!(enfant is W.Run))
                    Parcourir(enfant, resultat);
            }
        }

        #region Wrappers

        /// <summary>
        /// The one wrapper of an OpenXml element, so that two look-ups give the same object.
        /// </summary>
        internal Element Envelopper(OpenXmlElement xml)
        {
            if (xml == null)
                return null;
            if (enveloppes.TryGetValue(xml, out Element existant))
                return existant;

            Element element;
            switch (xml)
            {
                case W.Body _: element = new Section(this, xml); break;
                case W.Header _: element = new HeaderFooter(this, xml); break;
                case W.Footer _: element = new HeaderFooter(this, xml); break;
                case W.Paragraph p: element = new Paragraph(this, p); break;
                case W.Run r: element = new Run(this, r); break;
                case W.Table t: element = new Tables.Table(this, t); break;
                case W.TableRow tr: element = new Tables.TableRow(this, tr); break;
                case W.TableCell tc: element = new Tables.TableCell(this, tc); break;
                default: element = new AutreElement(this, xml); break;
            }
            return element;
        }

        internal void Enregistrer(Element element)
        {
            enveloppes.Add(element.Xml, element);
        }

        #endregion

        #region Parts

        /// <summary>
        /// The body, then every header and footer.
        /// </summary>
        internal IEnumerable<OpenXmlElement> Racines()
        {
            return new OpenXmlElement[] { Corps }.Concat(RacinesEnTetes());
        }

        private IEnumerable<OpenXmlElement> RacinesEnTetes()
        {
            var main = Package.MainDocumentPart;
            return main.HeaderParts.Select(h => (OpenXmlElement)h.Header)
                .Concat(main.FooterParts.Select(f => (OpenXmlElement)f.Footer))
                .Where(r => r != null)
                .ToList();
        }

        /// <summary>
        /// The part whose XML holds the element (main document, header or footer).
        /// </summary>
        internal OpenXmlPart PartDe(OpenXmlElement element)
        {
            var racine = element;
            while (racine.Parent != null)
                racine = racine.Parent;

            var main = Package.MainDocumentPart;
            if (racine == main.Document)
                return main;
            return (OpenXmlPart)main.HeaderParts.FirstOrDefault(h => h.Header == racine)
                ?? main.FooterParts.FirstOrDefault(f => f.Footer == racine);
        }

        /// <summary>
        /// Adds the image parts of pending pictures, gives tables their grid and empty cells a
        /// paragraph, and numbers the drawings, so the package is valid for Word.
        /// </summary>
        internal void Preparer()
        {
            foreach (var image in ImagesEnAttente.ToList())
            {
                var part = PartDe(image.Xml);
                if (part == null)
                    continue;
                image.AjouterImage(part);
                ImagesEnAttente.Remove(image);
            }

            var racines = Racines().ToList();
            foreach (var table in racines.SelectMany(r => r.Descendants<W.Table>()))
                Tables.Table.Completer(table, LargeurTexte());

            uint id = 1;
            foreach (var docPr in racines.SelectMany(r => r.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>()))
                docPr.Id = id++;
        }

        /// <summary>
        /// Width between the margins of the last section, in twentieths of a point (A4 with
        /// 2.5 cm margins when the document says nothing).
        /// </summary>
        internal int LargeurTexte()
        {
            var sectPr = Corps.Elements<W.SectionProperties>().LastOrDefault();
            double largeur = sectPr?.GetFirstChild<W.PageSize>()?.Width?.Value ?? 11906;
            var marges = sectPr?.GetFirstChild<W.PageMargin>();
            largeur -= (marges?.Left?.Value ?? 1417) + (marges?.Right?.Value ?? 1417);
            return Math.Max(1440, (int)largeur);
        }

        private byte[] Octets()
        {
            using (var sortie = new MemoryStream())
            {
                using (Package.Clone(sortie, true))
                {
                }
                return sortie.ToArray();
            }
        }

        private void Ouvrir(byte[] octets)
        {
            flux = new MemoryStream();
            flux.Write(octets, 0, octets.Length);
            flux.Position = 0;
            Package = WordprocessingDocument.Open(flux, true);
            enveloppes = new ConditionalWeakTable<OpenXmlElement, Element>();
            ImagesEnAttente.Clear();
        }

        #endregion

        #region Appending a document

        /// <summary>
        /// Puts the whole other document at the start or end of this one. Into an empty document
        /// this makes a copy of the other one (styles, settings, headers). Otherwise its blocks are
        /// copied with their images, headers, footers, styles and lists, and each part keeps its
        /// own section, so it starts on a new page.
        /// </summary>
        internal void Inserer(DocumentModel source, bool auDebut)
        {
            source.Preparer();
            Preparer();

            if (!Corps.ChildElements.Any(e => e is W.Paragraph || e is W.Table || e is W.SdtBlock))
            {
                Ouvrir(source.Octets());
                return;
            }

            var sourceMain = source.Package.MainDocumentPart;
            var main = Package.MainDocumentPart;
            // Parts are copied from their stored streams: the edited headers and footers are saved first.
            foreach (var entete in sourceMain.HeaderParts)
                entete.Header.Save();
            foreach (var pied in sourceMain.FooterParts)
                pied.Footer.Save();
            var listes = FusionnerNumerotation(sourceMain, main);
            FusionnerStyles(sourceMain, main, listes);

            var identifiants = new Dictionary<string, string>();
            var blocs = source.Corps.ChildElements
                .Where(e => !(e is W.SectionProperties))
                .Select(e => e.CloneNode(true))
                .ToList();
            var sectionSource = (W.SectionProperties)source.Corps.Elements<W.SectionProperties>().LastOrDefault()?.CloneNode(true)
                ?? new W.SectionProperties();
            foreach (var element in blocs.Append(sectionSource))
                Reprendre(element, sourceMain, main, identifiants, listes);

            if (auDebut)
            {
                var premier = Corps.FirstChild;
                foreach (var bloc in blocs)
                    premier.InsertBeforeSelf(bloc);
                var fin = TerminerSection(blocs.LastOrDefault(), sectionSource);
                if (fin != null)
                    premier.InsertBeforeSelf(fin);
            }
            else
            {
                var sectionCible = Corps.Elements<W.SectionProperties>().LastOrDefault();
                sectionCible?.Remove();
                var fin = TerminerSection(Corps.ChildElements.LastOrDefault(), sectionCible ?? new W.SectionProperties());
                if (fin != null)
                    Corps.AppendChild(fin);
                foreach (var bloc in blocs)
                    Corps.AppendChild(bloc);
                Corps.AppendChild(sectionSource);
            }
        }

        /// <summary>
        /// Ends a section after the given block: in that paragraph's properties when it is a
        /// paragraph without a break of its own, else in a new empty paragraph that is returned.
        /// </summary>
        private static W.Paragraph TerminerSection(OpenXmlElement dernier, W.SectionProperties section)
        {
            if (dernier is W.Paragraph paragraphe && paragraphe.ParagraphProperties?.SectionProperties == null)
            {
                if (paragraphe.ParagraphProperties == null)
                    paragraphe.ParagraphProperties = new W.ParagraphProperties();
                paragraphe.ParagraphProperties.SectionProperties = section;
                return null;
            }
            return new W.Paragraph(new W.ParagraphProperties(section));
        }

        private const string EspaceRelations = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// Points the relationship ids of a copied element at parts copied into this document,
        /// and its list numbers at the copied lists.
        /// </summary>
        private static void Reprendre(OpenXmlElement element, MainDocumentPart source, MainDocumentPart cible,
            Dictionary<string, string> identifiants, Dictionary<int, int> listes)
        {
            foreach (var e in new[] { element }.Concat(element.Descendants()))
            {
                foreach (var attribut in e.GetAttributes().Where(a => a.NamespaceUri == EspaceRelations && !string.IsNullOrEmpty(a.Value)))
                {
                    string nouveau = Relation(attribut.Value, source, cible, identifiants);
                    if (nouveau != attribut.Value)
                        e.SetAttribute(new OpenXmlAttribute(attribut.Prefix, attribut.LocalName, attribut.NamespaceUri, nouveau));
                }

                if (listes != null && e is W.NumberingId numero && numero.Val != null && listes.TryGetValue(numero.Val.Value, out int liste))
                    numero.Val = liste;
            }
        }

        private static string Relation(string id, MainDocumentPart source, MainDocumentPart cible, Dictionary<string, string> identifiants)
        {
            if (identifiants.TryGetValue(id, out string nouveau))
                return nouveau;

            var part = source.Parts.Where(p => p.RelationshipId == id).Select(p => p.OpenXmlPart).FirstOrDefault();
            if (part != null)
            {
                // A part of another package is copied with the parts it refers to.
                nouveau = cible.GetIdOfPart(cible.AddPart(part));
            }
            else if (source.HyperlinkRelationships.FirstOrDefault(h => h.Id == id) is HyperlinkRelationship lien)
            {
                nouveau = cible.AddHyperlinkRelationship(lien.Uri, lien.IsExternal).Id;
            }
            else if (source.ExternalRelationships.FirstOrDefault(x => x.Id == id) is ExternalRelationship externe)
            {
                nouveau = cible.AddExternalRelationship(externe.RelationshipType, externe.Uri).Id;
            }
            else
            {
                nouveau = id;
            }

            identifiants[id] = nouveau;
            return nouveau;
        }

        private static void FusionnerStyles(MainDocumentPart source, MainDocumentPart cible, Dictionary<int, int> listes)
        {
            var stylesSource = source.StyleDefinitionsPart?.Styles;
            if (stylesSource == null)
                return;
            if (cible.StyleDefinitionsPart?.Styles == null)
            {
                if (cible.StyleDefinitionsPart == null)
                    cible.AddPart(source.StyleDefinitionsPart);
                return;
            }

            var styles = cible.StyleDefinitionsPart.Styles;
            var connus = new HashSet<string>(styles.Elements<W.Style>().Select(s => s.StyleId?.Value));
            foreach (var style in stylesSource.Elements<W.Style>().Where(s => !connus.Contains(s.StyleId?.Value)))
            {
                var copie = style.CloneNode(true);
                if (listes != null)
                {
                    foreach (var numero in copie.Descendants<W.NumberingId>().Where(n => n.Val != null && listes.ContainsKey(n.Val.Value)))
                        numero.Val = listes[numero.Val.Value];
                }
                styles.AppendChild(copie);
            }
        }

        /// <summary>
        /// Copies the lists of the source after those of this document, under new numbers, and
        /// gives the old-to-new map of list numbers (null when they keep their numbers).
        /// </summary>
        private static Dictionary<int, int> FusionnerNumerotation(MainDocumentPart source, MainDocumentPart cible)
        {
            var numerotationSource = source.NumberingDefinitionsPart?.Numbering;
            if (numerotationSource == null)
                return null;
            var numerotation = cible.NumberingDefinitionsPart?.Numbering;
            if (numerotation == null)
            {
                if (cible.NumberingDefinitionsPart == null)
                    cible.AddPart(source.NumberingDefinitionsPart);
                return null;
            }

            int decalageModeles = numerotation.Elements<W.AbstractNum>()
                .Select(a => a.AbstractNumberId?.Value ?? 0).DefaultIfEmpty(-1).Max() + 1;
            int decalageListes = numerotation.Elements<W.NumberingInstance>()
                .Select(n => n.NumberID?.Value ?? 0).DefaultIfEmpty(0).Max();

            // Models (abstractNum) must come before the lists (num) that use them.
            OpenXmlElement precedent = numerotation.Elements<W.AbstractNum>().LastOrDefault();
            foreach (var modele in numerotationSource.Elements<W.AbstractNum>())
            {
                var copie = (W.AbstractNum)modele.CloneNode(true);
                copie.AbstractNumberId = (modele.AbstractNumberId?.Value ?? 0) + decalageModeles;
                if (precedent != null)
                    precedent.InsertAfterSelf(copie);
                else if (numerotation.GetFirstChild<W.NumberingInstance>() is W.NumberingInstance premiere)
                    premiere.InsertBeforeSelf(copie);
                else
                    numerotation.AppendChild(copie);
                precedent = copie;
            }

            var listes = new Dictionary<int, int>();
            OpenXmlElement derniere = numerotation.Elements<W.NumberingInstance>().LastOrDefault() ?? precedent;
            foreach (var liste in numerotationSource.Elements<W.NumberingInstance>())
            {
                var copie = (W.NumberingInstance)liste.CloneNode(true);
                int ancien = liste.NumberID?.Value ?? 0;
                copie.NumberID = ancien + decalageListes;
                if (copie.AbstractNumId?.Val != null)
                    copie.AbstractNumId.Val = copie.AbstractNumId.Val.Value + decalageModeles;
                listes[ancien] = ancien + decalageListes;
                if (derniere != null)
                    derniere.InsertAfterSelf(copie);
                else
                    numerotation.AppendChild(copie);
                derniere = copie;
            }
            return listes;
        }

        #endregion
    }

    /// <summary>
    /// Picks the output format of <see cref="DocumentModel.Save(string, SaveOptions)"/>.
    /// </summary>
    public sealed class SaveOptions
    {
        internal enum Formats
        {
            Pdf,
            Xps
        }

        internal Formats Format { get; }

        private SaveOptions(Formats format)
        {
            Format = format;
        }

        public static SaveOptions PdfDefault => new SaveOptions(Formats.Pdf);

        public static SaveOptions XpsDefault => new SaveOptions(Formats.Xps);
    }
}
