// Stand-in for GemBox.Document, written from the program's calls: the XPS output used for
// printing. The document's paragraphs, pictures and tables become a WPF FlowDocument that WPF
// paginates into the .xps file (page size and margins of the first section). Only this file names
// WPF types; it runs on the UI thread.
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using FlowBlock = System.Windows.Documents.Block;

namespace GemBox.Document
{
    internal static class XpsSortie
    {
        // WPF units are 1/96 inch, the document's are points.
        private const double Unite = 96.0 / 72.0;

        internal static void Ecrire(DocumentModel document, string chemin)
        {
            var sections = Rendu.Sections(document);
            var premiere = sections[0];
            // Every page takes the size and margins of the first section, and all text is set in
            // Arial, whereas GemBox.Document lays out each section with its own page setup and
            // each run in its own font.
            var flux = new FlowDocument
            {
                PageWidth = premiere.LargeurPage * Unite,
                PageHeight = premiere.HauteurPage * Unite,
                PagePadding = new Thickness(premiere.MargeGauche * Unite, premiere.MargeHaut * Unite,
                    premiere.MargeDroite * Unite, premiere.MargeBas * Unite),
                ColumnWidth = double.PositiveInfinity,
                FontFamily = new FontFamily("Arial")
            };

            foreach (var section in sections)
            {
                var blocs = section.Blocs.Select(Bloc).ToList();
                if (flux.Blocks.Count > 0 && blocs.Count > 0)
                    blocs[0].BreakPageBefore = true;
                flux.Blocks.AddRange(blocs);
            }

            if (File.Exists(chemin))
                File.Delete(chemin);
            using (var xps = new XpsDocument(chemin, FileAccess.ReadWrite))
            {
                XpsDocument.CreateXpsDocumentWriter(xps).Write(((IDocumentPaginatorSource)flux).DocumentPaginator);
            }
        }

        private static FlowBlock Bloc(BlocRendu bloc)
        {
            return bloc is ParagrapheRendu paragraphe ? Paragraphe(paragraphe) : Table((TableRendu)bloc);
        }

        private static FlowBlock Paragraphe(ParagrapheRendu source)
        {
            var paragraphe = new System.Windows.Documents.Paragraph
            {
                Margin = new Thickness(0, source.Avant * Unite, 0, source.Apres * Unite),
                BreakPageBefore = source.SautDePageAvant,
                FontSize = source.PoliceVide.Taille * Unite,
                TextAlignment = source.Alignement == "center" ? TextAlignment.Center
                    : source.Alignement == "right" || source.Alignement == "end" ? TextAlignment.Right
                    : source.Alignement == "both" ? TextAlignment.Justify
                    : TextAlignment.Left
            };

            foreach (var morceau in source.Morceaux)
            {
                // A page break becomes a plain line break here, so the text carries on on the same
                // page, unlike GemBox.Document, where a page break starts a new page.
                if (morceau.SautDeLigne || morceau.SautDePage)
                {
                    paragraphe.Inlines.Add(new LineBreak());
                }
                else if (morceau.Image != null)
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = new MemoryStream(morceau.Image);
                    image.EndInit();
                    image.Freeze();
                    paragraphe.Inlines.Add(new InlineUIContainer(new Image
                    {
                        Source = image,
                        Width = morceau.Largeur * Unite,
                        Height = morceau.Hauteur * Unite,
                        Stretch = Stretch.Fill
                    }) { BaselineAlignment = BaselineAlignment.Bottom });
                }
                else
                {
                    paragraphe.Inlines.Add(new System.Windows.Documents.Run(morceau.Texte)
                    {
                        FontSize = morceau.Police.Taille * Unite,
                        FontWeight = morceau.Police.Gras ? FontWeights.Bold : FontWeights.Normal,
                        FontStyle = morceau.Police.Italique ? FontStyles.Italic : FontStyles.Normal
                    });
                }
            }
            return paragraphe;
        }

        private static FlowBlock Table(TableRendu source)
        {
            var table = new System.Windows.Documents.Table { CellSpacing = 0 };
            foreach (var largeur in source.Colonnes)
                table.Columns.Add(new TableColumn { Width = new GridLength(largeur * Unite) });

            var groupe = new TableRowGroup();
            table.RowGroups.Add(groupe);
            for (int l = 0; l < source.Lignes.Count; l++)
            {
                var ligne = new System.Windows.Documents.TableRow();
                var cellules = source.Lignes[l];
                for (int c = 0; c < cellules.Count; c++)
                {
                    // Each cell draws its top and left side; the last row and column close the table.
                    var cellule = new System.Windows.Documents.TableCell
                    {
                        ColumnSpan = cellules[c].Colonnes,
                        Padding = new Thickness(PdfSortie.MargeCellule * Unite, 0, PdfSortie.MargeCellule * Unite, 0),
                        BorderBrush = Brushes.Black,
                        BorderThickness = new Thickness(
                            (c == 0 ? source.Gauche : source.InterieurV) ? 0.5 : 0,
                            (l == 0 ? source.Haut : source.InterieurH) ? 0.5 : 0,
                            c == cellules.Count - 1 && source.Droite ? 0.5 : 0,
                            l == source.Lignes.Count - 1 && source.Bas ? 0.5 : 0)
                    };
                    cellule.Blocks.AddRange(cellules[c].Blocs.Select(Bloc).ToList());
                    ligne.Cells.Add(cellule);
                }
                groupe.Rows.Add(ligne);
            }
            return table;
        }
    }
}
