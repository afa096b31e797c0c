/*
 * Thin wrappers over GemBox.Document for loading, merging, placeholder replacement, saving and PDF
 * conversion. BuildDocument creates a fresh document and copies the base document's content into
 * it. It then appends each page's content in sequence order through AppendDocument.
 */
using GemBox.Document;
using System.Collections.Generic;

namespace WeldaTix.Model.Helpers
{
    public static class GemBoxHelper
    {
        public static DocumentModel LoadFile(string path)
        {
            return DocumentModel.Load(path);
        }

        public static DocumentModel BuildDocument(DocumentModel baseDocument, IEnumerable<DocumentModel> pages)
        {
            DocumentModel document = new DocumentModel();
            // The base content goes first, and pages follow in enumeration order.
            document.Content.End.InsertRange(baseDocument.Content);

            foreach (DocumentModel page in pages)
            {
                AppendDocument(document, page);
            }

            return document;
        }

        private static void AppendDocument(DocumentModel target, DocumentModel source)
        {
            // Null entries in the page sequence are skipped instead of throwing.
            if (source is null) return;

            target.Content.End.InsertRange(source.Content);
        }

        public static void Save(DocumentModel document, string destinationFilePath)
        {
            document.Save(destinationFilePath);
        }

        public static void Save(string filePath, string destinationFilePath)
        {
            DocumentModel document = LoadFile(filePath);
            Save(document, destinationFilePath);
        }

        public static void Replace(DocumentModel target, string placeholder, string value)
        {
            // A null value becomes empty, so the placeholder is simply removed.
            target.Content.Replace(placeholder, value ?? string.Empty);
        }

        public static void ConvertDocxToPdf(string docxPath, string pdfPath)
        {
            var file = LoadFile(docxPath);
            // Saves the loaded document with GemBox's default PDF options.
            file.Save(pdfPath, SaveOptions.PdfDefault);
        }
    }
}
