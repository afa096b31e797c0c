// Stand-in for GemBox.Document, written from the program's calls: the element tree (section,
// header/footer, paragraph, run, line break) as thin wrappers over the OpenXml elements.
using DocumentFormat.OpenXml;
using System;
using System.Collections.Generic;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace GemBox.Document
{
    public abstract class Element
    {
        internal Element(DocumentModel document, OpenXmlElement xml)
        {
            Document = document;
            Xml = xml;
            document.Enregistrer(this);
        }

        internal DocumentModel Document { get; }

        internal OpenXmlElement Xml { get; }

        /// <summary>
        /// The enclosing element; null for the section, a header/footer, or an element not yet
        /// inserted.
        /// </summary>
        public Element Parent
        {
            get
            {
                var parent = Xml.Parent;
                return parent == null || parent is W.Document ? null : Document.Envelopper(parent);
            }
        }
    }

    /// <summary>
    /// Any other container (hyperlink, content control, ...), so that walking up Parent still
    /// reaches the paragraph.
    /// </summary>
    internal sealed class AutreElement : Element
    {
        internal AutreElement(DocumentModel document, OpenXmlElement xml) : base(document, xml)
        {
        }
    }

    public abstract class Block : Element
    {
        internal Block(DocumentModel document, OpenXmlElement xml) : base(document, xml)
        {
        }

        /// <summary>
        /// The blocks of the container that holds this block.
        /// </summary>
        public BlockCollection ParentCollection => Xml.Parent == null ? null : new BlockCollection(Document, Xml.Parent);
    }

    public abstract class Inline : Element
    {
        internal Inline(DocumentModel document, OpenXmlElement xml) : base(document, xml)
        {
        }
    }

    /// <summary>
    /// The whole body; its blocks are the body's paragraphs and tables (the final section
    /// properties are not a block).
    /// </summary>
    public sealed class Section : Element
    {
        internal Section(DocumentModel document, OpenXmlElement xml) : base(document, xml)
        {
        }

        public BlockCollection Blocks => new BlockCollection(Document, Xml);
    }

    public sealed class HeaderFooter : Element
    {
        internal HeaderFooter(DocumentModel document, OpenXmlElement xml) : base(document, xml)
        {
        }

        public BlockCollection Blocks => new BlockCollection(Document, Xml);
    }

    /// <summary>
    /// The paragraphs and tables directly inside a container (body, cell, header, footer).
    /// </summary>
    public sealed class BlockCollection
    {
        private readonly DocumentModel document;
        private readonly OpenXmlElement conteneur;

        internal BlockCollection(DocumentModel document, OpenXmlElement conteneur)
        {
            this.document = document;
            this.conteneur = conteneur;
        }

        private List<OpenXmlElement> Elements()
        {
            return conteneur.ChildElements.Where(e => e is W.Paragraph || e is W.Table).ToList();
        }

        public int IndexOf(Block block)
        {
            return Elements().IndexOf(block.Xml);
        }

        public void Insert(int index, Block block)
        {
            var elements = Elements();
            if (index < 0 || index > elements.Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            if (block.Xml.Parent != null)
                block.Xml.Remove();
            if (index < elements.Count)
                elements[index].InsertBeforeSelf(block.Xml);
            else if (elements.Count > 0)
                elements[elements.Count - 1].InsertAfterSelf(block.Xml);
            else if (conteneur.GetFirstChild<W.SectionProperties>() is W.SectionProperties section)
                section.InsertBeforeSelf(block.Xml);
            else
                conteneur.AppendChild(block.Xml);
        }

        public void Add(Block block)
        {
            Insert(Elements().Count, block);
        }

        public bool Remove(Block block)
        {
            if (block.Xml.Parent != conteneur)
                return false;
            block.Xml.Remove();
            return true;
        }
    }

    public sealed class InlineCollection
    {
        private readonly W.Paragraph paragraphe;

        internal InlineCollection(W.Paragraph paragraphe)
        {
            this.paragraphe = paragraphe;
        }

        public void Add(Inline inline)
        {
            if (inline.Xml.Parent != null)
                inline.Xml.Remove();
            paragraphe.AppendChild(inline.Xml);
        }
    }

    public sealed class Paragraph : Block
    {
        public Paragraph(DocumentModel document) : this(document, new W.Paragraph())
        {
        }

        internal Paragraph(DocumentModel document, W.Paragraph xml) : base(document, xml)
        {
        }

        internal W.Paragraph XmlParagraphe => (W.Paragraph)Xml;

        public InlineCollection Inlines => new InlineCollection(XmlParagraphe);

        public ParagraphFormat ParagraphFormat => new ParagraphFormat(Document, XmlParagraphe);

        public ContentRange Content => new ContentRange(Document, this);
    }

    /// <summary>
    /// Writes straight into the paragraph's properties (w:pPr).
    /// </summary>
    public sealed class ParagraphFormat
    {
        private readonly DocumentModel document;
        private readonly W.Paragraph paragraphe;

        internal ParagraphFormat(DocumentModel document, W.Paragraph paragraphe)
        {
            this.document = document;
            this.paragraphe = paragraphe;
        }

        private W.ParagraphProperties Proprietes
        {
            get
            {
                if (paragraphe.ParagraphProperties == null)
                    paragraphe.ParagraphProperties = new W.ParagraphProperties();
                return paragraphe.ParagraphProperties;
            }
        }

        /// <summary>
        /// The paragraph's own alignment, else its style's.
        /// </summary>
        public HorizontalAlignment Alignment
        {
            get
            {
                switch (new Styles(document).Alignement(paragraphe))
                {
                    case "center": return HorizontalAlignment.Center;
                    case "right":
                    case "end": return HorizontalAlignment.Right;
                    case "both":
                    case "distribute": return HorizontalAlignment.Justify;
                    default: return HorizontalAlignment.Left;
                }
            }
            set
            {
                W.JustificationValues valeur;
                switch (value)
                {
                    case HorizontalAlignment.Center: valeur = W.JustificationValues.Center; break;
                    case HorizontalAlignment.Right: valeur = W.JustificationValues.Right; break;
                    case HorizontalAlignment.Justify: valeur = W.JustificationValues.Both; break;
                    default: valeur = W.JustificationValues.Left; break;
                }
                Proprietes.Justification = new W.Justification { Val = valeur };
            }
        }

        public bool KeepLinesTogether
        {
            get => paragraphe.ParagraphProperties?.KeepLines != null;
            set => Proprietes.KeepLines = value ? new W.KeepLines() : null;
        }
    }

    public class Run : Inline
    {
        public Run(DocumentModel document, string text) : this(document, new W.Run())
        {
            var texte = new W.Text();
            ((W.Run)Xml).AppendChild(texte);
            Texte.Ecrire(texte, text ?? string.Empty);
        }

        internal Run(DocumentModel document, W.Run xml) : base(document, xml)
        {
        }

        public CharacterFormat CharacterFormat => new CharacterFormat((W.Run)Xml);
    }

    /// <summary>
    /// Writes straight into the run's properties (w:rPr). Size is in points.
    /// </summary>
    public sealed class CharacterFormat
    {
        private readonly W.Run run;

        internal CharacterFormat(W.Run run)
        {
            this.run = run;
        }

        private W.RunProperties Proprietes
        {
            get
            {
                if (run.RunProperties == null)
                    run.RunProperties = new W.RunProperties();
                return run.RunProperties;
            }
        }

        /// <summary>
        /// The run's own size in points (11 when it sets none).
        /// </summary>
        public double Size
        {
            get => double.TryParse(run.RunProperties?.FontSize?.Val?.Value, out double demiPoints) ? demiPoints / 2 : 11;
            set
            {
                string demiPoints = ((int)Math.Round(value * 2)).ToString(System.Globalization.CultureInfo.InvariantCulture);
                Proprietes.FontSize = new W.FontSize { Val = demiPoints };
                Proprietes.FontSizeComplexScript = new W.FontSizeComplexScript { Val = demiPoints };
            }
        }

        public bool Bold
        {
            get => run.RunProperties?.Bold is W.Bold gras && (gras.Val == null || gras.Val.Value);
            set
            {
                Proprietes.Bold = value ? new W.Bold() : null;
                Proprietes.BoldComplexScript = value ? new W.BoldComplexScript() : null;
            }
        }
    }

    public enum SpecialCharacterType
    {
        LineBreak
    }

    public sealed class SpecialCharacter : Inline
    {
        /// <summary>
        /// The characterType argument is ignored, so every instance is a run holding a single w:br
        /// line break, whereas GemBox builds the special character of the type it is given.
        /// </summary>
        public SpecialCharacter(DocumentModel document, SpecialCharacterType characterType)
            : base(document, new W.Run(new W.Break()))
        {
        }
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    /// <summary>
    /// A size in points.
    /// </summary>
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }

    public sealed class InlineLayout
    {
        public InlineLayout(Size size)
        {
            Size = size;
        }

        public Size Size { get; }
    }

    public struct Color
    {
        private Color(byte r, byte g, byte b)
        {
            Hexa = $"{r:X2}{g:X2}{b:X2}";
        }

        internal string Hexa { get; }

        public static Color Black => new Color(0, 0, 0);
    }

    public enum BorderStyle
    {
        None,
        Single
    }

    [Flags]
    public enum MultipleBorderTypes
    {
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        InsideHorizontal = 16,
        InsideVertical = 32,
        All = Top | Bottom | Left | Right | InsideHorizontal | InsideVertical
    }
}
