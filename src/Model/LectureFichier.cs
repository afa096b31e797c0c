using WeldaTix.Properties;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WeldaTix.Model
{
    /// <summary>
    /// Classe interne permettant de lire/écrire du contenu binaire dans un fichier ou un flux.
    /// </summary>
    internal static class LectureFichier
    {
        /// <summary>
        /// Lit la valeur entière d'un champ de longueur variable selon un endian donné
        /// </summary>
        /// <param name="tab">tableau contenant la valeur à lire</param>
        /// <param name="offset">position du champ dans le tableau</param>
        /// <param name="taille">taille du dit champ en octets</param>
        /// <param name="encodage">true : msb first savoir de droite a gauche false est lsb first de gauche à droite</param>
        /// <returns></returns>
        public static int ValeurChamp(Byte[] tab, int offset, int taille, bool encodage)
        {
            // The struct overlays four bytes on one Int32. Byte1 sits at the lowest address, so on
            // a little-endian machine it is the least significant byte.
            ByteStructInt byteStruct = new ByteStructInt();
            // Clearing the whole int first leaves unused upper bytes at zero. One-byte fields then
            // give 0..255 and two-byte fields 0..65535, never negative.
            byteStruct.Int1 = 0;

            // Any size other than 1, 2 or 4 returns 0 without an error.
            switch (taille)
            {
                case 1:
                    byteStruct.Byte1 = tab[offset]; // Affectation de la valeur minimale 
                    break;
                case 2:
                    // With true, tab[offset] lands in the low byte. On a little-endian machine the
                    // bytes 01 02 give 0x0201 = 513, and with false they give 0x0102 = 258.
                    if (encodage) // msb first
                    {
                        byteStruct.Byte1 = tab[offset];
                        byteStruct.Byte2 = tab[offset + 1];
                    }
                    else // lsb first
                    {
                        byteStruct.Byte1 = tab[offset + 1];
                        byteStruct.Byte2 = tab[offset];
                    }
                    break;
                // Only four-byte fields can yield negative values, when the top byte is 0x80 or
                // higher.
                case 4:
                    if (encodage) // msb first
                    {
                        byteStruct.Byte1 = tab[offset];
                        byteStruct.Byte2 = tab[offset + 1];
                        byteStruct.Byte3 = tab[offset + 2];
                        byteStruct.Byte4 = tab[offset + 3];
                    }
                    else // lsb first
                    {
                        byteStruct.Byte1 = tab[offset + 3];
                        byteStruct.Byte2 = tab[offset + 2];
                        byteStruct.Byte3 = tab[offset + 1];
                        byteStruct.Byte4 = tab[offset];
                    }
                    break;
            }

            return byteStruct.Int1;
        }

        /// <summary>
        /// Same overlay and byte order as ValeurChamp, reinterpreted as an IEEE single. Any size
        /// other than 4 returns 0.
        /// </summary>
        public static float ValeurChampFloat(Byte[] tab, int offset, int taille, bool encodage)
        {
            ByteStructFloat byteStruct = new ByteStructFloat();
            byteStruct.Float1 = 0;

            if (taille == 4)
            {
                if (encodage) // msb first
                {
                    byteStruct.Byte1 = tab[offset];
                    byteStruct.Byte2 = tab[offset + 1];
                    byteStruct.Byte3 = tab[offset + 2];
                    byteStruct.Byte4 = tab[offset + 3];
                }
                else // lsb first
                {
                    byteStruct.Byte1 = tab[offset + 3];
                    byteStruct.Byte2 = tab[offset + 2];
                    byteStruct.Byte3 = tab[offset + 1];
                    byteStruct.Byte4 = tab[offset];
                }
            }


            return byteStruct.Float1;
        }

        /// <summary>
        /// Récupération d'un tableau de bytes depuis un fichier
        /// </summary>
        /// <param name="uri">Uri du fichier depuis lequel on peut lire des bytes</param>
        /// <returns>Tableau de bytes correspondant au fichier lu ; lève une exception si numbytesRead prevu dépasse la taille du fichier</returns>
        /// <remarks>permet de préciser un point de départ et une quantité de bytes à lire - taille totale da la lecture du fichier par défaut</remarks>
        public static Byte[] getByteTabFromUri(Uri uri, int? numBytesToRead, ref int tailleFlux, int byteToStart = 0)
        {
            Byte[] data;
            using (FileStream sourceStream = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read))
            {
                // Reports the full file length to the caller even when only part of the file is
                // read.
                tailleFlux = (int)sourceStream.Length;

                int totBytesRead = 0;

                // When the count is null, the whole file is read, so any start other than 0 trips
                // the range check below.
                if (numBytesToRead == null)
                {
                    numBytesToRead = tailleFlux;
                    data = new byte[tailleFlux];
                }
                else
                {
                    data = new byte[numBytesToRead.Value];
                }

                /*****************************************************************/
                /**************** ERROR ON UNEXISTANT BYTES **********************/
                /*****************************************************************/
                if (byteToStart + numBytesToRead > sourceStream.Length)
                {
                    throw new Exception("Out of band");
                }
                /************************ END  ERROR *****************************/

                sourceStream.Seek(byteToStart, SeekOrigin.Begin); /// Depuis le début par défaut

                // Read may return fewer bytes than asked, so the loop keeps going until the count
                // is met or the stream ends. Unread bytes stay zero.
                while (numBytesToRead > 0)
                {
                    int bytesread = sourceStream.Read(data, totBytesRead, numBytesToRead.Value);

                    if (bytesread == 0)
                    {
                        break;
                    }

                    totBytesRead += bytesread;
                    numBytesToRead -= bytesread;
                }



                sourceStream.Close();
                sourceStream.Dispose();

            }
            return data;
        }


        /// <summary>
        /// Récupération d'un tableau de bytes depuis un flux de fichier
        /// </summary>
        /// <param name="fs">Flux du fichier depuis lequel on peut lire des bytes</param>
        /// <returns>Tableau de bytes correspondant au flux lu, laissé vide si le positionnement échoue</returns>
        /// <remarks>permet de préciser un point de départ et une quantité de bytes à lire - taille totale da la lecture du fichier par défaut</remarks>
        public static Byte[] getByteTabFromFileStream(System.IO.FileStream fs, int? numBytesToRead, long byteToStart = 0)
        {
            Byte[] data;

            long tailleFlux = fs.Length;

            int totBytesRead = 0;

            if (numBytesToRead == null)
            {
                // The int cast wraps for files of 2 GiB or more, so the lengths differ and the
                // method throws instead of allocating an array it could not index.
                if (tailleFlux != (int)fs.Length)
                {
                    throw new Exception("File is too large");
                }

                numBytesToRead = (int)tailleFlux;
                data = new byte[tailleFlux];
            }
            else
            {
                data = new byte[numBytesToRead.Value];
            }



            // When seeking fails, the caller gets the zero-filled array instead of an exception.
            try
            {
                fs.Seek(byteToStart, System.IO.SeekOrigin.Begin);
            }
            catch (IOException)
            {
                return data;
                /// ERREUR ON TROUVE PAS DE FICHIER CORRESPONDANT A LA TRAME
            }

            // No range check is made here. Reading past the end stops at end of stream and leaves
            // the remaining bytes at zero.
            while (numBytesToRead > 0)
            {
                int bytesread = fs.Read(data, totBytesRead, numBytesToRead.Value);

                if (bytesread == 0)
                {
                    break;
                }

                totBytesRead += bytesread;
                numBytesToRead -= bytesread;
            }

            return data;
        }



        /// <summary>
        /// Récupération d'un tableau de bytes depuis un flux de fichier
        /// </summary>
        /// <param name="fs">Flux du fichier depuis lequel on peut lire des bytes</param>
        /// <returns>Tableau de bytes correspondant au flux lu, laissé vide si le positionnement échoue</returns>
        /// <remarks>permet de préciser un point de départ et une quantité de bytes à lire - taille totale da la lecture du fichier par défaut</remarks>
        public static Byte[] getByteTabFromFileStream(System.IO.FileStream fs, int? numBytesToRead, int byteToStart = 0)
        {
            // The int overload only widens the start position and forwards the call.
            return getByteTabFromFileStream(fs, numBytesToRead, (long)byteToStart);
        }





        /// <summary>
        /// not thread safe
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct ByteStructInt
        {
            [FieldOffset(0)]
            public Byte Byte1;
            [FieldOffset(1)]
            public Byte Byte2;
            [FieldOffset(2)]
            public Byte Byte3;
            [FieldOffset(3)]
            public Byte Byte4;

            /// <summary>
            /// Shares its storage with Byte1..Byte4, so writing the bytes sets the int.
            /// </summary>
            [FieldOffset(0)]
            public Int32 Int1;

        }

        /// <summary>
        /// not thread safe
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct ByteStructFloat
        {
            [FieldOffset(0)]
            public Byte Byte1;
            [FieldOffset(1)]
            public Byte Byte2;
            [FieldOffset(2)]
            public Byte Byte3;
            [FieldOffset(3)]
            public Byte Byte4;

            /// <summary>
            /// Shares its storage with Byte1..Byte4, so the four bytes are read back as a float.
            /// </summary>
            [FieldOffset(0)]
            public float Float1;

        }
    }
}
