/*
 * Fills the cover page of a report. The constructor loads a DOCX template into PageDeGardeDocx,
 * and Remplir then replaces the logo placeholder with the company logo and the text placeholders
 * with values from the RapViewModel. The logo goes into a new paragraph inserted after the
 * placeholder's paragraph, which is then removed, so the placeholder's alignment is kept. Text
 * comes from the report, the company, the author and the first inspection's camera info, with null
 * turned into empty text. CreationEtApercuThread runs Remplir on its own thread and then reads
 * PageDeGardeDocx to build the full report.
 */
using GemBox.Document;
using GemBox.Document.Tables;
using Microsoft.Win32;
using WeldaTix.Model.Helpers;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace WeldaTix.ViewModel
{
    class PageDeGardeThread
    {
        private RapViewModel rapViewModel;
        public DocumentModel PageDeGardeDocx;

        public PageDeGardeThread(RapViewModel rapViewModel, string cheminPageDeGarde)
        {
            this.rapViewModel = rapViewModel;
            // Loading happens at construction, so a missing or unreadable template fails here, not
            // in Remplir.
            PageDeGardeDocx = DocumentModel.Load(cheminPageDeGarde);
        }

        public void Remplir()
        {
            RemplirLogo();
            RemplirInformations();
        }

        private void RemplirInformations()
        {
            Replace("<<<Title>>>", rapViewModel.Titre);
            Replace("<<<CompanyName>>>", rapViewModel.Societe.NomSociete);
            Replace("<<<CompanyAddress>>>", rapViewModel.Societe.Adresse);
            Replace("<<<CompanyPhone>>>", rapViewModel.Societe.Tel);
            Replace("<<<ControllerName>>>", rapViewModel.Auteur.NomAuteur);
            Replace("<<<ControllerPhone>>>", rapViewModel.Auteur.Tel);
            Replace("<<<ControllerEMail>>>", rapViewModel.Auteur.Mail);
            // Camera fields are read from the first inspection only; with no inspections, this
            // index throws and the cover page counts as failed.
            Replace("<<<CameraModel>>>", rapViewModel.ListeInspectionViewModel[0].ImageIRViewModel.ChunkInfo.IDENT_);
            Replace("<<<CameraNumberSeries>>>", rapViewModel.ListeInspectionViewModel[0].ImageIRViewModel.ChunkInfo.SENSID_);
            Replace("<<<Comments>>>", rapViewModel.Commentaire);
            string date = GetDateTime();
            Replace("<<<Date>>>", date);
        }

        string GetDateTime()
        {
            // Only the exact names ko-KR and zh-SG get year-first dates; every other culture gets
            // day-first.
            if (((App)System.Windows.Application.Current).CultureCurrent == "ko-KR" ||
                ((App)System.Windows.Application.Current).CultureCurrent == "zh-SG")
            {
                // Si c'est la Corée ou la Chine, utilise année/mois/jour
                return DateTime.Now.ToString("yyyy/MM/dd");
            }
            else
            {
                // Pour les autres cultures, utilise jour/mois/année
                return DateTime.Now.ToString("dd/MM/yyyy");
            }

        }

        private void Replace(string placeholder, object value)
        {
            // A null value becomes empty text, so the placeholder is still removed.
            GemBoxHelper.Replace(PageDeGardeDocx, placeholder, value?.ToString() ?? string.Empty);
        }

        private void RemplirLogo()
        {
            // 1. On trouve le paragraphe contenant le placeholder du logo
            Paragraph? placeholderParagraph = FindParentParagraph("<<<Logo>>>");
            // If the template has no logo placeholder, it is left unchanged and no logo is added.
            if (placeholderParagraph == null)
                return;

            // 2. On récupère la collection de blocs dans lequel se trouve ce paragraphe
            BlockCollection? parentBlocks = GetBlocks(placeholderParagraph.Parent);
            // If the paragraph sits outside a section, table cell, header or footer, the
            // placeholder stays in place.
            if (parentBlocks == null)
                return;

            // 3. On crée un nouveau paragraphe (copie du style du placeholder)
            //    qui va contenir l'image de logo
            Paragraph logoParagraph = CreateLogoParagraph(placeholderParagraph);

            // 4. On insère ce paragraphe juste après celui du placeholder
            InsertParagraphAfterPlaceholder(parentBlocks, placeholderParagraph, logoParagraph);

            // 5. On supprime le placeholder d'origine
            RemovePlaceholder(parentBlocks, placeholderParagraph);
        }


        private Paragraph? FindParentParagraph(string placeholder)
        {
            var contentRange = Find(placeholder);
            if (contentRange == null)
                return null;

            // Walks up from the start of the match until it reaches the enclosing paragraph.
            for (var ancestor = contentRange.Start.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                if (ancestor is Paragraph p)
                    return p;
            }
            return null;
        }

        // Méthode utilitaire pour trouver le premier ContentRange correspondant au placeholder
        private ContentRange? Find(string placeholder)
        {
            // Only the first occurrence is used; any later copies of the placeholder are ignored.
            return PageDeGardeDocx.Content
                                  .Find(placeholder)
                                  .FirstOrDefault();
        }

        private static BlockCollection? GetBlocks(Element parent)
        {
            if (parent is Section section)
                return section.Blocks; // Blocs directement dans la Section
            if (parent is TableCell cell)
                return cell.Blocks;    // Blocs dans une cellule de tableau
            if (parent is HeaderFooter footer)
                return footer.Blocks; // Blocs dans un en-tête ou pied de page
            return null;
        }

        private Paragraph CreateLogoParagraph(Paragraph template)
        {
            var logoParagraph = new Paragraph(PageDeGardeDocx)
            {
                ParagraphFormat = { Alignment = template.ParagraphFormat.Alignment }
            };

            Picture picture = CreateLogoPicture();

            logoParagraph.Inlines.Add(picture);

            return logoParagraph;
        }

        private Picture CreateLogoPicture()
        {
            BitmapSource logo = this.rapViewModel.Societe.LogoSociete.Clone();
            var logoStream = ApercuViewModel.ObtenirStreamDepuisBitmapSource(logo);
            // The longest side is scaled to 180 and the aspect ratio is kept.
            var scaledSize = CalculateScaledSize(logo, 180.0);

            return new Picture(PageDeGardeDocx, logoStream, scaledSize.Width, scaledSize.Height);
        }

        private Size CalculateScaledSize(BitmapSource bitmap, double targetMax)
        {
            // A 600x300 bitmap gives maxSize 600, so it becomes 180 wide and 90 high; the casts
            // truncate fractional pixel sizes.
            int maxSize = Math.Max((int)bitmap.Height, (int)bitmap.Width);
            double width = targetMax * bitmap.Width / maxSize;
            double height = targetMax * bitmap.Height / maxSize;
            return new Size(width, height);
        }

        private static void InsertParagraphAfterPlaceholder(
            BlockCollection blocks,
            Paragraph placeholder,
            Paragraph paragraph)
        {
            int placeholderIndex = blocks.IndexOf(placeholder);
            // Insertion happens at the placeholder's index plus one, so the logo lands directly
            // after it.
            blocks.Insert(placeholderIndex + 1, paragraph);
        }

        private void RemovePlaceholder(BlockCollection? parent, Paragraph placeholder)
        {
            // Guards against null arguments; the caller has already checked both.
            if (parent == null || placeholder == null)
                return;

            parent.Remove(placeholder);
        }
    }
}
