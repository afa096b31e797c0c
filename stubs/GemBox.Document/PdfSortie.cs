// Stand-in for GemBox.Document, written from the program's calls: the PDF output. It is no Word
// renderer: PDFsharp lays out the paragraphs' text (size, bold, italic, alignment, wrapping, line
// breaks), the pictures and the tables' cells and borders, a new page per section. Headers,
// footers, colours and most style details are left out.
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GemBox.Document
{
    internal sealed class PdfSortie
    {
        internal const double MargeCellule = 5.4;

        private readonly PdfDocument pdf = new PdfDocument();
        private readonly Dictionary<string, XFont> polices = new Dictionary<string, XFont>();
        private readonly Dictionary<byte[], XImage> images = new Dictionary<byte[], XImage>();
        private XGraphics graphique;
        private SectionRendu section;
        private double y;

        // While measuring nothing is drawn; page breaks are only allowed outside table cells.
        private bool mesure;
        private bool coupures = true;

        internal static void Ecrire(DocumentModel document, string chemin)
        {
            Polices.Installer();
            var sortie = new PdfSortie();
            foreach (var section in Rendu.Sections(document))
            {
                sortie.section = section;
                sortie.NouvellePage();
                sortie.Blocs(section.Blocs, section.MargeGauche, section.LargeurTexte);
            }
            sortie.graphique?.Dispose();
            sortie.pdf.Save(chemin);
        }

        private double Bas => section.HauteurPage - section.MargeBas;

        private void NouvellePage()
        {
            graphique?.Dispose();
            var page = pdf.AddPage();
            page.Width = XUnit.FromPoint(section.LargeurPage);
            page.Height = XUnit.FromPoint(section.HauteurPage);
            graphique = XGraphics.FromPdfPage(page);
            y = section.MargeHaut;
        }

        private void Blocs(List<BlocRendu> blocs, double x, double largeur)
        {
            foreach (var bloc in blocs)
            {
                if (bloc is ParagrapheRendu paragraphe)
                    Paragraphe(paragraphe, x, largeur);
                else
                    Table((TableRendu)bloc, x, largeur);
            }
        }

        #region Paragraphs

        private sealed class Place
        {
            internal MorceauRendu Morceau;
            internal string Texte;
            internal double Largeur;
        }

        private void Paragraphe(ParagrapheRendu paragraphe, double x, double largeur)
        {
            if (paragraphe.SautDePageAvant && coupures && y > section.MargeHaut)
                NouvellePage();
            y += paragraphe.Avant;

            var ligne = new List<Place>();
            double occupe = 0;
            bool vide = true;
            foreach (var morceau in paragraphe.Morceaux)
            {
                if (morceau.SautDeLigne || morceau.SautDePage)
                {
                    PoserLigne(ligne, paragraphe, x, largeur, morceau.Police);
                    ligne.Clear();
                    occupe = 0;
                    if (morceau.SautDePage && coupures)
                        NouvellePage();
                    continue;
                }

                var places = morceau.Image != null
                    ? new[] { new Place { Morceau = morceau, Largeur = morceau.Largeur } }
                    : Regex.Split(morceau.Texte, @"(?<=\s)").Where(m => m.Length > 0)
                        .Select(m => new Place { Morceau = morceau, Texte = m, Largeur = graphique.MeasureString(m, Police(morceau.Police)).Width });
                foreach (var place in places)
                {
                    if (occupe + place.Largeur > largeur && ligne.Count > 0)
                    {
                        PoserLigne(ligne, paragraphe, x, largeur, morceau.Police);
                        ligne.Clear();
                        occupe = 0;
                    }
                    if (ligne.Count == 0 && place.Texte != null && string.IsNullOrWhiteSpace(place.Texte) && !vide)
                        continue;
                    ligne.Add(place);
                    occupe += place.Largeur;
                    vide = false;
                }
            }
            PoserLigne(ligne, paragraphe, x, largeur, paragraphe.PoliceVide);
            y += paragraphe.Apres;
        }

        /// <summary>
        /// Draws one line on a common baseline: text and pictures sit on it.
        /// </summary>
        private void PoserLigne(List<Place> ligne, ParagrapheRendu paragraphe, double x, double largeur, Police policeVide)
        {
            double montee = 0, descente = 0;
            foreach (var place in ligne)
            {
                if (place.Texte != null)
                {
                    montee = Math.Max(montee, place.Morceau.Police.Taille * 0.95);
                    descente = Math.Max(descente, place.Morceau.Police.Taille * 0.25);
                }
                else
                {
                    montee = Math.Max(montee, place.Morceau.Hauteur);
                }
            }
            if (montee == 0)
            {
                montee = policeVide.Taille * 0.95;
                descente = policeVide.Taille * 0.25;
            }

            if (coupures && y + montee + descente > Bas && y > section.MargeHaut)
                NouvellePage();

            if (!mesure)
            {
                double total = ligne.Sum(p => p.Largeur) - (ligne.LastOrDefault()?.Texte is string fin
                    ? graphique.MeasureString(fin, Police(ligne.Last().Morceau.Police)).Width - graphique.MeasureString(fin.TrimEnd(), Police(ligne.Last().Morceau.Police)).Width
                    : 0);
                double position = x;
                if (paragraphe.Alignement == "center")
                    position += Math.Max(0, (largeur - total) / 2);
                else if (paragraphe.Alignement == "right" || paragraphe.Alignement == "end")
                    position += Math.Max(0, largeur - total);

                double ligneDeBase = y + montee;
                foreach (var place in ligne)
                {
                    if (place.Texte != null)
                        graphique.DrawString(place.Texte, Police(place.Morceau.Police), XBrushes.Black, position, ligneDeBase);
                    else if (Image(place.Morceau.Image) is XImage image)
                        graphique.DrawImage(image, position, ligneDeBase - place.Morceau.Hauteur, place.Morceau.Largeur, place.Morceau.Hauteur);
                    position += place.Largeur;
                }
            }
            y += montee + descente;
        }

        private XFont Police(Police police)
        {
            string cle = $"{police.Taille}|{police.Gras}|{police.Italique}";
            if (!polices.TryGetValue(cle, out XFont font))
            {
                var style = police.Gras && police.Italique ? XFontStyleEx.BoldItalic
                    : police.Gras ? XFontStyleEx.Bold
                    : police.Italique ? XFontStyleEx.Italic
                    : XFontStyleEx.Regular;
                polices[cle] = font = new XFont(Polices.Famille, Math.Max(1, police.Taille), style);
            }
            return font;
        }

        private XImage Image(byte[] octets)
        {
            if (!images.TryGetValue(octets, out XImage image))
            {
                try
                {
                    image = XImage.FromStream(new MemoryStream(octets));
                }
                catch (Exception)
                {
                    // A format PDFsharp cannot read is left out of the page.
                    image = null;
                }
                images[octets] = image;
            }
            return image;
        }

        #endregion

        #region Tables

        private void Table(TableRendu table, double x, double largeur)
        {
            int nombre = Math.Max(1, Math.Max(table.Colonnes.Length, table.Lignes.Select(l => l.Sum(c => c.Colonnes)).DefaultIfEmpty(1).Max()));
            var colonnes = table.Colonnes.Length == nombre && table.Colonnes.Sum() > 0
                ? table.Colonnes.ToArray()
                : Enumerable.Repeat(largeur / nombre, nombre).ToArray();
            double total = colonnes.Sum();
            if (total > largeur)
            {
                colonnes = colonnes.Select(c => c * largeur / total).ToArray();
                total = largeur;
            }
            if (table.Alignement == "center")
                x += (largeur - total) / 2;
            else if (table.Alignement == "right" || table.Alignement == "end")
                x += largeur - total;

            for (int l = 0; l < table.Lignes.Count; l++)
            {
                var cellules = table.Lignes[l];
                var bords = new List<double> { x };
                int colonne = 0;
                foreach (var cellule in cellules)
                {
                    double largeurCellule = colonnes.Skip(colonne).Take(cellule.Colonnes).Sum();
                    colonne += cellule.Colonnes;
                    bords.Add(bords.Last() + largeurCellule);
                }

                double hauteur = 0;
                for (int c = 0; c < cellules.Count; c++)
                    hauteur = Math.Max(hauteur, Mesurer(cellules[c].Blocs, bords[c + 1] - bords[c] - 2 * MargeCellule));

                if (coupures && y + hauteur > Bas && y > section.MargeHaut)
                    NouvellePage();

                double haut = y;
                if (!mesure)
                {
                    bool coupuresAvant = coupures;
                    coupures = false;
                    for (int c = 0; c < cellules.Count; c++)
                    {
                        y = haut;
                        Blocs(cellules[c].Blocs, bords[c] + MargeCellule, bords[c + 1] - bords[c] - 2 * MargeCellule);
                    }
                    coupures = coupuresAvant;

                    var trait = new XPen(XColors.Black, 0.5);
                    double droite = bords.Last();
                    if (l == 0 ? table.Haut : table.InterieurH)
                        graphique.DrawLine(trait, x, haut, droite, haut);
                    if (l == table.Lignes.Count - 1 && table.Bas)
                        graphique.DrawLine(trait, x, haut + hauteur, droite, haut + hauteur);
                    for (int b = 0; b < bords.Count; b++)
                    {
                        bool dessiner = b == 0 ? table.Gauche : b == bords.Count - 1 ? table.Droite : table.InterieurV;
                        if (dessiner)
                            graphique.DrawLine(trait, bords[b], haut, bords[b], haut + hauteur);
                    }
                }
                y = haut + hauteur;
            }
        }

        /// <summary>
        /// The height the blocks take in the given width, without drawing them.
        /// </summary>
        private double Mesurer(List<BlocRendu> blocs, double largeur)
        {
            bool mesureAvant = mesure, coupuresAvant = coupures;
            double yAvant = y;
            mesure = true;
            coupures = false;
            y = 0;
            Blocs(blocs, 0, Math.Max(1, largeur));
            double hauteur = y;
            y = yAvant;
            mesure = mesureAvant;
            coupures = coupuresAvant;
            return hauteur;
        }

        #endregion
    }

    /// <summary>
    /// Gives PDFsharp a system font: Arial where Windows has it, else DejaVu Sans or Liberation
    /// Sans from the usual Linux font folders. Every family asked for is drawn with it.
    /// </summary>
    internal sealed class Polices : IFontResolver
    {
        internal const string Famille = "Arial";

        private static readonly object verrou = new object();

        // Regular, bold, italic, bold italic: the files tried, in order.
        private static readonly string[][] fichiers =
        {
            new[] { "arial.ttf", "DejaVuSans.ttf", "LiberationSans-Regular.ttf" },
            new[] { "arialbd.ttf", "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf" },
            new[] { "ariali.ttf", "DejaVuSans-Oblique.ttf", "LiberationSans-Italic.ttf" },
            new[] { "arialbi.ttf", "DejaVuSans-BoldOblique.ttf", "LiberationSans-BoldItalic.ttf" }
        };

        private readonly string[] chemins = new string[4];

        private Polices()
        {
            var trouves = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var dossiers = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                "/usr/share/fonts",
                "/usr/local/share/fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts")
            };
            foreach (var dossier in dossiers.Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d)))
            {
                try
                {
                    foreach (var fichier in Directory.EnumerateFiles(dossier, "*.ttf", SearchOption.AllDirectories))
                    {
                        if (!trouves.ContainsKey(Path.GetFileName(fichier)))
                            trouves.Add(Path.GetFileName(fichier), fichier);
                    }
                }
                catch (Exception)
                {
                    // An unreadable folder is skipped.
                }
            }

            for (int i = 0; i < 4; i++)
            {
                chemins[i] = fichiers[i].Select(f => trouves.TryGetValue(f, out string c) ? c : null).FirstOrDefault(c => c != null);
            }
            if (chemins[0] == null)
                throw new InvalidOperationException("No font for the PDF: neither Arial, DejaVu Sans nor Liberation Sans is installed.");
        }

        internal static void Installer()
        {
            lock (verrou)
            {
                if (!(GlobalFontSettings.FontResolver is Polices))
                    GlobalFontSettings.FontResolver = new Polices();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            int face = (bold ? 1 : 0) + (italic ? 2 : 0);
            if (chemins[face] != null)
                return new FontResolverInfo(face.ToString());

            // A missing face is simulated from the regular (or bold) one.
            int repli = bold && chemins[1] != null ? 1 : 0;
            return new FontResolverInfo(repli.ToString(), bold && repli == 0, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(chemins[int.Parse(faceName)]);
        }
    }
}
