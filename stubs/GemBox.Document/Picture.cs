// Stand-in for GemBox.Document, written from the program's calls: an inline picture (w:drawing)
// sized in points. The image part is added when the picture has been placed in the document.
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System.IO;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace GemBox.Document
{
    public sealed class Picture : Inline
    {
        internal const long EmuParPoint = 12700;

        private readonly byte[] octets;
        private readonly A.Blip blip;
        private readonly DW.Extent etendue;
        private readonly A.Extents etendueForme;

        /// <summary>
        /// At the image's pixel size read as 96 dpi (a 200-pixel-wide image is 150 pt wide).
        /// </summary>
        public Picture(DocumentModel document, Stream imageStream) : this(document, Lire(imageStream), null)
        {
        }

        public Picture(DocumentModel document, Stream imageStream, double width, double height)
            : this(document, Lire(imageStream), new Size(width, height))
        {
        }

        private Picture(DocumentModel document, byte[] octets, Size? taille) : base(document, new W.Run())
        {
            this.octets = octets;
            blip = new A.Blip();
            etendue = new DW.Extent();
            etendueForme = new A.Extents();

            var inline = new DW.Inline(
                etendue,
                new DW.EffectExtent { LeftEdge = 0, TopEdge = 0, RightEdge = 0, BottomEdge = 0 },
                new DW.DocProperties { Id = 1U, Name = "Picture" },
                new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                new A.Graphic(new A.GraphicData(
                    new PIC.Picture(
                        new PIC.NonVisualPictureProperties(
                            new PIC.NonVisualDrawingProperties { Id = 0U, Name = "image.png" },
                            new PIC.NonVisualPictureDrawingProperties()),
                        new PIC.BlipFill(blip, new A.Stretch(new A.FillRectangle())),
                        new PIC.ShapeProperties(
                            new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, etendueForme),
                            new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
            {
                DistanceFromTop = 0U,
                DistanceFromBottom = 0U,
                DistanceFromLeft = 0U,
                DistanceFromRight = 0U
            };
            Xml.AppendChild(new W.Drawing(inline));

            Dimensionner(taille ?? TaillePng(octets));
            document.ImagesEnAttente.Add(this);
        }

        public InlineLayout Layout
        {
            get => new InlineLayout(new Size(Width, etendue.Cy.Value / (double)EmuParPoint));
            set => Dimensionner(value.Size);
        }

        /// <summary>
        /// Current width in points.
        /// </summary>
        public double Width => etendue.Cx.Value / (double)EmuParPoint;

        private void Dimensionner(Size taille)
        {
            long cx = (long)System.Math.Round(System.Math.Max(0, taille.Width) * EmuParPoint);
            long cy = (long)System.Math.Round(System.Math.Max(0, taille.Height) * EmuParPoint);
            etendue.Cx = cx;
            etendue.Cy = cy;
            etendueForme.Cx = cx;
            etendueForme.Cy = cy;
        }

        /// <summary>
        /// Adds the image to the part that holds the picture and points the drawing at it.
        /// </summary>
        internal void AjouterImage(OpenXmlPart part)
        {
            ImagePart image;
            switch (part)
            {
                // Every image part is created as PNG, whatever bytes the stream held. GemBox also
                // takes JPEG, GIF, BMP and other formats and keeps their type.
                case MainDocumentPart principal: image = principal.AddImagePart(ImagePartType.Png); break;
                case HeaderPart entete: image = entete.AddImagePart(ImagePartType.Png); break;
                case FooterPart pied: image = pied.AddImagePart(ImagePartType.Png); break;
                default: return;
            }
            using (var flux = new MemoryStream(octets))
                image.FeedData(flux);
            blip.Embed = part.GetIdOfPart(image);
        }

        internal byte[] Octets => octets;

        private static byte[] Lire(Stream flux)
        {
            using (var copie = new MemoryStream())
            {
                flux.CopyTo(copie);
                return copie.ToArray();
            }
        }

        /// <summary>
        /// The pixel size from the PNG header, in points at 96 dpi; 100 pt square for anything
        /// that is not a PNG.
        /// </summary>
        private static Size TaillePng(byte[] png)
        {
            // Any image that is not a PNG falls back to a 100 pt square in this stub. GemBox also
            // reads the pixel size of the other formats it supports.
            if (png.Length < 24 || png[0] != 0x89 || png[1] != (byte)'P' || png[2] != (byte)'N' || png[3] != (byte)'G')
                return new Size(100, 100);

            int largeur = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
            int hauteur = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
            return new Size(largeur * 0.75, hauteur * 0.75);
        }
    }
}
