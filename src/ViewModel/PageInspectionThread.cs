/*
 * Fills a Word report template for one inspection, using the GemBox.Document object model. The
 * constructor loads the template into InspectionTemporaire, and Remplir then runs six fill steps
 * in a fixed order. The first step swaps text tokens in place. The later steps locate a paragraph
 * holding a token, insert new paragraphs or tables just after it, and then remove the token
 * paragraph. Every element is created against InspectionTemporaire, and values are read from the
 * shared inspection view model and the graph bitmap list. The document is only edited here; it is
 * never saved.
 */
using GemBox.Document;
using GemBox.Document.Tables;
using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using WeldaTix.ViewModel;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.Releve;
using WeldaTix.ViewModel.Releve.BluetoothViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Rapport;
using WeldaTix.Model.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WeldaTix.ViewModel
{
    // Remplissage du modèle d'inspection
    internal class PageInspectionThread
    {
        /// <summary>
        /// Target layout size for an image's reference side; ObtenirPictureImage uses the second
        /// value instead when the IR view model's GrandeursPhysiques1958 flag is set.
        /// </summary>
        private int taillePixelImages = 175;
        private int taillePixelImages1958 = 250;
        /// <summary>
        /// ObtenirPictureImage overwrites the IR and fusion sizes on every call, so after a fill
        /// they hold the size of the last picture built of each kind, not these initial 150 values.
        /// </summary>
        private int widthPixelImageIrPixmap = 150;
        private int heigthPixelImageIRPixmap = 150;
        private int widthPixelImageFusPixmap = 150;
        private int heigthPixelImageFusPixmap = 150;
        /// <summary>
        /// CalculateGraphicSize multiplies by this value and divides by 300, which gives each graph
        /// half its bitmap size. For example, an 800 by 600 bitmap is laid out at 400 by 300.
        /// </summary>
        private int taillePixelGraphiques = 150;

        /// <summary>
        /// Used only by CreateTemperatureRun, so every temperature legend and isotherm line shares
        /// this size and bold style.
        /// </summary>
        private const int FontSize = 8; // taille de police pour les valeurs de température

        /// <summary>
        /// Convertisseurs utilisés pour remplir les emplacements dynamiques
        /// </summary>
        private readonly MeasureConverter measureConv;
        /// <summary>
        /// ConvertTemp, RemplirInfoImage and CreateFormeRow all share this temperature converter.
        /// CreateMeasureRow declares its own local measure and use converters with the same names
        /// as the fields below, so it uses those locals rather than these fields.
        /// </summary>
        private readonly TemperatureConverter tempConv;
        private readonly HumiditeConverter humiditeConv;
        private readonly DistanceConverter distanceConv;
        private readonly TransmittanceConverter transmittanceConv;
        private readonly MesureUseStringConverter converterMesureUse;

        /// <summary>
        /// Tells ObtenirPictureImage which view model bitmap to take and whether to record the size
        /// in the IR or fusion fields.
        /// </summary>
        private enum TypeImage
        {
            ImageIR,
            ImageNumerique,
            ImageFusionnee
        }

        /// <summary>
        /// Single source of every value written into the report: campaign info, images, shapes,
        /// graphs and Bluetooth data.
        /// </summary>
        public InspectionViewModel inspection; // le model d'une inspection
        /// <summary>
        /// Index i of this list is paired with inspection.Graphes[i], which supplies that graph's
        /// title.
        /// </summary>
        private List<BitmapSource> listeGraphiques; // la liste des graphiques qu'on place dans le document
        /// <summary>
        /// The only document touched by this class. Every Paragraph, Run, Table and Picture below
        /// is constructed with it as owner before being inserted into it.
        /// </summary>
        public DocumentModel InspectionTemporaire; // le document d'une inspection (celui avec le template) dans le bon dossier

        /// <summary>
        /// The template is loaded right away, so any failure to read cheminInspection surfaces from
        /// the constructor rather than from Remplir.
        /// </summary>
        public PageInspectionThread(InspectionViewModel inspection, string cheminInspection, List<BitmapSource> listeGraphiques)
        {
            this.inspection = inspection;
            this.listeGraphiques = listeGraphiques;
            this.measureConv = new MeasureConverter();
            this.tempConv = new TemperatureConverter();
            this.humiditeConv = new HumiditeConverter();
            this.distanceConv = new DistanceConverter();
            this.transmittanceConv = new TransmittanceConverter();
            this.converterMesureUse = new MesureUseStringConverter();

            InspectionTemporaire = DocumentModel.Load(cheminInspection);
        }

        /// <summary>
        /// La méthode principale qui remplit tous les emplacements du document.
        /// </summary>
        public void Remplir()
        {
            // Each step searches the document in whatever state the previous steps left it, and
            // each step only looks for its own tokens.
            RemplirInformations();
            RemplirImages();
            RemplirGraphiques();
            RemplirInfoImage();
            RemplirInfoFormes();
            RemplirInfoBluetooth();
        }

        #region Remplir Informations

        /// <summary>
        /// Remplit l'opérateur, la date,... juste les strings basiques
        /// </summary>
        private void RemplirInformations()
        {
            // Campaign-level fields come from the IR image's campaign information, not from the
            // inspection itself.
            InformationsCampagne infosCampagne = inspection.ImageIRViewModel.InformationsDeCampagne;

            Replace("<<<Operator>>>", infosCampagne.Operateur);
            Replace("<<<Place>>>", infosCampagne.Lieux);
            Replace("<<<Date>>>", infosCampagne.Date);
            Replace("<<<Observations>>>", infosCampagne.Observations);
            Replace("<<<Recommendations>>>", inspection.Recommandations);
            // The priority's description text is used as a resource key, so the report shows the
            // localized label rather than the raw description.
            Replace("<<<InspectionPriority>>>", inspection.MainViewModel.RmRapport.GetString(inspection.Priorite.GetDescription()));
            Replace("<<<InspectionName>>>", inspection.NomCampagne);
            Replace("<<<Equipement>>>", infosCampagne.Equipement);
        }

        // Remplissage facilité
        private void Replace(string placeholder, object value)
        {
            // A null value becomes an empty string, so the token is erased rather than left
            // visible or passed on as null.
            GemBoxHelper.Replace(InspectionTemporaire, placeholder, value?.ToString() ?? string.Empty);
        }

        #endregion Remplir Informations

        #region Remplir Images

        /// <summary>
        /// Remplit les images dans le rapport, soit en une à une, soit en tableau
        /// </summary>
        private void RemplirImages()
        {
            // The two image layouts do not exclude each other. A template holding both tokens gets
            // both the single images and the table.
            var irPlaceholder = FindParagraph("<<<ImageIR>>>");
            if (irPlaceholder != null)
            {
                // The numeric and fusion tokens are only searched for here. A template with
                // <<<ImageNum>>> or <<<ImageFusion>>> but no <<<ImageIR>>> keeps those tokens as
                // text.
                RemplirImagesIndividuelles(irPlaceholder);
            }
            var tabPlaceholder = FindParagraph("<<<Images>>>");
            if (tabPlaceholder != null)
            {
                RemplirImagesTableau(tabPlaceholder);
            }
        }

        // Remplir les images en une à une
        private void RemplirImagesIndividuelles(Paragraph placeholderParagraph)
        {
            var numPlaceholder = FindParagraph("<<<ImageNum>>>");
            var fusionPlaceholder = FindParagraph("<<<ImageFusion>>>");

            // GetBlocks accepts a null paragraph, so a missing numeric or fusion token just yields
            // null blocks, and the matching Replace method returns early.
            var irBlocks = GetBlocks(placeholderParagraph);
            var numBlocks = GetBlocks(numPlaceholder);
            var fusionBlocks = GetBlocks(fusionPlaceholder);

            ReplaceThermalImagePlaceholder(
                placeholderParagraph,
                irBlocks);

            ReplaceNumericImagePlaceholder(
                numPlaceholder,
                numBlocks);

            ReplaceFusionImagePlaceholder(
                fusionPlaceholder,
                fusionBlocks);
        }

        // Récupération des différents placeholders
        private static BlockCollection? GetBlocks(Paragraph? paragraph)
        {
            // Only paragraphs sitting directly in a section body, a table cell or a header/footer
            // are handled. Any other parent gives null, and callers then leave the token in place.
            var parent = paragraph?.Parent;
            return parent switch
            {
                Section section => section.Blocks, // dans les paragraphes directement (haut de page)
                TableCell cell => cell.Blocks, // dans les tableaux
                HeaderFooter header => header.Blocks, // dans les en-têtes
                _ => null
            };
        }

        /// <summary>
        /// Remplacement de l'emplacement pour la première palette (Image Infra Rouge)
        /// </summary>
        private void ReplaceThermalImagePlaceholder(
            Paragraph placeholderParagraph,
            BlockCollection? irBlocks)
        {
            // Without a supported container the IR token stays in the document untouched.
            if (irBlocks == null)
                return;

            // Inserting at insertionIndex + 1 and removing the token last keeps the new blocks
            // where the token was. For example, with the token at 3, the image goes to 4 and the
            // isotherm to 5; after removal they sit at 3 and 4.
            int insertionIndex = irBlocks.IndexOf(placeholderParagraph);

            Paragraph thermalParagraph = CreateThermalImageParagraph(placeholderParagraph);
            irBlocks.Insert(insertionIndex + 1, thermalParagraph);

            // AddIsothermBlockIfExists inserts at the index it receives plus one, so the isotherm
            // line lands right after the thermal image paragraph.
            AddIsothermBlockIfExists(irBlocks, insertionIndex + 1);

            irBlocks.Remove(placeholderParagraph);
        }

        // Remplir l'emplacement avec l'image infra rouge
        private Paragraph CreateThermalImageParagraph(Paragraph placeholder)
        {
            // Obtenir l'image infra rouge
            Picture thermalPicture = ObtenirPictureImage(TypeImage.ImageIR);

            // Retourner un paragraphe créer de toute pièces
            return CreatePaletteImageParagraph(
                placeholder,
                thermalPicture);
        }

        // L'emplacement isotherme facultatif
        private void AddIsothermBlockIfExists(BlockCollection blocks, int index)
        {
            // The isotherm line is optional; a null IsothermeOpacity is read as "no isotherm", and
            // nothing is inserted.
            var ir = inspection.ImageIRViewModel.ImageIR;

            if (ir.IsothermeOpacity == null)
                return;

            string text = BuildIsothermText(ir);

            var paragraph = new Paragraph(InspectionTemporaire);
            paragraph.Inlines.Add(CreateTemperatureRun(text));

            blocks.Insert(index + 1, paragraph);
        }

        // Texte de l'isotherme (min et max)
        private string BuildIsothermText(ImageIR ir)
        {
            // Builds a line such as label, four spaces, Min label and value, four spaces, Max
            // label and value. ConvertTemp pads each value with two spaces on each side, and it
            // yields an empty string for a null bound.
            return inspection.MainViewModel.RmRubban.GetString("Isotherme") +
                "    " +
                inspection.MainViewModel.RmRapport.GetString("Min") +
                ConvertTemp(ir.IsothermeMin) +
                "    " +
                inspection.MainViewModel.RmRapport.GetString("Max") +
                ConvertTemp(ir.IsothermeMax);
        }

        /// <summary>
        /// Créer un emplacement ou on place une image + sa palette dedans
        /// </summary>
        private Paragraph CreatePaletteImageParagraph(Paragraph templateParagraph, Picture image)
        {
            // Le paragraphe avec l'image dedans
            Paragraph paragraph = CreateImageParagraph(templateParagraph, image);

            // La palette des températures
            paragraph.Inlines.Add(CreateLineBreak());
            // The legend follows the image after a line break: min temperature, palette strip, max
            // temperature. Both values are read from the IR image, including when the picture is
            // the fused one.
            paragraph.Inlines.Add(CreateTemperatureRun(GetMinTemperature()));
            // The palette width follows the picture width, and GetPaletteImage takes 95 off it so
            // the two temperature labels fit on the same line.
            paragraph.Inlines.Add(GetPaletteImage(image.Width, 10));
            paragraph.Inlines.Add(CreateTemperatureRun(GetMaxTemperature()));

            return paragraph;
        }

        /// <summary>
        /// Création d'un emplacement ou l'on place une image dedans (+ un style)
        /// </summary>
        private Paragraph CreateImageParagraph(Paragraph templateParagraph, Picture image)
        {
            // Only the alignment of the template paragraph is carried over. Other paragraph
            // formatting from the token paragraph is not copied.
            var paragraph = new Paragraph(InspectionTemporaire)
            {
                ParagraphFormat =
            {
                Alignment = templateParagraph.ParagraphFormat.Alignment
            }
            };

            paragraph.Inlines.Add(image);
            return paragraph;
        }

        /// <summary>
        /// Créer un retour à la ligne dans le document
        /// </summary>
        private SpecialCharacter CreateLineBreak()
        {
            // A line break inside the paragraph, rather than a new paragraph, so the image and its
            // legend stay in one block.
            return new SpecialCharacter(InspectionTemporaire, SpecialCharacterType.LineBreak);
        }

        /// <summary>
        /// Température minimale / maximale de l'image, convertie dans l'unité choisie
        /// </summary>
        private string GetMinTemperature()
        {
            return ConvertTemp(inspection.ImageIRViewModel.ImageIR.TempMin);
        }

        private string GetMaxTemperature()
        {
            return ConvertTemp(inspection.ImageIRViewModel.ImageIR.TempMax);
        }

        /// <summary>
        /// Créer le texte d'une température (petite police, en gras)
        /// </summary>
        private Run CreateTemperatureRun(string temperature)
        {
            // Temperatures are written small and bold so the legend stays compact next to the
            // palette strip.
            return new Run(InspectionTemporaire, temperature)
            {
                CharacterFormat =
                {
                    Size = FontSize,
                    Bold = true
                }
            };
        }

        /// <summary>
        /// Get une image dans un format
        /// </summary>
        private Picture ObtenirPictureImage(TypeImage typeImage)
        {
            // Chooses the reference size. For example, 175 normally, or 250 when
            // GrandeursPhysiques1958 is true.
            int pixelSize = taillePixelImages;

            if (inspection.ImageIRViewModel.GrandeursPhysiques1958)
            {
                pixelSize = taillePixelImages1958;
            }

            switch (typeImage)
            {
                case TypeImage.ImageIR:
                    {
                        // The screenshot is cloned before being turned into a stream, so the
                        // encoding works on a copy of the view model's bitmap.
                        var bitmap = inspection.ImageIRViewModel.ScreenshotImageFormes.Clone();
                        var stream = ApercuViewModel.ObtenirStreamDepuisBitmapSource(bitmap);

                        // If the template name contains "3", the longer side is scaled to
                        // pixelSize; otherwise the width is. A 480 by 640 image gives 175 by 233
                        // normally, and 131 by 175 with "3".
                        int maxSide = inspection.MainViewModel.RapViewModel.TemplateWord.NomModele.Contains("3")
                            ? Math.Max((int)bitmap.Height, (int)bitmap.Width)
                            : (int)bitmap.Width;

                        // Multiplying before the integer division keeps precision, and the result
                        // is truncated. For example, 175 * 480 / 640 = 131.25 becomes 131.
                        widthPixelImageIrPixmap = pixelSize * (int)bitmap.Width / maxSide;
                        heigthPixelImageIRPixmap = pixelSize * (int)bitmap.Height / maxSide;

                        // The stream is embedded as a new Picture, and its inline layout is then
                        // forced to the computed size so the aspect ratio is kept.
                        var picture = new Picture(InspectionTemporaire, stream);

                        picture.Layout = new InlineLayout(
                            new GemBox.Document.Size(
                                widthPixelImageIrPixmap,
                                heigthPixelImageIRPixmap));

                        return picture;
                    }

                case TypeImage.ImageNumerique:
                    {
                        // The numeric image uses the same sizing rule as the IR image, but its
                        // size is kept in locals instead of fields.
                        var bitmap = inspection.ImageNumeriqueViewModel.ApercuImage.Clone();
                        var stream = ApercuViewModel.ObtenirStreamDepuisBitmapSource(bitmap);

                        int maxSide = inspection.MainViewModel.RapViewModel.TemplateWord.NomModele.Contains("3")
                            ? Math.Max((int)bitmap.Height, (int)bitmap.Width)
                            : (int)bitmap.Width;

                        int width = pixelSize * (int)bitmap.Width / maxSide;
                        int height = pixelSize * (int)bitmap.Height / maxSide;

                        var picture = new Picture(InspectionTemporaire, stream);

                        picture.Layout = new InlineLayout(
                            new GemBox.Document.Size(width, height));

                        return picture;
                    }

                case TypeImage.ImageFusionnee:
                    {
                        // The fused image is taken from its screenshot and sized with the same
                        // template-name rule.
                        var bitmap = inspection.ImageFusionneeViewModel.ScreenshotImageFusionnee.Clone();
                        var stream = ApercuViewModel.ObtenirStreamDepuisBitmapSource(bitmap);

                        int maxSide = inspection.MainViewModel.RapViewModel.TemplateWord.NomModele.Contains("3")
                            ? Math.Max(bitmap.PixelHeight, bitmap.PixelWidth)
                            : bitmap.PixelWidth;

                        widthPixelImageFusPixmap = pixelSize * (int)bitmap.Width / maxSide;
                        heigthPixelImageFusPixmap = pixelSize * (int)bitmap.Height / maxSide;

                        var picture = new Picture(InspectionTemporaire, stream);

                        picture.Layout = new InlineLayout(
                            new GemBox.Document.Size(
                                widthPixelImageFusPixmap,
                                heigthPixelImageFusPixmap));

                        return picture;
                    }

                default:
                    return null;
            }
        }

        // Conversion des °C - °F - °K
        private string ConvertTemp(float? temp)
        {
            // A missing temperature yields an empty string, so the legend or cell shows nothing
            // for that bound.
            if (!temp.HasValue)
                return string.Empty;

            // As with every converter call in this file, 2 is passed as the parameter and the
            // invariant culture is used. The result is padded with two spaces on each side so it
            // does not touch the palette image.
            return "  " + tempConv.Convert(
                temp,
                null,
                2,
                System.Globalization.CultureInfo.InvariantCulture
            )?.ToString() + "  ";
        }

        /// <summary>
        /// The palette bitmap is cloned, rotated a quarter turn, and embedded at width minus 95 by
        /// the given height. For example, a picture width of 175 gives an 80 by 10 strip.
        /// </summary>
        private Picture GetPaletteImage(double width, double height)
        {
            var bitmap = inspection.ImageIRViewModel.BitmapPalette.Clone();
            var stream = ApercuViewModel.ObtenirStreamDepuisBitmapSource(Rotate90(bitmap));

            Picture picture = new Picture(InspectionTemporaire, stream, width - 95, height);
            return picture;
        }

        /// <summary>
        /// TransformedBitmap requires Source and Transform to be set between BeginInit and EndInit.
        /// A positive 90 degree RotateTransform turns the image clockwise.
        /// </summary>
        private BitmapSource Rotate90(BitmapSource source)
        {
            TransformedBitmap t = new TransformedBitmap();
            t.BeginInit();
            t.Source = source;
            t.Transform = new RotateTransform(90);
            t.EndInit();

            return t;
        }

        /// <summary>
        /// Remplir un emplacement avec l'image numérique
        /// </summary>
        private void ReplaceNumericImagePlaceholder(Paragraph placeholder, BlockCollection blocks)
        {
            // A missing token or container leaves everything untouched.
            if (blocks == null || placeholder == null)
                return;

            // Without a numeric view model the token is still removed below, so the spot ends up
            // empty.
            if (inspection.ImageNumeriqueViewModel != null)
            {
                InsertNumericImageParagraph(blocks, placeholder);
            }

            blocks.Remove(placeholder);
        }

        /// <summary>
        /// The numeric image gets no palette legend, since it carries no temperatures.
        /// </summary>
        private void InsertNumericImageParagraph(BlockCollection blocks, Paragraph placeholder)
        {
            var paragraph = CreateImageParagraph(
                placeholder,
                ObtenirPictureImage(TypeImage.ImageNumerique));

            // The index is looked up just before inserting, because the token paragraph is still
            // present at this point.
            int index = blocks.IndexOf(placeholder);
            blocks.Insert(index + 1, paragraph);
        }

        /// <summary>
        /// Remplir un emplacement avec l'image fusionnée
        /// </summary>
        private void ReplaceFusionImagePlaceholder(
            Paragraph placeholder,
            BlockCollection blocks)
        {
            if (blocks == null || placeholder == null)
                return;

            // As with the numeric image, the token is removed below even when there is no fused
            // image.
            if (inspection.ImageFusionneeViewModel != null)
            {
                InsertFusionImageParagraph(blocks, placeholder);
            }

            blocks.Remove(placeholder);
        }

        private void InsertFusionImageParagraph(
            BlockCollection blocks,
            Paragraph placeholder)
        {
            // The fused picture receives the full palette legend, built from the IR palette bitmap
            // and IR min and max.
            var picture = ObtenirPictureImage(TypeImage.ImageFusionnee);

            var paragraph = CreatePaletteImageParagraph(
                placeholder,
                picture);

            InsertParagraphAfterPlaceholder(blocks, placeholder, paragraph);
        }

        // Méthode mutualisée
        private static void InsertParagraphAfterPlaceholder(
            BlockCollection blocks,
            Paragraph placeholder,
            Paragraph paragraph)
        {
            int index = blocks.IndexOf(placeholder);
            blocks.Insert(index + 1, paragraph);
        }

        /// <summary>
        /// Remplir l'emplacement en tableau
        /// </summary>
        private void RemplirImagesTableau(Paragraph placeholderParagraph)
        {
            // Cast l'emplacement
            BlockCollection blocks = placeholderParagraph.ParentCollection;
            // The table replaces the token at its position. It is inserted just after the token
            // paragraph, and the token is removed afterwards.
            int index = blocks.IndexOf(placeholderParagraph);

            // Créer un tableau sans bords
            var table = CreateBorderlessTable();

            // There are two rows. Each section appends one title cell to the header row and one
            // cell to the content row, which keeps the columns aligned.
            var headerRow = new TableRow(InspectionTemporaire);
            var contentRow = new TableRow(InspectionTemporaire);

            table.Rows.Add(headerRow);
            table.Rows.Add(contentRow);

            // The IR column is always added. The numeric and fusion columns are added only when
            // their view models exist, so the table has one to three columns.
            AddInfraredSection(headerRow, contentRow);
            AddNumericImageSectionIfAvailable(headerRow, contentRow);
            AddFusionImageSectionIfAvailable(headerRow, contentRow);

            blocks.Insert(index + 1, table);
            blocks.Remove(placeholderParagraph);
        }

        /// <summary>
        /// Starts centered with every border turned off. ApplyTableStyle later adds borders back
        /// for the shapes and Bluetooth tables.
        /// </summary>
        private Table CreateBorderlessTable()
        {
            var table = new Table(InspectionTemporaire)
            {
                TableFormat =
                {
                    Alignment = HorizontalAlignment.Center
                }
            };

            table.TableFormat.Borders.SetBorders(
                MultipleBorderTypes.All,
                BorderStyle.None,
                GemBox.Document.Color.Black,
                0);

            return table;
        }

        private void AddInfraredSection(
            TableRow headerRow,
            TableRow contentRow)
        {
            var picture = ObtenirPictureImage(TypeImage.ImageIR);

            AddImageSection(
                headerRow,
                contentRow,
                inspection.MainViewModel.RmRapport.GetString("ImageIR"),
                picture);

            // This is the cell AddImageSection just appended, so the palette legend goes under the
            // IR image in the same column.
            var cell = contentRow.Cells[contentRow.Cells.Count - 1];
            cell.Blocks.Add(
                CreatePaletteLegendParagraph(picture.Width));
        }

        /// <summary>
        /// The same legend as in CreatePaletteImageParagraph, but as its own centered paragraph
        /// with no line break, since it follows the image paragraph in the cell.
        /// </summary>
        private Paragraph CreatePaletteLegendParagraph(double imageWidth)
        {
            var paragraph = new Paragraph(InspectionTemporaire)
            {
                ParagraphFormat =
                {
                    Alignment = HorizontalAlignment.Center
                }
            };

            paragraph.Inlines.Add(
                CreateTemperatureRun(
                    ConvertTemp(inspection.ImageIRViewModel.ImageIR.TempMin)));

            paragraph.Inlines.Add(
                GetPaletteImage(imageWidth, 10));

            paragraph.Inlines.Add(
                CreateTemperatureRun(
                    ConvertTemp(inspection.ImageIRViewModel.ImageIR.TempMax)));

            return paragraph;
        }

        private void AddImageSection(
            TableRow headerRow,
            TableRow contentRow,
            string title,
            Picture picture)
        {
            // The title is centered and bold in the header cell, while the picture goes into a
            // plain paragraph in the content cell.
            var headerCell = new TableCell(InspectionTemporaire);
            var contentCell = new TableCell(InspectionTemporaire);

            var titleParagraph = new Paragraph(InspectionTemporaire);

            titleParagraph.ParagraphFormat.Alignment =
                HorizontalAlignment.Center;

            titleParagraph.Inlines.Add(
                new Run(InspectionTemporaire, title)
                {
                    CharacterFormat =
                    {
                        Bold = true
                    }
                });

            headerCell.Blocks.Add(titleParagraph);

            var imageParagraph = new Paragraph(InspectionTemporaire);
            imageParagraph.Inlines.Add(picture);

            contentCell.Blocks.Add(imageParagraph);

            headerRow.Cells.Add(headerCell);
            contentRow.Cells.Add(contentCell);
        }

        private void AddNumericImageSectionIfAvailable(
            TableRow headerRow,
            TableRow contentRow)
        {
            // With no numeric view model, neither row gets a cell, so the table keeps one column
            // fewer.
            if (inspection.ImageNumeriqueViewModel == null)
                return;

            AddImageSection(
                headerRow,
                contentRow,
                inspection.MainViewModel.RmRapport.GetString("ImageNumérique"),
                ObtenirPictureImage(TypeImage.ImageNumerique));
        }

        private void AddFusionImageSectionIfAvailable(
            TableRow headerRow,
            TableRow contentRow)
        {
            // Same rule for the fused image: no view model, no column.
            if (inspection.ImageFusionneeViewModel == null)
                return;

            var picture = ObtenirPictureImage(TypeImage.ImageFusionnee);

            AddImageSection(
                headerRow,
                contentRow,
                inspection.MainViewModel.RmRapport.GetString("ImageFusionnee"),
                picture);

            // As for the IR column, the legend is appended to the last content cell; its values
            // still come from the IR image.
            var cell = contentRow.Cells[contentRow.Cells.Count - 1];
            cell.Blocks.Add(
                CreatePaletteLegendParagraph(picture.Width));
        }

        #endregion Remplir Images

        #region Remplir Graphiques

        /// <summary>
        /// Remplir les graphiques (courbes)
        /// </summary>
        private void RemplirGraphiques()
        {
            // Un seul grand emplacement (facile, on insert aux endroits)
            var placeholder = FindParagraph("<<<Graphics>>>");
            // GetBlocks returns null both when <<<Graphics>>> is absent and when its parent is not
            // supported. Either way, control falls back to the numbered tokens.
            BlockCollection blocks = GetBlocks(placeholder);

            if (blocks != null)
            {
                ReplaceGraphicsPlaceholder(
                    placeholder,
                    blocks);
            }
            else
            {
                // Plusieurs emplacements (on insert aux bons endroits + on supprime les emplacements)
                HandleSingleGraphic("<<<Graphic1>>>", 0);
                // The numbered tokens map to list indexes 0, 1 and 2. In this mode, graphs past
                // the third are not placed.
                HandleSingleGraphic("<<<Graphic2>>>", 1);
                HandleSingleGraphic("<<<Graphic3>>>", 2);
            }
        }

        /// <summary>
        /// Remplacement dans le vrai document
        /// </summary>
        private void ReplaceGraphicsPlaceholder(
            Paragraph placeholder,
            BlockCollection blocks)
        {
            // Each graph i goes in at insertionIndex + i, which pushes the token down. For
            // example, with the token at 5 and two graphs, the graphs take 5 and 6 and the token
            // moves to 7 before being removed.
            int insertionIndex = blocks.IndexOf(placeholder);

            InsertGraphics(blocks, insertionIndex);
            blocks.Remove(placeholder);
        }

        // Insérer les grphiques
        private void InsertGraphics(
            BlockCollection blocks,
            int insertionIndex)
        {
            // Every index of listeGraphiques must also exist in inspection.Graphes, because
            // AddGraphicTitle reads the name at the same index.
            for (int i = 0; i < listeGraphiques.Count; i++)
            {
                Paragraph paragraph = CreateGraphicParagraph(i);
                blocks.Insert(insertionIndex + i, paragraph);
            }
        }

        // On reformate le paragraphe (pour le style)
        private Paragraph CreateGraphicParagraph(int graphicIndex)
        {
            var paragraph = new Paragraph(InspectionTemporaire);

            // KeepLinesTogether keeps the title, line break and image of one graph on the same
            // page.
            paragraph.ParagraphFormat.Alignment = HorizontalAlignment.Center;
            paragraph.ParagraphFormat.KeepLinesTogether = true;

            AddGraphicTitle(paragraph, graphicIndex);
            AddGraphicImage(paragraph, graphicIndex);

            return paragraph;
        }

        // graphe titre
        private void AddGraphicTitle(
            Paragraph paragraph,
            int graphicIndex)
        {
            // The title is taken from the inspection's graph list, and the image from
            // listeGraphiques at the same index.
            string? title = inspection.Graphes[graphicIndex].Nom;

            paragraph.Inlines.Add(
                new Run(InspectionTemporaire, title));

            paragraph.Inlines.Add(
                CreateLineBreak());
        }

        // graphe image
        private void AddGraphicImage(
            Paragraph paragraph,
            int graphicIndex)
        {
            paragraph.Inlines.Add(
                CreateGraphicPicture(graphicIndex));
        }

        // méthode mutualisée
        private Picture CreateGraphicPicture(int graphicIndex)
        {
            // The bitmap is cloned before encoding, and the clone also drives the layout size
            // computed next.
            var bitmap = listeGraphiques[graphicIndex].Clone();

            var stream = ApercuViewModel
                .ObtenirStreamDepuisBitmapSource(bitmap);

            var size = CalculateGraphicSize(bitmap);

            var picture = new Picture(
                InspectionTemporaire,
                stream);

            picture.Layout = new InlineLayout(size);

            return picture;
        }

        // méthode mutualisée
        private GemBox.Document.Size CalculateGraphicSize(BitmapSource bitmap)
        {
            // This uses double arithmetic, so there is no truncation. For example, 150 * 801 / 300
            // = 400.5.
            return new GemBox.Document.Size(
                taillePixelGraphiques * bitmap.Width / 300,
                taillePixelGraphiques * bitmap.Height / 300);
        }

        // Le graphe individuel (pas l'emplacement lambda)
        private void HandleSingleGraphic(
            string placeholder,
            int graphicIndex)
        {
            var paragraph = FindParagraph(placeholder);

            // A missing token, or one with no parent collection, leaves that slot untouched.
            if (paragraph?.ParentCollection == null)
                return;

            BlockCollection parentCollection = paragraph.ParentCollection;

            // When either list has no entry for this slot, the token is removed so it does not
            // appear in the report. For example, with two graphs, <<<Graphic3>>> is simply erased.
            if (graphicIndex >= listeGraphiques.Count || graphicIndex >= inspection.Graphes.Count())
            {
                parentCollection.Remove(paragraph);
                return;
            }

            int index =
                parentCollection.IndexOf(paragraph);

            Paragraph graphicParagraph =
                CreateGraphicParagraph(graphicIndex);

            parentCollection.Insert(
                index + 1,
                graphicParagraph);

            parentCollection.Remove(paragraph);
        }

        #endregion Remplir Graphiques

        #region Remplir Infos Iamge
        /// <summary>
        /// Remplit sur le document les informations utilisées pour la création d'une image.
        /// </summary>
        private void RemplirInfoImage()
        {
            // Each physical quantity goes through its own converter with the same parameter 2 and
            // invariant culture. The emissivity is passed without conversion, so Replace formats
            // it with ToString.
            ImageIRViewModel image = inspection.ImageIRViewModel;

            Replace("<<<FileName>>>", image.Nom);
            Replace("<<<Emissivity>>>", image.GrandeursPhysiquesActuelles.Emissivite);
            Replace("<<<Humidity>>>", humiditeConv.Convert(image.GrandeursPhysiquesActuelles.Humidite, null, 2, CultureInfo.InvariantCulture));
            Replace("<<<TempAmb>>>", tempConv.Convert(image.GrandeursPhysiquesActuelles.TempAmbiante, null, 2, CultureInfo.InvariantCulture));
            Replace("<<<Distance>>>", distanceConv.Convert(image.GrandeursPhysiquesActuelles.DistanceEffective, null, 2, CultureInfo.InvariantCulture));
            Replace("<<<Transmittance>>>", transmittanceConv.Convert(image.GrandeursPhysiquesActuelles.Transmittance, null, 2, CultureInfo.InvariantCulture));
            Replace("<<<TempAtm>>>", tempConv.Convert(image.GrandeursPhysiquesActuelles.TempAtm, null, 2, CultureInfo.InvariantCulture));
        }
        #endregion

        #region Remplir Infos Formes

        /// <summary>
        /// Remplit sur le document les informations utilisées pour la création des formes.
        /// Température minimale, maximale et moyenne.
        /// </summary>
        private void RemplirInfoFormes()
        {
            var placeholder = FindParagraph("<<<Shapes>>>");

            if (placeholder == null)
                return;

            // The parent may be null. InsertTableAfterPlaceholder and RemovePlaceholder both do
            // nothing then, so the token stays in place.
            BlockCollection parent = GetBlocks(placeholder);

            List<FormeModel> formes = inspection.ImageIRViewModel.ImageIR.Formes;

            // When there are no shapes, the token is removed and no empty table is inserted.
            if (formes.Count == 0)
            {
                RemovePlaceholder(parent, placeholder);
                return;
            }

            var table = CreateFormesTable(formes);

            InsertTableAfterPlaceholder(
                parent,
                placeholder,
                table);

            RemovePlaceholder(parent, placeholder);
        }

        // méthode mutualisée
        private void InsertTableAfterPlaceholder(BlockCollection parent, Paragraph placeholder, Table table)
        {
            // Null parent guard shared by the shapes and Bluetooth tables.
            if (parent == null)
                return;

            int index = parent.IndexOf(placeholder);
            parent.Insert(index + 1, table);
        }

        // méthode mutualisée
        private void RemovePlaceholder(BlockCollection parent, Paragraph placeholder)
        {
            // Both arguments are checked, so this is a no-op when either is missing.
            if (parent == null || placeholder == null)
                return;

            parent.Remove(placeholder);
        }

        // Créer le tableau "Formes"
        private Table CreateFormesTable(List<FormeModel> formes)
        {
            // The borderless base is kept, and ApplyTableStyle then adds inner horizontal lines
            // and side borders. The top and bottom edges stay without borders.
            var table = CreateBorderlessTable();
            ApplyTableStyle(table);

            // The header has one titled cell and three empty cells, matching the four cells
            // CreateFormeRow builds for each shape.
            AddFormesHeader(table);

            // One row per shape, in list order, below the header.
            foreach (var f in formes)
            {
                table.Rows.Add(CreateFormeRow(f));
            }

            return table;
        }

        /// <summary>
        /// Créer les titres des colonnes et les ajoute dans le tableau "Formes"
        /// </summary>
        private void AddFormesHeader(Table table)
        {
            var header = new TableRow(InspectionTemporaire);

            header.Cells.Add(CreateHeaderCell(
            inspection.MainViewModel.RmRapport.GetString("MesureTempérature"))); // valeurs température

            // colonnes vides en titre
            header.Cells.Add(CreateEmptyCell());
            header.Cells.Add(CreateEmptyCell());
            header.Cells.Add(CreateEmptyCell());

            table.Rows.Add(header);
        }

        // Création d'une cellule (styles)
        private TableCell CreateHeaderCell(string text)
        {
            var cell = new TableCell(InspectionTemporaire);

            var paragraph = new Paragraph(InspectionTemporaire);

            paragraph.Inlines.Add(
                new Run(InspectionTemporaire, text)
                {
                    CharacterFormat = { Bold = true }
                });

            cell.Blocks.Add(paragraph);

            return cell;
        }

        // Création d'une cellule vide
        private TableCell CreateEmptyCell()
        {
            return new TableCell(InspectionTemporaire);
        }

        // Créer une ligne du tableau "Forme" (nom et infos de températures)
        private TableRow CreateFormeRow(FormeModel forme)
        {
            // The four cells are: the bold name; min and emissivity; max and reflected ambient
            // temperature; the mean. The "\n" markers are turned into line breaks by CreateCell.
            var row = new TableRow(InspectionTemporaire);

            // cellule nom
            row.Cells.Add(
                CreateCell(forme.Nom, true));

            // min & emissivité
            row.Cells.Add(
                CreateCell(
                    $"{Get("Min")}{tempConv.Convert(forme.TempMin, null, 2, System.Globalization.CultureInfo.InvariantCulture)}\n" +
                    $"{Get("Emissivité")}{forme.GrandeursPhysiquesActuelles.Emissivite}"));

            // max & température environnante
            row.Cells.Add(
                CreateCell(
                    $"{Get("Max")}{tempConv.Convert(forme.TempMax, null, 2, System.Globalization.CultureInfo.InvariantCulture)}\n" +
                    $"{Get("TempEnv")}{tempConv.Convert(forme.GrandeursPhysiquesActuelles.TempAmbiantReflect, null, 2, System.Globalization.CultureInfo.InvariantCulture)}"));

            // moyenne
            row.Cells.Add(
                CreateCell(
                    $"{Get("Moy")}{tempConv.Convert(forme.TempMoy, null, 2, System.Globalization.CultureInfo.InvariantCulture)}"));

            return row;
        }

        // Obtenir une string depuis la ressource
        private string Get(string key)
        {
            // Looks up a localized label in the report resources. Each label is followed directly
            // by its value, with no separator added here.
            return inspection.MainViewModel.RmRapport.GetString(key);
        }

        // Créer le style du tableau
        private void ApplyTableStyle(Table table)
        {
            // The table spans the full text width, while CreateBorderlessTable's centering stays
            // in place.
            table.TableFormat.PreferredWidth = new TableWidth(100, TableWidthUnit.Percentage);

            table.TableFormat.Borders.SetBorders(
                MultipleBorderTypes.InsideHorizontal,
                BorderStyle.Single,
                GemBox.Document.Color.Black,
                0.8);

            table.TableFormat.Borders.SetBorders(
                MultipleBorderTypes.Left | MultipleBorderTypes.Right,
                BorderStyle.Single,
                GemBox.Document.Color.Black,
                0.8);
        }

        // Créer le style des cases
        private TableCell CreateCell(string text, bool bold = false)
        {
            var doc = InspectionTemporaire;

            var cell = new TableCell(doc);
            var paragraph = new Paragraph(doc);

            paragraph.ParagraphFormat.Alignment = HorizontalAlignment.Left;

            // The text is split on '\n' into one Run per piece, with a line break between pieces
            // but none after the last. For example, "A\nB" becomes Run A, break, Run B.
            var lines = text.Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                var run = new Run(doc, lines[i]);
                // The bold flag applies to every piece, so a name cell stays fully bold across
                // several lines.
                run.CharacterFormat.Bold = bold;

                paragraph.Inlines.Add(run);

                if (i < lines.Length - 1)
                {
                    paragraph.Inlines.Add(
                        new SpecialCharacter(doc, SpecialCharacterType.LineBreak));
                }
            }

            cell.Blocks.Add(paragraph);

            return cell;
        }

        #endregion Remplir Infos Formes

        #region Remplir Infos Bluetooth

        /// <summary>
        /// Remplit sur le document les informations utilisées pour les balises bluetooth.
        /// </summary>
        private void RemplirInfoBluetooth()
        {
            // The Bluetooth block follows the same token pattern as the shapes table.
            var placeholder = FindParagraph("<<<Bluetooth>>>");
            if (placeholder == null)
                return;

            BlockCollection parent =
                GetBlocks(placeholder);

            TabBluetoothViewModel bluetoothTab =
                inspection.ImageIRViewModel.TabBluetooth;

            // A hidden Bluetooth tab means no table; the token is simply removed.
            if (bluetoothTab.Visibility == false)
            {
                RemovePlaceholder(parent, placeholder);
                return;
            }

            Table table =
                CreateBluetoothTable(bluetoothTab);

            InsertTableAfterPlaceholder(
                parent,
                placeholder,
                table);

            RemovePlaceholder(
                parent,
                placeholder);
        }

        // Créer le tableau "Bluetooth"
        private Table CreateBluetoothTable(TabBluetoothViewModel bluetoothTab)
        {
            var table = CreateBorderlessTable();
            ApplyTableStyle(table);

            AddBluetoothHeader(table);
            AddBluetoothDevices(table, bluetoothTab);

            return table;
        }

        // Créer les titres des colonnes
        private void AddBluetoothHeader(Table table)
        {
            // Three columns: a titled first cell and two empty ones, matching device rows and
            // measure rows.
            TableRow header = new TableRow(InspectionTemporaire);

            header.Cells.Add(
                CreateHeaderCell(
                    inspection.MainViewModel.RmRapport
                        .GetString("MesureBluetooth")));

            header.Cells.Add(CreateEmptyCell());
            header.Cells.Add(CreateEmptyCell());

            table.Rows.Add(header);
        }

        // Créer les lignes lignes avec valeurs
        private void AddBluetoothDevices(Table table, TabBluetoothViewModel bluetoothTab)
        {
            // Each device row is followed at once by that device's measure rows, so the measures
            // sit under their device.
            for (int i = 0; i < bluetoothTab.NBDevice; i++)
            {
                AddDeviceRow(table, bluetoothTab, i);
                AddMeasureRows(table, bluetoothTab, i);
            }
        }

        // Créer les lignes titres avec les noms et adresses mac
        private void AddDeviceRow(Table table, TabBluetoothViewModel bluetoothTab, int index)
        {
            // The device name and address are bold, and the third cell is left empty to keep three
            // columns.
            var row = new TableRow(InspectionTemporaire
            );

            row.Cells.Add(
                CreateCell(
                    bluetoothTab.GetNameDevice(index),
                    true));

            row.Cells.Add(
                CreateCell(
                    bluetoothTab.GetAddressDevice(index),
                    true));

            row.Cells.Add(
                CreateEmptyCell());

            table.Rows.Add(row);
        }

        // Créer une ligne par mesure captée par l'appareil
        private void AddMeasureRows(Table table, TabBluetoothViewModel bluetoothTab, int deviceIndex)
        {
            // Each measure is handed to CreateMeasureRow as dynamic, so its members are resolved
            // at run time.
            foreach (BtDeviceViewMeausure measure in
                     bluetoothTab.GetListMeasureDevice(deviceIndex))
            {
                table.Rows.Add(
                    CreateMeasureRow(measure));
            }
        }

        // Créer la ligne mais remplir avec le nom de la mesure, sa valeur ET son utilisation
        private TableRow CreateMeasureRow(dynamic measure)
        {
            // Local instances with the same names as the fields; this method uses these, not the
            // shared ones.
            var measureConv = new MeasureConverter();
            var converterMesureUse = new MesureUseStringConverter();

            var row = new TableRow(InspectionTemporaire);

            // Because measure is dynamic, a missing Measure, name or MeasureUse member throws at
            // run time rather than failing to compile.
            row.Cells.Add(
                CreateCell(measure.Measure.name));

            // The converted value and its use are turned to text with ?.ToString(), so a null
            // conversion result is passed on to CreateCell as null.
            row.Cells.Add(
                CreateCell(
                    measureConv.Convert(measure.Measure, null, 2,
                        CultureInfo.InvariantCulture)?.ToString()));

            row.Cells.Add(
                CreateCell(
                    converterMesureUse.Convert(measure.MeasureUse, null, 2,
                        CultureInfo.InvariantCulture)?.ToString()));

            return row;
        }
        #endregion Remplir Infos Bluetooth

        #region Recherche

        /// <summary>
        /// Méthode pour récupérer les mots clés pour la réalisation des emplacements dans le rapport.
        /// </summary>
        private Paragraph FindParagraph(string value)
        {
            // Walks every descendant element of the current document and returns the first
            // paragraph whose text contains the token, or null. Only that first occurrence is
            // handled per call. When a caller removes the paragraph, any other text in it goes
            // too.
            return InspectionTemporaire
                .GetChildElements(true)
                .OfType<Paragraph>()
                .ToList()
                .FirstOrDefault(p => p.Content?.ToString()?.Contains(value) == true);
        }
        #endregion
    }
}
