/*
 * Splits a block into NUL-terminated ASCII strings and files each one by its prefix into
 * identification fields. The properties expose these fields, and only BSTRAP_ has a setter.
 */
using System;
using System.Text;

using WeldaTix.Model;

namespace WeldaTix.Model.Images.Chunk
{
    [Serializable]
    public class ChunkInfo
    {
        /// <summary>
        /// Only iDENT_ is stored without its prefix; the other fields keep the whole string, prefix
        /// included.
        /// </summary>
        private string iDENT_;
        private string bSTRAP_;
        private string bLOAD_;
        private string fPGA_;
        private string sENSOR_;
        private string sENSSN_;
        private string rOOTFS_;

        public string IDENT_
        {
            get { return iDENT_; }
        } //La référence du matériel
        public string BSTRAP_
        {
            get { return bSTRAP_; }

            set
            {
                bSTRAP_ = value;
            }
        }
        /// <summary>
        /// BOOT_ exposes the BLOAD_ string, and SENSID_ exposes the SENSSN_ one.
        /// </summary>
        public string BOOT_
        {
            get { return bLOAD_; }
        }
        public string FPGA_
        {
            get { return fPGA_; }
        }
        public string SENSOR_
        {
            get { return sENSOR_; }
        }
        public string SENSID_
        {
            get { return sENSSN_; }
        }

        public ChunkInfo(byte[] tab, int offset, int longueurChunk, bool encodage)
        {
            // ASCIIEncoding turns bytes above 127 into '?'.
            ASCIIEncoding ascii = new ASCIIEncoding();
            string buffer;

            int index = 0;
            // index marks where the current string starts, and each NUL ends it; bytes after the
            // last NUL form no string, and consecutive NULs give empty strings that are skipped.
            for (int i = 0; i < longueurChunk; i++)
            {
                if (tab[offset + i] == 0)
                {
                    buffer = ascii.GetString(tab, offset + index, i - index);
                    if (buffer.Length != 0)
                    {
                        // A later string with the same prefix overwrites the earlier one;
                        // "IDENT_X" stores X, while "FPGA_Y" stores FPGA_Y.
                        if (buffer.StartsWith("IDENT_"))
                            iDENT_ = buffer.Substring("IDENT_".Length);
                        else if (buffer.StartsWith("BSTRAP_"))
                            bSTRAP_ = buffer;
                        else if (buffer.StartsWith("BLOAD_"))
                            bLOAD_ = buffer;
                        else if (buffer.StartsWith("ROOTFS_"))
                            rOOTFS_ = buffer;
                        else if (buffer.StartsWith("FPGA_"))
                            fPGA_ = buffer;
                        else if (buffer.StartsWith("SENSOR_"))
                            sENSOR_ = buffer;
                        else if (buffer.StartsWith("SENSSN_"))
                            sENSSN_ = buffer;
                    }
                    index = i + 1;
                }
            }
        }

        [Obsolete("Contient des données fixes, util uniquement en cas de test")]
        public void Debug()
        {
            // Fixed values for five fields; bSTRAP_ and rOOTFS_ keep whatever they held.
            iDENT_="CA1950/1.00/AAA/123456AAA";
            bLOAD_="v1.00";
            fPGA_="v28";
            sENSOR_="MICRO80";
            sENSSN_="1111117074";

        }
    }
}
