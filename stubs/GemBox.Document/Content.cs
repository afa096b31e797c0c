// Stand-in for GemBox.Document, written from the program's calls: content ranges and positions.
// Replace and Find read a paragraph's text across its runs, so a marker that Word split over
// several runs is still found.
using DocumentFormat.OpenXml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace GemBox.Document
{
    /// <summary>
    /// The content of a whole document, of one paragraph, or one match of Find.
    /// </summary>
    public sealed class ContentRange
    {
        private readonly DocumentModel document;
        private readonly W.Paragraph paragraphe;
        private readonly W.Run runDebut;
        private readonly W.Run runFin;
        private readonly string trouve;

        internal ContentRange(DocumentModel document)
        {
            this.document = document;
        }

        internal ContentRange(DocumentModel document, Paragraph paragraphe)
        {
            this.document = document;
            this.paragraphe = paragraphe.XmlParagraphe;
        }

        private ContentRange(DocumentModel document, W.Paragraph paragraphe, W.Run runDebut, W.Run runFin, string trouve)
        {
            this.document = document;
            this.paragraphe = paragraphe;
            this.runDebut = runDebut;
            this.runFin = runFin;
            this.trouve = trouve;
        }

        internal DocumentModel Document => document;

        internal bool EstDocument => paragraphe == null;

        public ContentPosition Start => Position(true);

        public ContentPosition End => Position(false);

        private ContentPosition Position(bool debut)
        {
            if (EstDocument)
                return new ContentPosition(document, document.Envelopper(document.Corps), true, debut);
            if (trouve != null)
                return new ContentPosition(document, document.Envelopper((debut ? runDebut : runFin) ?? (OpenXmlElement)paragraphe), false, debut);
            return new ContentPosition(document, document.Envelopper(paragraphe), false, debut);
        }

        /// <summary>
        /// Every paragraph of the range in document order: body (tables and text boxes included),
        /// then headers and footers.
        /// </summary>
        private IEnumerable<W.Paragraph> Paragraphes()
        {
            if (!EstDocument)
                return new[] { paragraphe }.Concat(paragraphe.Descendants<W.Paragraph>()).ToList();
            return document.Racines().SelectMany(r => r.Descendants<W.Paragraph>()).ToList();
        }

        /// <summary>
        /// Replaces every occurrence. The new text goes in the run where the match starts and
        /// keeps its formatting; the rest of the match is taken out of the following runs. A
        /// line feed in the new text becomes a line break.
        /// </summary>
        public void Replace(string searchText, string replaceText)
        {
            if (string.IsNullOrEmpty(searchText))
                return;
            replaceText = replaceText ?? string.Empty;

            foreach (var p in Paragraphes())
            {
                var morceaux = Texte.Morceaux(p);
                string texte = string.Concat(morceaux.Select(t => t.Text));
                var occurrences = Texte.Occurrences(texte, searchText);
                if (occurrences.Count == 0)
                    continue;

                int[] proprietaire = Texte.Proprietaires(morceaux);
                var nouveaux = morceaux.Select(_ => new StringBuilder()).ToArray();
                int suivante = 0;
                for (int i = 0; i < texte.Length;)
                {
                    if (suivante < occurrences.Count && occurrences[suivante] == i)
                    {
                        nouveaux[proprietaire[i]].Append(replaceText);
                        i += searchText.Length;
                        suivante++;
                    }
                    else
                    {
                        nouveaux[proprietaire[i]].Append(texte[i]);
                        i++;
                    }
                }

                for (int m = 0; m < morceaux.Count; m++)
                {
                    if (nouveaux[m].ToString() != morceaux[m].Text)
                        Texte.Ecrire(morceaux[m], nouveaux[m].ToString());
                }
            }
        }

        /// <summary>
        /// Every occurrence; each match's Start.Parent is the run where it starts.
        /// </summary>
        public IEnumerable<ContentRange> Find(string searchText)
        {
            var resultats = new List<ContentRange>();
            if (string.IsNullOrEmpty(searchText))
                return resultats;

            foreach (var p in Paragraphes())
            {
                var morceaux = Texte.Morceaux(p);
                string texte = string.Concat(morceaux.Select(t => t.Text));
                int[] proprietaire = Texte.Proprietaires(morceaux);
                foreach (int debut in Texte.Occurrences(texte, searchText))
                {
                    var runDebut = morceaux[proprietaire[debut]].Parent as W.Run;
                    var runFin = morceaux[proprietaire[debut + searchText.Length - 1]].Parent as W.Run;
                    resultats.Add(new ContentRange(document, p, runDebut, runFin, searchText));
                }
            }
            return resultats;
        }

        /// <summary>
        /// The plain text: the match, the paragraph's text, or the body's paragraphs one a line.
        /// </summary>
        public override string ToString()
        {
            if (trouve != null)
                return trouve;
            if (!EstDocument)
                return Texte.Brut(paragraphe);
            return string.Join("\n", document.Corps.Descendants<W.Paragraph>().Select(Texte.Brut));
        }
    }

    public sealed class ContentPosition
    {
        private readonly DocumentModel document;
        private readonly bool documentEntier;
        private readonly bool auDebut;

        internal ContentPosition(DocumentModel document, Element parent, bool documentEntier, bool auDebut)
        {
            this.document = document;
            Parent = parent;
            this.documentEntier = documentEntier;
            this.auDebut = auDebut;
        }

        public Element Parent { get; }

        /// <summary>
        /// Inserts a whole document at the start or end of another one, which is all the
        /// program does with it.
        /// </summary>
        public void InsertRange(ContentRange content)
        {
            if (!documentEntier || !content.EstDocument)
                throw new NotSupportedException("Only a whole document can be inserted, at the start or end of a document.");
            document.Inserer(content.Document, auDebut);
        }
    }

    /// <summary>
    /// Reading and writing a paragraph's text over its runs.
    /// </summary>
    internal static class Texte
    {
        /// <summary>
        /// The w:t elements of the paragraph itself (not of a paragraph nested in a text box).
        /// </summary>
        internal static List<W.Text> Morceaux(W.Paragraph p)
        {
            return p.Descendants<W.Text>().Where(t => t.Ancestors<W.Paragraph>().FirstOrDefault() == p).ToList();
        }

        /// <summary>
        /// For each character of the joined text, the index of the w:t it comes from.
        /// </summary>
        internal static int[] Proprietaires(List<W.Text> morceaux)
        {
            var resultat = new List<int>();
            for (int m = 0; m < morceaux.Count; m++)
                resultat.AddRange(Enumerable.Repeat(m, morceaux[m].Text.Length));
            return resultat.ToArray();
        }

        internal static List<int> Occurrences(string texte, string cherche)
        {
            var resultat = new List<int>();
            for (int i = texte.IndexOf(cherche, StringComparison.Ordinal); i >= 0;
                i = texte.IndexOf(cherche, i + cherche.Length, StringComparison.Ordinal))
            {
                resultat.Add(i);
            }
            return resultat;
        }

        internal static string Brut(W.Paragraph p)
        {
            var texte = new StringBuilder();
            foreach (var e in p.Descendants().Where(e => e.Ancestors<W.Paragraph>().FirstOrDefault() == p))
            {
                if (e is W.Text t)
                    texte.Append(t.Text);
                else if (e is W.TabChar)
                    texte.Append('\t');
                else if (e is W.Break || e is W.CarriageReturn)
                    texte.Append('\n');
            }
            return texte.ToString();
        }

        internal static void Ecrire(W.Text t, string texte)
        {
            var lignes = texte.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            t.Text = lignes[0];
            t.Space = SpaceProcessingModeValues.Preserve;

            OpenXmlElement precedent = t;
            for (int i = 1; i < lignes.Length; i++)
            {
                var saut = new W.Break();
                precedent.InsertAfterSelf(saut);
                var suite = new W.Text(lignes[i]) { Space = SpaceProcessingModeValues.Preserve };
                saut.InsertAfterSelf(suite);
                precedent = suite;
            }
        }
    }
}
