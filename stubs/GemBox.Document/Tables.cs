// Stand-in for GemBox.Document, written from the program's calls: tables with alignment, borders
// and a preferred width, as w:tbl elements.
using DocumentFormat.OpenXml;
using System;
using System.Linq;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace GemBox.Document.Tables
{
    public sealed class Table : Block
    {
        public Table(DocumentModel document)
            : this(document, new W.Table(
                new W.TableProperties(new W.TableWidth { Width = "0", Type = W.TableWidthUnitValues.Auto }),
                new W.TableGrid()))
        {
        }

        internal Table(DocumentModel document, W.Table xml) : base(document, xml)
        {
        }

        public TableRowCollection Rows => new TableRowCollection((W.Table)Xml);

        public TableFormat TableFormat => new TableFormat((W.Table)Xml);

        /// <summary>
        /// Before saving: a table without grid columns gets one per column, sharing the text width
        /// (in twentieths of a point), and a cell without a paragraph gets an empty one.
        /// </summary>
        internal static void Completer(W.Table table, int largeurTexte)
        {
            var grille = table.GetFirstChild<W.TableGrid>();
            if (grille == null)
            {
                grille = new W.TableGrid();
                if (table.GetFirstChild<W.TableProperties>() is W.TableProperties proprietes)
                    proprietes.InsertAfterSelf(grille);
                else
                    table.PrependChild(grille);
            }
            if (!grille.Elements<W.GridColumn>().Any())
            {
                int colonnes = table.Elements<W.TableRow>()
                    .Select(r => r.Elements<W.TableCell>().Sum(c => c.TableCellProperties?.GridSpan?.Val?.Value ?? 1))
                    .DefaultIfEmpty(1).Max();
                colonnes = Math.Max(1, colonnes);
                for (int i = 0; i < colonnes; i++)
                    grille.AppendChild(new W.GridColumn { Width = (largeurTexte / colonnes).ToString() });
            }

            foreach (var cellule in table.Elements<W.TableRow>().SelectMany(r => r.Elements<W.TableCell>()))
            {
                if (!(cellule.LastChild is W.Paragraph))
                    cellule.AppendChild(new W.Paragraph());
            }
        }
    }

    public sealed class TableRowCollection
    {
        private readonly W.Table table;

        internal TableRowCollection(W.Table table)
        {
            this.table = table;
        }

        public void Add(TableRow row)
        {
            if (row.Xml.Parent != null)
                row.Xml.Remove();
            table.AppendChild(row.Xml);
        }
    }

    public sealed class TableRow : Element
    {
        public TableRow(DocumentModel document) : this(document, new W.TableRow())
        {
        }

        internal TableRow(DocumentModel document, W.TableRow xml) : base(document, xml)
        {
        }

        public TableCellCollection Cells => new TableCellCollection(Document, (W.TableRow)Xml);
    }

    public sealed class TableCellCollection
    {
        private readonly DocumentModel document;
        private readonly W.TableRow ligne;

        internal TableCellCollection(DocumentModel document, W.TableRow ligne)
        {
            this.document = document;
            this.ligne = ligne;
        }

        public int Count => ligne.Elements<W.TableCell>().Count();

        public TableCell this[int index] => (TableCell)document.Envelopper(ligne.Elements<W.TableCell>().ElementAt(index));

        public void Add(TableCell cell)
        {
            if (cell.Xml.Parent != null)
                cell.Xml.Remove();
            ligne.AppendChild(cell.Xml);
        }
    }

    public sealed class TableCell : Element
    {
        public TableCell(DocumentModel document)
            : this(document, new W.TableCell(new W.TableCellProperties(
                new W.TableCellWidth { Width = "0", Type = W.TableWidthUnitValues.Auto })))
        {
        }

        internal TableCell(DocumentModel document, W.TableCell xml) : base(document, xml)
        {
        }

        public BlockCollection Blocks => new BlockCollection(Document, Xml);
    }

    /// <summary>
    /// Writes straight into the table's properties (w:tblPr).
    /// </summary>
    public sealed class TableFormat
    {
        private readonly W.Table table;

        internal TableFormat(W.Table table)
        {
            this.table = table;
        }

        private W.TableProperties Proprietes
        {
            get
            {
                var proprietes = table.GetFirstChild<W.TableProperties>();
                if (proprietes == null)
                    proprietes = table.PrependChild(new W.TableProperties());
                return proprietes;
            }
        }

        public HorizontalAlignment Alignment
        {
            get
            {
                switch (Proprietes.TableJustification?.Val?.InnerText)
                {
                    case "center": return HorizontalAlignment.Center;
                    case "right":
                    case "end": return HorizontalAlignment.Right;
                    default: return HorizontalAlignment.Left;
                }
            }
            set
            {
                var valeur = value == HorizontalAlignment.Center ? W.TableRowAlignmentValues.Center
                    : value == HorizontalAlignment.Right ? W.TableRowAlignmentValues.Right
                    : W.TableRowAlignmentValues.Left;
                Proprietes.TableJustification = new W.TableJustification { Val = valeur };
            }
        }

        public TableBorders Borders => new TableBorders(Proprietes);

        public TableWidth PreferredWidth
        {
            get
            {
                var largeur = Proprietes.TableWidth;
                if (largeur?.Type?.InnerText == "pct" && double.TryParse(largeur.Width?.Value, out double cinquantiemes))
                    return new TableWidth(cinquantiemes / 50, TableWidthUnit.Percentage);
                return null;
            }
            set
            {
                // Percentages are stored in fiftieths: 100 % is 5000.
                Proprietes.TableWidth = new W.TableWidth
                {
                    Width = ((int)Math.Round(value.Value * 50)).ToString(),
                    Type = W.TableWidthUnitValues.Pct
                };
            }
        }
    }

    public sealed class TableBorders
    {
        private readonly W.TableProperties proprietes;

        internal TableBorders(W.TableProperties proprietes)
        {
            this.proprietes = proprietes;
        }

        /// <summary>
        /// Sets each side named in borderTypes; the width is in points (stored in eighths).
        /// </summary>
        public void SetBorders(MultipleBorderTypes borderTypes, BorderStyle borderStyle, Color color, double width)
        {
            if (proprietes.TableBorders == null)
                proprietes.TableBorders = new W.TableBorders();
            var bordures = proprietes.TableBorders;

            if (borderTypes.HasFlag(MultipleBorderTypes.Top))
                bordures.TopBorder = Bordure<W.TopBorder>(borderStyle, color, width);
            if (borderTypes.HasFlag(MultipleBorderTypes.Left))
                bordures.LeftBorder = Bordure<W.LeftBorder>(borderStyle, color, width);
            if (borderTypes.HasFlag(MultipleBorderTypes.Bottom))
                bordures.BottomBorder = Bordure<W.BottomBorder>(borderStyle, color, width);
            if (borderTypes.HasFlag(MultipleBorderTypes.Right))
                bordures.RightBorder = Bordure<W.RightBorder>(borderStyle, color, width);
            if (borderTypes.HasFlag(MultipleBorderTypes.InsideHorizontal))
                bordures.InsideHorizontalBorder = Bordure<W.InsideHorizontalBorder>(borderStyle, color, width);
            if (borderTypes.HasFlag(MultipleBorderTypes.InsideVertical))
                bordures.InsideVerticalBorder = Bordure<W.InsideVerticalBorder>(borderStyle, color, width);
        }

        private static T Bordure<T>(BorderStyle style, Color couleur, double largeur) where T : W.BorderType, new()
        {
            var bordure = new T();
            if (style == BorderStyle.None)
            {
                bordure.Val = W.BorderValues.Nil;
                return bordure;
            }
            // Every style other than None becomes a single line in this stub. GemBox writes the
            // style that was asked for, such as double or dotted.
            bordure.Val = W.BorderValues.Single;
            bordure.Size = (uint)Math.Round(largeur * 8);
            bordure.Space = 0U;
            bordure.Color = couleur.Hexa ?? "000000";
            return bordure;
        }
    }

    public enum TableWidthUnit
    {
        Percentage
    }

    public sealed class TableWidth
    {
        public TableWidth(double value, TableWidthUnit unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }

        public TableWidthUnit UnitType { get; }
    }
}
