/*
 * Turns WPF elements into bitmaps and writes infrared exports as PNG files with extra chunks. The
 * three public snapshot methods all go through the private RenderTargetBitmap helper, which paints
 * the element scaled by zoomX and zoomY into a 96 DPI bitmap; they then save it as PNG, copy it to
 * the clipboard or return it. ExportImageVideoIR encodes an image to PNG, then calls
 * AppendChunkInfo, AppendChunkData, AppendChunkImgc and AppendChunkIend on the same open stream.
 * The first append overwrites the encoder's IEND chunk, the next ones add at the end, and the last
 * restores IEND as the final chunk. Each chunk gets a big-endian length, a four-letter type, its
 * data and a CRC.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System;
using System.Resources;
using System.Reflection;

using System.Text;

namespace WeldaTix.Model.Images
{
    /// <summary>
    /// Static so that its methods taking "this UIElement" can act as extension methods.
    /// </summary>
    static class Screenshot
    {
        //ResourceManager qui permettra d'appeller les différentes clés dans les fichiers de ressources correspondants 
        //en fonction de la langue définie par défaut sur le matériel windows (option langue utilisée par les applications non unicode)
        private static ResourceManager _rmReleve = new ResourceManager("WeldaTix.Ressources.StringsReleve", Assembly.GetExecutingAssembly());

        // BitmapImage scale
        public static void SnapShotPNG(this UIElement source, Uri destination, double zoomX, double zoomY)
        {
            // Any failure in rendering or writing is caught and reported in a message box with a
            // localized string, so the caller gets neither an exception nor any result telling it
            // the file was not written.
            try
            {
                DataObject dataObject;
                RenderTargetBitmap renderTarget;

                RenderTargetBitmap(source, zoomX, zoomY, out dataObject, out renderTarget);

                PngBitmapEncoder pngImage = new PngBitmapEncoder();
                pngImage.Frames.Add(BitmapFrame.Create(renderTarget));
                // FileMode.Create replaces any existing file at the destination.
                using (FileStream fs = new FileStream(destination.LocalPath, FileMode.Create, FileAccess.Write))
                {
                    pngImage.Save(fs);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(_rmReleve.GetString("SauvegardeImpossibleACetEmplacement"));
            }
        }

        public static void SnapShotClipBoard(this UIElement source, double zoomX, double zoomY)
        {
            try
            {
                DataObject dataObject;
                RenderTargetBitmap renderTarget;

                RenderTargetBitmap(source, zoomX, zoomY, out dataObject, out renderTarget);

                // Passing true for autoConvert lets the clipboard offer the bitmap in other
                // compatible formats, and passing true to SetDataObject keeps the data on the
                // clipboard after the application exits.
                dataObject.SetData(DataFormats.Bitmap, renderTarget, true);
                Clipboard.SetDataObject(dataObject, true);
            }
            catch (Exception)
            {
                MessageBox.Show(_rmReleve.GetString("EchecSauvegardeDansLePressePapier"));
            }

            
        }

        // méthode qui enregistre l'image provenant du canva de l'imageFusionnee en BitmapSource afin de générer un rapport par la suite 
        private static void RenderTargetBitmap(UIElement source, double zoomX, double zoomY, out DataObject dataObject, out RenderTargetBitmap renderTarget)
        {
            // Created for every caller, but only SnapShotClipBoard puts data into it.
            dataObject = new DataObject();

            double actualHeight = source.RenderSize.Height;
            double actualWidth = source.RenderSize.Width;

            // An element that has not been laid out has a zero render size, so each zero side is
            // raised to 1 to keep the bitmap size from being zero before the zoom is applied.
            if (actualHeight == 0)
            {
                actualHeight = 1;
            }

            if (actualWidth == 0)
            {
                actualWidth = 1;
            }

            // For a 200 by 100 element with zoomX 2 and zoomY 1.5, the bitmap is 400 by 150
            // pixels.
            double renderHeight = actualHeight * zoomY;
            double renderWidth = actualWidth * zoomX;

            // The casts truncate fractional sizes, and at 96 DPI one bitmap pixel matches one
            // device-independent unit of the scaled drawing.
            renderTarget = new RenderTargetBitmap((int)(renderWidth), (int)(renderHeight), 96, 96, PixelFormats.Pbgra32);

            VisualBrush sourceBrush = new VisualBrush(source);

            DrawingVisual drawingVisual = new DrawingVisual();

            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                // The scale is pushed before drawing, so a rectangle of the element's own size,
                // filled with the element as a VisualBrush, covers the whole zoomed bitmap.
                drawingContext.PushTransform(new ScaleTransform(zoomX, zoomY));
                drawingContext.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
            }
            // Rendered only after the using block has closed the DrawingContext, because a
            // DrawingVisual's content is committed when its context closes.
            renderTarget.Render(drawingVisual);
        }

        public static BitmapSource SnapShotToBitmap(this UIElement source, double zoomX, double zoomY)
        {
            try
            {
                DataObject dataObject;
                RenderTargetBitmap renderTarget;

                RenderTargetBitmap(source, zoomX, zoomY, out dataObject, out renderTarget);
               
                return renderTarget;
            }
            catch (Exception e)
            {
                // The original exception is folded into the message text rather than kept as
                // InnerException.
                throw new Exception("Erreur lors de la génération des images pour le mode Rapport. \n " + e);
            }
        }

        public static BitmapImage BitmapImageFromBitmapSourceResized(BitmapSource bitmapSource, int newWidth)
        {
            // The source is encoded as BMP in memory and decoded again so that DecodePixelWidth
            // can resize it. With only the width set, the height keeps the aspect ratio, so a 1000
            // by 500 source with newWidth 250 gives 250 by 125.
            BmpBitmapEncoder bitmapEncoder = new BmpBitmapEncoder();
            MemoryStream memoryStream = new MemoryStream();
            BitmapImage bitmapImage = new BitmapImage();

            bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            bitmapEncoder.Save(memoryStream);

            bitmapImage.BeginInit();
            // The decoder reads from a separate copy of the bytes, so closing memoryStream
            // afterwards does not affect the returned image.
            bitmapImage.StreamSource = new MemoryStream(memoryStream.ToArray());
            // A value of zero keeps the source width.
            bitmapImage.DecodePixelWidth = newWidth;
            bitmapImage.EndInit();

            memoryStream.Close();

            return bitmapImage;
        }

        public static void ExportImageVideoIR(Uri destination, BitmapSource image, byte[] chunkInfo, byte[] database, byte[] temperatureImage, ushort height, ushort width)
        {
            PngBitmapEncoder pngImage = new PngBitmapEncoder();

            try
            {
                // Opened for reading and writing because each append method reads the last bytes
                // back to look for the IEND chunk.
                FileStream fsImage = new FileStream(destination.LocalPath, FileMode.Create, FileAccess.ReadWrite);
                pngImage.Frames.Add(BitmapFrame.Create(image));
                pngImage.Save(fsImage);

                // Order matters: the encoder ended the file with IEND, which the first append
                // overwrites, and AppendChunkIend must run last so that IEND closes the file
                // again. If any step throws, the message box is shown and the file may be left
                // partly written.
                AppendChunkInfo(fsImage, chunkInfo);
                AppendChunkData(fsImage, database);
                AppendChunkImgc(fsImage, temperatureImage, height, width);
                AppendChunkIend(fsImage);
                fsImage.Close();
            }
            catch
            {
                MessageBox.Show(_rmReleve.GetString("SauvegardeImpossibleACetEmplacement"));
            }

        }

        // fonctions permettant de créer des chunks personalisés pour sauvegarder des images
        public static void AppendChunkInfo(FileStream fsImage, byte[] chunkInfo)
        {
            byte[] chkType = new byte[4];

            int i = (int)fsImage.Length;

            // structure d'un chunk:
            // 4 octets taille
            // 4 octets identifiant
            // Contenu variable
            // 4 octets CRC
            // https://w3.org/TR/2003/REC-PNG-20031110/ - chapitre 3

            // pour rajouter le chunk dans le cas ou nous avons deja un chunk created data on se positionne en fin du chunk et on continue d'append data
            fsImage.Seek(i - 8, SeekOrigin.Begin);

            // The IEND chunk is 12 bytes (zero length, type and CRC), so when it ends the file its
            // type sits at Length - 8; in a 1000-byte file that is bytes 992 to 995.
            fsImage.Read(chkType, 0, 4);

            ASCIIEncoding ascii = new ASCIIEncoding();

            // When IEND is last, writing starts at Length - 12 (988 in that example) and the new
            // chunk replaces it. Every chunk is at least 12 bytes, so no old IEND byte remains.
            // Otherwise the chunk goes at the end.
            if (ascii.GetString(chkType, 0, 4).Equals("IEND"))
            {
                fsImage.Seek(i - 12, SeekOrigin.Begin);
            }
            else
            {
                fsImage.Seek(i, SeekOrigin.Begin);
            }

            // ajout du chunk

            tPngChunkHeader chunkHeader =
            new tPngChunkHeader
            {
                type = "inFO",
                length = (uint)chunkInfo.Length
            };

            // Type and data share one buffer because the PNG CRC covers both but not the length
            // field; type.Length is 4, so the data starts at offset 4.
            byte[] chunk_Data = new byte[chunkHeader.type.Length + chunkHeader.length];
            Array.Copy(ascii.GetBytes(chunkHeader.type), 0, chunk_Data, 0, 4);
            Array.Copy(chunkInfo, 0, chunk_Data, chunkHeader.type.Length, chunkInfo.Length);

            ulong value;
            ChunkCrcCalculation(chunk_Data, chunk_Data.Length, out value);

            // PNG stores integers big-endian, so the bytes are reversed on little-endian hosts,
            // and the CRC below gets the same treatment.
            byte[] length_in_bytes = BitConverter.GetBytes(chunkHeader.length);
            if (BitConverter.IsLittleEndian) Array.Reverse(length_in_bytes);

            fsImage.Write(length_in_bytes, 0, length_in_bytes.Length);

            fsImage.Write(chunk_Data, 0, chunk_Data.Length);

            length_in_bytes = BitConverter.GetBytes((uint)value);
            if (BitConverter.IsLittleEndian) Array.Reverse(length_in_bytes);
            fsImage.Write(length_in_bytes, 0, length_in_bytes.Length);
        }

        /// <summary>
        /// Follows the same steps as AppendChunkInfo, with type daTA and database as the data.
        /// </summary>
        public static void AppendChunkData(FileStream fsImage, byte[] database)
        {
            byte[] chkType = new byte[4];

            int i = (int)fsImage.Length;

            // structure d'un chunk:
            // 4 octets taille
            // 4 octets identifiant
            // Contenu variable
            // 4 octets CRC
            // https://w3.org/TR/2003/REC-PNG-20031110/ - chapitre 3

            // pour rajouter le chunk dans le cas ou nous avons deja un chunk created data on se positionne en fin du chunk et on continue d'append data
            fsImage.Seek(i - 8, SeekOrigin.Begin);

            fsImage.Read(chkType, 0, 4);

            ASCIIEncoding ascii = new ASCIIEncoding();

            // Uses the same IEND check as AppendChunkInfo: overwrite IEND if it is last, otherwise
            // append.
            if (ascii.GetString(chkType, 0, 4).Equals("IEND"))
            {
                fsImage.Seek(i-12, SeekOrigin.Begin);
            }
            else
            {
                fsImage.Seek(i, SeekOrigin.Begin);
            }

            // ajout du chunk
    
            tPngChunkHeader chunkHeader =
            new tPngChunkHeader
            { 
                type = "daTA",
                length = (uint)database.Length
            };

            byte[] chunk_Data = new byte[chunkHeader.type.Length + chunkHeader.length];
            Array.Copy(ascii.GetBytes(chunkHeader.type), 0, chunk_Data, 0, 4);
            Array.Copy(database, 0, chunk_Data, chunkHeader.type.Length, database.Length);
            ulong value;
            ChunkCrcCalculation(chunk_Data, chunk_Data.Length, out value);

            byte[] length_in_bytes = BitConverter.GetBytes(chunkHeader.length);
            if (BitConverter.IsLittleEndian) Array.Reverse(length_in_bytes);

            fsImage.Write(length_in_bytes, 0, length_in_bytes.Length);

            fsImage.Write(chunk_Data, 0, chunk_Data.Length);

            length_in_bytes = BitConverter.GetBytes((uint)value);
            if (BitConverter.IsLittleEndian) Array.Reverse(length_in_bytes);
            fsImage.Write(length_in_bytes, 0, length_in_bytes.Length);
        }

        /// <summary>
        /// Writes an imGC chunk whose data is a 10-byte header followed by temperatureImage.
        /// </summary>
        public static void AppendChunkImgc(FileStream fsImage, byte[] temperatureImage, UInt16 height, UInt16 width)
        {
            byte[] chkType = new byte[4];

            int i = (int)fsImage.Length;

            // structure d'un chunk:
            // 4 octets taille
            // 4 octets identifiant
            // Contenu variable
            // 4 octets CRC
            // https://w3.org/TR/2003/REC-PNG-20031110/ - chapitre 3

            // pour rajouter le chunk dans le cas ou nous avons deja un chunk created data on se positionne en fin du chunk et on continue d'append data
            fsImage.Seek(i - 8, SeekOrigin.Begin);

            fsImage.Read(chkType, 0, 4);

            ASCIIEncoding ascii = new ASCIIEncoding();

            if (ascii.GetString(chkType, 0, 4).Equals("IEND"))
            {
                fsImage.Seek(i - 12, SeekOrigin.Begin);
            }
            else
            {
                fsImage.Seek(i, SeekOrigin.Begin);
            }

            // ajout du chunk

            tPngChunkHeader chunkHeader =
            new tPngChunkHeader
            {
                type = "imGC",
                length = (uint)(temperatureImage.Length + 10)
            };

            // With a 1000-byte temperatureImage, the length is 1010, this buffer is 1014 bytes,
            // and the chunk takes 1022 bytes on disk with its length and CRC fields.
            byte[] chunk_Data = new byte[chunkHeader.type.Length + chunkHeader.length];

            Array.Copy(ascii.GetBytes(chunkHeader.type), 0, chunk_Data, 0, 4);
            // The header fields go through BitConverter without reversal, so they are in host byte
            // order, unlike the length and CRC. Counting from the type, width sits at offset 4,
            // height at 6, the value 4 at 8 and a 4-byte zero at 10.
            Array.Copy(BitConverter.GetBytes(width), 0, chunk_Data, chunkHeader.type.Length, 2);
            Array.Copy(BitConverter.GetBytes(height), 0, chunk_Data, chunkHeader.type.Length + 2, 2);
            Array.Copy(BitConverter.GetBytes((UInt16)4), 0, chunk_Data, chunkHeader.type.Length + 4, 2);
            Array.Copy(BitConverter.GetBytes(0), 0, chunk_Data, chunkHeader.type.Length + 6, 4);
            Array.Copy(temperatureImage, 0, chunk_Data, chunkHeader.type.Length + 10, temperatureImage.Length);

            ulong value; 
            ChunkCrcCalculation(chunk_Data, chunk_Data.Length, out value);

            byte[] length_in_bytes = BitConverter.GetBytes(chunkHeader.length);
            if (BitConverter.IsLittleEndian) Array.Reverse(length_in_bytes); 

            fsImage.Write(length_in_bytes, 0, length_in_bytes.Length);

            fsImage.Write(chunk_Data, 0, chunk_Data.Length);

            length_in_bytes = BitConverter.GetBytes((uint)value);
            if (BitConverter.IsLittleEndian) Array.Reverse(length_in_bytes);
            fsImage.Write(length_in_bytes, 0, length_in_bytes.Length);


        }

        /// <summary>
        /// Writes the closing IEND chunk. After other chunks it is added at the end, and if IEND is
        /// already last it is replaced in place, leaving the file length unchanged.
        /// </summary>
        public static void AppendChunkIend(FileStream fsImage)
        {
            byte[] chkType = new byte[4];

            int i = (int)fsImage.Length;

            // structure d'un chunk:
            // 4 octets taille
            // 4 octets identifiant
            // Contenu variable
            // 4 octets CRC
            // https://w3.org/TR/2003/REC-PNG-20031110/ - chapitre 3

            // pour rajouter le chunk dans le cas ou nous avons deja un chunk created data on se positionne en fin du chunk et on continue d'append data
            fsImage.Seek(i - 8, SeekOrigin.Begin);

            fsImage.Read(chkType, 0, 4);

            ASCIIEncoding ascii = new ASCIIEncoding();

            if (ascii.GetString(chkType, 0, 4).Equals("IEND"))
            {
                fsImage.Seek(i - 12, SeekOrigin.Begin);
            }
            else
            {
                fsImage.Seek(i, SeekOrigin.Begin);
            }

            // ajout du chunk

            tPngChunkHeader chunkHeader =
            new tPngChunkHeader
            {
                type = "IEND",
                length = 0
            };

            // IEND has no data, so the buffer and the CRC cover only the four type bytes, and the
            // length field written is zero.
            byte[] chunk_Data = new byte[chunkHeader.type.Length];
            Array.Copy(ascii.GetBytes(chunkHeader.type), 0, chunk_Data, 0, 4);
            ulong value;
            ChunkCrcCalculation(chunk_Data, chunk_Data.Length, out value);

            byte[] length_in_bytes = BitConverter.GetBytes(chunkHeader.length);
            if (BitConverter.IsLittleEndian) Array.Reverse(length_in_bytes);

            fsImage.Write(length_in_bytes, 0, length_in_bytes.Length);

            fsImage.Write(chunk_Data, 0, chunk_Data.Length);

            length_in_bytes = BitConverter.GetBytes((uint)value);
            if (BitConverter.IsLittleEndian) Array.Reverse(length_in_bytes);
            fsImage.Write(length_in_bytes, 0, length_in_bytes.Length);


        }

        /// <summary>
        /// Computes the table-driven CRC-32 that PNG chunks require: start with all bits set, fold
        /// in the first len bytes of buf, then invert the result. The value fits in 32 bits even
        /// though it is returned as ulong.
        /// </summary>
        public static void ChunkCrcCalculation(byte[] buf, int len, out ulong crc)
        {
            uint c = 0xffffffff;
            int n;
            // The 256-entry table is rebuilt on every call.
            uint[] t = CreationTableCRC();

            for (n = 0; n < len; n++)
            {
                // Each byte, XORed into the low 8 bits of the register, picks a table entry, which
                // is then combined with the register shifted right by 8.
                c = t[(c ^ buf[n]) & 0xff] ^ (c >> 8);
            }

            crc = c ^ 0xffffffff;
        }


        // table create datastreams
        private static uint[] CreationTableCRC()
        {
            uint c;
            uint[] CRCTable = new uint[256];

            // Each entry is its index run through eight bit-by-bit steps of the reflected CRC-32
            // division: shift right, and XOR the polynomial when the bit shifted out is 1.
            for (uint n = 0; n < 256; n++)
            {
                c = n;
                for (uint k = 0; k < 8; k++)
                {
                    if ((c & 1) == 1)
                    {
                        c = 0xedb88320 ^ (c >> 1);
                    }
                    else
                    {
                        c = c >> 1;
                    }
                }
                CRCTable[n] = c;
            }
            return CRCTable;
        }

        /// <summary>
        /// Used only to build chunk buffers. type must be exactly four ASCII characters, because
        /// its Length doubles as the data offset and the copy takes 4 bytes.
        /// </summary>
        struct tPngChunkHeader
        {
            internal uint
               length; // length of the chunk data in bytes but does not include the 4-byte type
            internal string
               type;
        }
    }
}
