using System;
using System.Text;

namespace CamReport.Tests
{
    /// <summary>
    /// Builds the camera blocks the tests read, in the layouts ChunkInfo, ChunkData and ChunkImgc parse.
    /// </summary>
    internal static class OctetsIR
    {
        public static void U16(byte[] t, int off, int v) { t[off] = (byte)v; t[off + 1] = (byte)(v >> 8); }
        public static void I32(byte[] t, int off, int v) { BitConverter.GetBytes(v).CopyTo(t, off); }
        public static void F32(byte[] t, int off, float v) { BitConverter.GetBytes(v).CopyTo(t, off); }

        /// <summary>u32 LE at 0 = ~(sum of the bytes from 4 to the end).</summary>
        public static byte[] AvecChecksum(byte[] data)
        {
            uint somme = 0;
            for (int i = 4; i < data.Length; i++) somme += data[i];
            I32(data, 0, (int)~somme);
            return data;
        }

        /// <summary>16-bit daTA (1230 bytes, 1732 with Bluetooth): reflected temperature = raw, distance 0, emissivity 0.95.</summary>
        public static byte[] Data16(int rawReflechie, int taille = 1230)
        {
            var d = new byte[taille];
            I32(d, 16, 86400);
            U16(d, 56, rawReflechie);
            U16(d, 132, rawReflechie);
            U16(d, 136, 95);
            U16(d, 140, 50);
            U16(d, 1208, 95);
            return d;
        }

        /// <summary>3500-byte daTA: emissivity 1, window transmittance 1, reflected and atmospheric temperatures.</summary>
        public static byte[] Data1958(float reflechie, float atmospherique)
        {
            var d = new byte[3500];
            F32(d, 356, reflechie);
            F32(d, 360, atmospherique);
            U16(d, 366, 100);
            d[376] = 100;
            U16(d, 2006, 100);
            return d;
        }

        /// <summary>16-bit imGC: w, h, 2, gain, offset, then the raw counts row by row.</summary>
        public static byte[] Imgc16(int largeur, int hauteur, int gain, int offset, params int[] raw)
        {
            var t = new byte[10 + 2 * raw.Length];
            U16(t, 0, largeur); U16(t, 2, hauteur); U16(t, 4, 2); U16(t, 6, gain); U16(t, 8, offset);
            for (int i = 0; i < raw.Length; i++) U16(t, 10 + 2 * i, raw[i]);
            return t;
        }

        public static byte[] Info(int taille = 178)
        {
            var t = new byte[taille];
            Encoding.ASCII.GetBytes("IDENT_CA1958-TEST\0SENSSN_000001\0").CopyTo(t, 0);
            return t;
        }
    }
}
