// Stand-in for GemBox.Document, written from the program's calls: what the PDF and XPS stand-ins
// draw, read from the document (sections, paragraphs with their runs, line breaks and pictures,
// tables), and the little of the styles they need (size, bold, italic, alignment, spacing,
// table borders). Headers and footers are not drawn.
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace GemBox.Document
{
    internal struct Police
    {
        internal double Taille;
        internal bool Gras;
        internal bool Italique;
    }

    internal abstract class BlocRendu
    {
    }

    /// <summary>
    /// One piece of a paragraph: text, a picture (sizes in points), a line break or a page break.
    /// </summary>
    internal sealed class MorceauRendu
    {
        internal string Texte;
        internal Police Police;
        internal byte[] Image;
        internal double Largeur;
        internal double Hauteur;
        internal bool SautDeLigne;
        internal bool SautDePage;
    }

    internal sealed class ParagrapheRendu : BlocRendu
    {
        internal string Alignement;
        internal double Avant;
        internal double Apres;
        internal bool SautDePageAvant;
        internal Police PoliceVide;
        internal readonly List<MorceauRendu> Morceaux = new List<MorceauRendu>();
    }

    internal sealed class CelluleRendu
    {
        internal int Colonnes = 1;
        internal readonly List<BlocRendu> Blocs = new List<BlocRendu>();
    }

    internal sealed class TableRendu : BlocRendu
    {
        internal string Alignement;
        internal double[] Colonnes;
        internal bool Haut, Bas, Gauche, Droite, InterieurH, InterieurV;
        internal readonly List<List<CelluleRendu>> Lignes = new List<List<CelluleRendu>>();
    }

    internal sealed class SectionRendu
    {
        internal double LargeurPage = 595.3;
        internal double HauteurPage = 841.9;
        internal double MargeHaut = 70.85;
        internal double MargeBas = 70.85;
        internal double MargeGauche = 70.85;
        internal double MargeDroite = 70.85;
        internal readonly List<BlocRendu> Blocs = new List<BlocRendu>();

        internal double LargeurTexte => Math.Max(72, LargeurPage - MargeGauche - MargeDroite);
    }

    internal sealed class Rendu
    {
        private readonly DocumentModel document;
        private readonly Styles styles;

        private Rendu(DocumentModel document)
        {
            this.document = document;
            styles = new Styles(document);
        }

        /// <summary>
        /// The body cut into its sections; each section starts a new page.
        /// </summary>
        internal static List<SectionRendu> Sections(DocumentModel document)
        {
            return new Rendu(document).LireSections();
        }

        private List<SectionRendu> LireSections()
        {
            var sections = new List<SectionRendu>();
            var courante = new SectionRendu();
            foreach (var element in Blocs(document.Corps))
            {
                if (element is W.Paragraph p)
                {
                    courante.Blocs.Add(LireParagraphe(p));
                    var fin = p.ParagraphProperties?.SectionProperties;
                    if (fin != null)
                    {
                        Geometrie(courante, fin);
                        sections.Add(courante);
                        courante = new SectionRendu();
                    }
                }
                else if (element is W.Table t)
                {
                    courante.Blocs.Add(LireTable(t));
                }
            }
            Geometrie(courante, document.Corps.Elements<W.SectionProperties>().LastOrDefault());
            if (courante.Blocs.Count > 0 || sections.Count == 0)
                sections.Add(courante);
            return sections;
        }

        /// <summary>
        /// The paragraphs and tables of a container, content controls opened.
        /// </summary>
        private static IEnumerable<OpenXmlElement> Blocs(OpenXmlElement conteneur)
        {
            foreach (var enfant in conteneur.ChildElements)
            {
                if (enfant is W.Paragraph || enfant is W.Table)
                    yield return enfant;
                else if (enfant is W.SdtBlock sdt && sdt.SdtContentBlock != null)
                {
                    foreach (var bloc in Blocs(sdt.SdtContentBlock))
                        yield return bloc;
                }
            }
        }

        private static void Geometrie(SectionRendu section, W.SectionProperties proprietes)
        {
            var taille = proprietes?.GetFirstChild<W.PageSize>();
            if (taille?.Width != null)
                section.LargeurPage = taille.Width.Value / 20.0;
            if (taille?.Height != null)
                section.HauteurPage = taille.Height.Value / 20.0;

            var marges = proprietes?.GetFirstChild<W.PageMargin>();
            if (marges?.Top != null)
                section.MargeHaut = Math.Abs(marges.Top.Value) / 20.0;
            if (marges?.Bottom != null)
                section.MargeBas = Math.Abs(marges.Bottom.Value) / 20.0;
            if (marges?.Left != null)
                section.MargeGauche = marges.Left.Value / 20.0;
            if (marges?.Right != null)
                section.MargeDroite = marges.Right.Value / 20.0;
        }

        private ParagrapheRendu LireParagraphe(W.Paragraph p)
        {
            var espacement = styles.Espacement(p);
            var paragraphe = new ParagrapheRendu
            {
                Alignement = styles.Alignement(p),
                Avant = espacement.Key,
                Apres = espacement.Value,
                SautDePageAvant = p.ParagraphProperties?.PageBreakBefore != null,
                PoliceVide = styles.Police(p, null)
            };

            var part = document.PartDe(p);
            var polices = new Dictionary<W.Run, Police>();
            foreach (var e in p.Descendants().Where(e => e.Ancestors<W.Paragraph>().FirstOrDefault() == p))
            {
                var run = e.Ancestors<W.Run>().FirstOrDefault();
                if (run == null)
                    continue;
                if (!polices.TryGetValue(run, out Police police))
                    polices[run] = police = styles.Police(p, run);

                switch (e)
                {
                    case W.Text t:
                        paragraphe.Morceaux.Add(new MorceauRendu { Texte = t.Text, Police = police });
                        break;
                    case W.TabChar _:
                        // A tab is drawn as four spaces in this stub, with no tab stops. GemBox
                        // lines tabs up on tab stops when it lays out the page.
                        paragraphe.Morceaux.Add(new MorceauRendu { Texte = "    ", Police = police });
                        break;
                    case W.Break saut:
                        bool page = saut.Type?.InnerText == "page";
                        paragraphe.Morceaux.Add(new MorceauRendu { SautDeLigne = !page, SautDePage = page, Police = police });
                        break;
                    case W.CarriageReturn _:
                        paragraphe.Morceaux.Add(new MorceauRendu { SautDeLigne = true, Police = police });
                        break;
                    case W.Drawing dessin:
                        var image = LireImage(dessin, part);
                        if (image != null)
                            paragraphe.Morceaux.Add(image);
                        break;
                }
            }
            return paragraphe;
        }

        private static MorceauRendu LireImage(W.Drawing dessin, OpenXmlPart part)
        {
            var id = dessin.Descendants<A.Blip>().FirstOrDefault()?.Embed?.Value;
            var etendue = dessin.Descendants<DW.Extent>().FirstOrDefault();
            if (id == null || etendue?.Cx == null || etendue.Cy == null || part == null)
                return null;

            var image = part.Parts.Where(x => x.RelationshipId == id).Select(x => x.OpenXmlPart).FirstOrDefault() as ImagePart;
            if (image == null)
                return null;

            using (var flux = image.GetStream())
            using (var copie = new MemoryStream())
            {
                flux.CopyTo(copie);
                return new MorceauRendu
                {
                    Image = copie.ToArray(),
                    Largeur = etendue.Cx.Value / (double)Picture.EmuParPoint,
                    Hauteur = etendue.Cy.Value / (double)Picture.EmuParPoint
                };
            }
        }

        private TableRendu LireTable(W.Table t)
        {
            var bordures = styles.Bordures(t);
            var table = new TableRendu
            {
                Alignement = styles.AlignementTable(t),
                Colonnes = t.GetFirstChild<W.TableGrid>()?.Elements<W.GridColumn>()
                    .Select(c => double.TryParse(c.Width?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double l) ? l / 20 : 0)
                    .ToArray() ?? new double[0],
                Haut = bordures[0],
                Gauche = bordures[1],
                Bas = bordures[2],
                Droite = bordures[3],
                InterieurH = bordures[4],
                InterieurV = bordures[5]
            };

            foreach (var ligne in t.Elements<W.TableRow>())
            {
                var cellules = new List<CelluleRendu>();
                foreach (var c in ligne.Elements<W.TableCell>())
                {
                    var cellule = new CelluleRendu { Colonnes = Math.Max(1, c.TableCellProperties?.GridSpan?.Val?.Value ?? 1) };
                    foreach (var bloc in Blocs(c))
                        cellule.Blocs.Add(bloc is W.Table interieure ? (BlocRendu)LireTable(interieure) : LireParagraphe((W.Paragraph)bloc));
                    cellules.Add(cellule);
                }
                table.Lignes.Add(cellules);
            }
            return table;
        }
    }

    /// <summary>
    /// The document's styles: defaults, then paragraph style, run style and direct formatting,
    /// each following its basedOn chain.
    /// </summary>
    internal sealed class Styles
    {
        private readonly Dictionary<string, W.Style> parId = new Dictionary<string, W.Style>();
        private readonly string paragrapheParDefaut;
        private readonly string tableParDefaut;
        private readonly OpenXmlElement runDefaut;
        private readonly OpenXmlElement paragrapheDefaut;

        internal Styles(DocumentModel document)
        {
            var styles = document.Package.MainDocumentPart.StyleDefinitionsPart?.Styles;
            if (styles == null)
                return;

            foreach (var style in styles.Elements<W.Style>().Where(s => s.StyleId?.Value != null))
            {
                if (!parId.ContainsKey(style.StyleId.Value))
                    parId.Add(style.StyleId.Value, style);
            }
            paragrapheParDefaut = ParDefaut(styles, "paragraph");
            tableParDefaut = ParDefaut(styles, "table");
            runDefaut = styles.DocDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle;
            paragrapheDefaut = styles.DocDefaults?.ParagraphPropertiesDefault?.ParagraphPropertiesBaseStyle;
        }

        private static string ParDefaut(W.Styles styles, string type)
        {
            return styles.Elements<W.Style>()
                .FirstOrDefault(s => s.Type?.InnerText == type && s.Default?.Value == true)?.StyleId?.Value;
        }

        /// <summary>
        /// The style and the styles it is based on, farthest first.
        /// </summary>
        private List<W.Style> Chaine(string id)
        {
            var chaine = new List<W.Style>();
            var vus = new HashSet<string>();
            while (id != null && vus.Add(id) && parId.TryGetValue(id, out W.Style style))
            {
                chaine.Insert(0, style);
                id = style.BasedOn?.Val?.Value;
            }
            return chaine;
        }

        private List<W.Style> StylesParagraphe(W.Paragraph p)
        {
            return Chaine(p.ParagraphProperties?.ParagraphStyleId?.Val?.Value ?? paragrapheParDefaut);
        }

        /// <summary>
        /// Paragraph properties, weakest first.
        /// </summary>
        private IEnumerable<OpenXmlElement> SourcesParagraphe(W.Paragraph p)
        {
            return new[] { paragrapheDefaut }
                .Concat(StylesParagraphe(p).Select(s => (OpenXmlElement)s.StyleParagraphProperties))
                .Concat(new[] { p.ParagraphProperties })
                .Where(e => e != null);
        }

        internal string Alignement(W.Paragraph p)
        {
            return SourcesParagraphe(p)
                .Select(e => e.GetFirstChild<W.Justification>()?.Val?.InnerText)
                .LastOrDefault(v => v != null) ?? "left";
        }

        /// <summary>
        /// Space before (Key) and after (Value) in points.
        /// </summary>
        internal KeyValuePair<double, double> Espacement(W.Paragraph p)
        {
            double avant = 0, apres = 0;
            foreach (var espacement in SourcesParagraphe(p).Select(e => e.GetFirstChild<W.SpacingBetweenLines>()).Where(e => e != null))
            {
                if (double.TryParse(espacement.Before?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double b))
                    avant = b / 20;
                if (double.TryParse(espacement.After?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double a))
                    apres = a / 20;
            }
            return new KeyValuePair<double, double>(avant, apres);
        }

        /// <summary>
        /// The font of a run; with no run, the paragraph's own (for an empty line).
        /// </summary>
        internal Police Police(W.Paragraph p, W.Run run)
        {
            var sources = new List<OpenXmlElement> { runDefaut };
            sources.AddRange(StylesParagraphe(p).Select(s => (OpenXmlElement)s.StyleRunProperties));
            if (run != null)
            {
                sources.AddRange(Chaine(run.RunProperties?.RunStyle?.Val?.Value).Select(s => (OpenXmlElement)s.StyleRunProperties));
                sources.Add(run.RunProperties);
            }
            else
            {
                sources.Add(p.ParagraphProperties?.ParagraphMarkRunProperties);
            }

            var police = new Police { Taille = 11 };
            foreach (var source in sources.Where(s => s != null))
            {
                if (double.TryParse(source.GetFirstChild<W.FontSize>()?.Val?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double demiPoints))
                    police.Taille = demiPoints / 2;
                if (source.GetFirstChild<W.Bold>() is W.Bold gras)
                    police.Gras = gras.Val == null || gras.Val.Value;
                if (source.GetFirstChild<W.Italic>() is W.Italic italique)
                    police.Italique = italique.Val == null || italique.Val.Value;
            }
            return police;
        }

        internal string AlignementTable(W.Table t)
        {
            return SourcesTable(t)
                .Select(e => e.GetFirstChild<W.TableJustification>()?.Val?.InnerText)
                .LastOrDefault(v => v != null) ?? "left";
        }

        /// <summary>
        /// Whether each side is drawn: top, left, bottom, right, inside horizontal, inside vertical.
        /// </summary>
        internal bool[] Bordures(W.Table t)
        {
            var traits = new bool[6];
            foreach (var bordures in SourcesTable(t).Select(e => e.GetFirstChild<W.TableBorders>()).Where(b => b != null))
            {
                var cotes = new W.BorderType[]
                {
                    bordures.TopBorder, (W.BorderType)bordures.LeftBorder ?? bordures.StartBorder, bordures.BottomBorder,
                    (W.BorderType)bordures.RightBorder ?? bordures.EndBorder, bordures.InsideHorizontalBorder, bordures.InsideVerticalBorder
                };
                for (int i = 0; i < cotes.Length; i++)
                {
                    if (cotes[i]?.Val != null)
                        traits[i] = cotes[i].Val.InnerText != "nil" && cotes[i].Val.InnerText != "none";
                }
            }
            return traits;
        }

        private IEnumerable<OpenXmlElement> SourcesTable(W.Table t)
        {
            var proprietes = t.GetFirstChild<W.TableProperties>();
            return Chaine(proprietes?.TableStyle?.Val?.Value ?? tableParDefaut)
                .Select(s => (OpenXmlElement)s.StyleTableProperties)
                .Concat(new[] { (OpenXmlElement)proprietes })
                .Where(e => e != null);
        }
    }
}
