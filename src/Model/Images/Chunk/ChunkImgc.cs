/*
 * Parses an image block from a byte buffer into a float grid indexed [row, column]. Width, height
 * and bytes per pixel come first. For origin 0, a gain and an offset follow, and 16-bit raw
 * samples become (raw − offset) / gain. Any other origin skips a length-prefixed block and reads
 * 4-byte floats directly. Sizes are checked against the buffer before any sample is read.
 */
using System;
using System.IO;

using WeldaTix.Model;

namespace WeldaTix.Model.Images.Chunk
{
    [Serializable]
    public class ChunkImgc
    {
        private int largeur;
        private int hauteur;
        private int nbOctetsPPx;

        private float gainA;
        private float offsetB;

        private float[,] donnees;

        public int Largeur
        {
            get { return largeur; }
        }
        public int Hauteur
        {
            get { return hauteur; }
        }
        public int NbOctetsPPx
        {
            get { return nbOctetsPPx; }
        }

        public float GainA
        {
            get { return gainA; }

            set
            {
                gainA = value;
            }
        }
        public float OffsetB
        {
            get { return offsetB; }

            set
            {
                offsetB = value;
            }
        }
        public float[,] Donnees
        {
            get { return donnees; }
        }

        public ChunkImgc(byte[] tab, int offset, bool encodage, int origin)
        {
            largeur = LectureFichier.ValeurChamp(tab, offset, 2, encodage);
            offset += 2;
            hauteur = LectureFichier.ValeurChamp(tab, offset, 2, encodage);
            offset += 2;
            // Stored in the field, so the NbOctetsPPx property reports the parsed value
            // after construction; the loops below use the field.
            nbOctetsPPx = LectureFichier.ValeurChamp(tab, offset, 2, encodage);
            offset += 2;

            int dataLength;

            if (origin == 0)
            {
                gainA = LectureFichier.ValeurChamp(tab, offset, 2, encodage);
                offset += 2;
                offsetB = LectureFichier.ValeurChamp(tab, offset, 2, encodage);
                offset += 2;
            }
            else
            {
                gainA = 1;
                offsetB = 0;
                // The 4-byte length and that many following bytes are skipped; the long cast keeps
                // the sum from overflowing int.
                dataLength = LectureFichier.ValeurChamp(tab, offset, 4, encodage);
                if (dataLength < 0 || offset < 0 || (long)offset + dataLength + 4 > tab.Length)
                    throw new InvalidDataException("Bloc image incomplet ou invalide");
                offset += dataLength + 4;
            }

            // Data size is rounded up to whole steps, so 5 bytes with step 2 are checked as 6 and
            // the last sample read stays inside the buffer.
            int pas = (origin == 0) ? 2 : 4;
            long tailleDonnees = (long)largeur * hauteur * nbOctetsPPx;
            long tailleLue = (tailleDonnees + pas - 1) / pas * pas;
            if (largeur < 0 || hauteur < 0 || nbOctetsPPx <= 0 || offset < 0 || offset + tailleLue > tab.Length)
                throw new InvalidDataException("Bloc image incomplet ou invalide");

            dataLength = (int)tailleDonnees;

            donnees = new float[hauteur, largeur];

            int x, y;

            if (origin == 0)
            {
                x = 0; y = 0;
                for (int i = 0; i < dataLength; i += 2)
                {
                    // Pixel position from the byte index: with width 320 and 2 bytes per pixel, i
                    // 642 gives x = 321 % 320 = 1 and y = 642 / 640 = 1.
                    x = (i / nbOctetsPPx) % largeur;
                    y = i / (largeur * nbOctetsPPx);
                    // Low byte first, regardless of encodage, then shifted by offsetB and divided
                    // by gainA.
                    donnees[y, x] = (float)(tab[offset + i] + tab[offset + i + 1] * 256 - offsetB) / gainA;
                }
            }
            else
            {
                x = 0; y = 0;
                for (int i = 0; i < dataLength; i += 4)
                {
                    x = (i / nbOctetsPPx) % largeur;
                    y = i / (largeur * nbOctetsPPx);

                    // BitConverter reads the float in the machine's byte order.
                    donnees[y, x] = BitConverter.ToSingle(tab, offset + i);
                }
            }
        }

        [Obsolete("Contient des données fixes, utile uniquement en cas de test")]
        public void Debug()
        {
            // Fixed 320×240 grid where each value is its row plus its column, e.g. [2,5] = 7; gain
            // and offset are left unchanged.
            largeur = 320;
            hauteur = 240;
            nbOctetsPPx = 2;

            donnees = new float[hauteur, largeur];

            for (int y = 0; y < hauteur; y++)
            {
                for (int x = 0; x < largeur; x++)
                {
                    donnees[y, x] = y + x;
                }
            }
        }
    }
}
