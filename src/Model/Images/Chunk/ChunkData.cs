/*
 * Decodes one fixed-layout binary chunk from a byte array into typed acquisition, cursor,
 * environment, display, calibration and Bluetooth settings. The constructor first uses the chunk
 * length to choose one of two name-to-offset tables and sets the origin flag from it. It then
 * checks the stored checksum before reading anything else, and reads each field by looking up its
 * name in the chosen table. Depending on the layout, a value is either scaled from a raw integer
 * (often through the gain and offset of the ChunkImgc argument) or read directly as a 4-byte
 * float. After construction the values are exposed as properties, some read-only and some
 * settable.
 */
using Newtonsoft.Json.Linq;
using WeldaTix.Model;
using WeldaTix.Model;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Windows;
using static System.Net.Mime.MediaTypeNames;

namespace WeldaTix.Model.Images.Chunk
{
    /// <summary>
    /// Instances come only from the constructor below, which parses a buffer; there is no
    /// parameterless constructor. Every field, including the offset table and the Bluetooth block,
    /// belongs to the serialized state.
    /// </summary>
    [Serializable]
    class ChunkData
    {
        /// <summary>
        /// Passed as the encoding flag to every field read. In ValeurChampDate, true makes the
        /// bytes combine least significant first.
        /// </summary>
        private const bool encodage_info = true;

        /// <summary>
        /// Stored 32-bit value taken from the first 4 bytes of the chunk. If it does not match the
        /// computed sum, the constructor throws before any later field is read.
        /// </summary>
        private uint checksum;
        /// <summary>
        /// 1 when the chunk is 3500 bytes long and uses the InitDictionnaire1958 table, otherwise
        /// 0. Every later layout branch in the constructor tests this value, not the length.
        /// </summary>
        private int origin;
        /// <summary>
        /// Set only through ValeurChampDate, from a count of seconds.
        /// </summary>
        private DateTime acqDateTime;
        /// <summary>
        /// Converted from a raw 2-byte count with the ChunkImgc gain and offset, in both layouts.
        /// </summary>
        private float acqMountContactTemp;
        private ushort cursIsoColor;
        private float cursIsoRef;
        private float cursIsoWidth;
        private int cursType;
        /// <summary>
        /// Read only in the 3500-byte layout; the other layout forces it to 0.
        /// </summary>
        private int cursSquareType;
        /// <summary>
        /// Read only in the 3500-byte layout; the other layout forces it to 0.
        /// </summary>
        private int cursNumber;
        private int cursSize;
        /// <summary>
        /// The second and third cursor positions are read only in the 3500-byte layout and
        /// otherwise stay at the default 0.
        /// </summary>
        private int cursX, curs2X, curs3X;
        private int cursY, curs2Y, curs3Y;
        private int cursXMax;
        /// <summary>
        /// Read only in the 3500-byte layout; otherwise it stays 0 unless the setter changes it.
        /// </summary>
        private int cursXMin;
        private int cursYMax;
        /// <summary>
        /// Read only in the 3500-byte layout; otherwise it stays 0 unless the setter changes it.
        /// </summary>
        private int cursYMin;
        /// <summary>
        /// Raw value divided by 10, and by 10 again in the 3500-byte layout, so by 100 in total
        /// there.
        /// </summary>
        private float envDistance;
        private char envEmissivityType;
        /// <summary>
        /// Raw hundredths: a raw 95 becomes 0.95. The three user values below use the same scaling.
        /// </summary>
        private float envEmissivity;
        private float envEmissivityUser1;
        private float envEmissivityUser2;
        private float envEmissivityUser3;
        /// <summary>
        /// Raw single byte with no scaling, so always in 0 to 255.
        /// </summary>
        private float envHumidity;
        private float envReflectedAmbientTemp;
        /// <summary>
        /// Set only in the 3500-byte layout; otherwise it stays 0.
        /// </summary>
        private float transHublot;
        /// <summary>
        /// In the non-3500 layout this is a copy of the converted reflected ambient temperature,
        /// because that table has no atmospheric entry.
        /// </summary>
        private float envAtmospheriqueTemp;

        /// <summary>
        /// Raw single byte stored as a char code, not as text.
        /// </summary>
        private char dispPaletteLock;
        private float dispPaletteMax;
        private float dispPaletteMin;
        /// <summary>
        /// Cast straight from a 4-byte integer, with no check that the value is a defined member.
        /// </summary>
        private e_Palette dispPaletteType;

        /// <summary>
        /// Raw hundredths with a fallback for zero. The 3500-byte layout always overrides it with a
        /// fixed value.
        /// </summary>
        private float adjRatioVisibleIr;

        /// <summary>
        /// Raw hundredths; a raw 0 is replaced by 0.96.
        /// </summary>
        private float calEmissivity;
        /// <summary>
        /// Raw value divided by 32768; a raw 0 is replaced by 1.0.
        /// </summary>
        private float calTransmittance;

        /// <summary>
        /// A 4-byte float in the 3500-byte layout. Otherwise it is a raw single byte with no gain
        /// or offset conversion. tempMinImage follows the same rule.
        /// </summary>
        private float tempMaxImage;
        private float tempMinImage;

        private int camVisibleSaveBorder;

        /// <summary>
        /// Only the exact value 1 causes the Bluetooth block to be built.
        /// </summary>
        private ushort btActivated;
        /// <summary>
        /// Stays null unless btActivated is 1, so readers of Bluetooth must handle null.
        /// </summary>
        private ChunkBluetooth bluetooth;

        /// <summary>
        /// Read-only. When an instance exists, this value has already matched the computed sum.
        /// </summary>
        public uint Checksum
        {
            get { return checksum; }
        }

        /// <summary>
        /// The setter only changes the flag. Nothing is re-read, and fields already parsed for the
        /// other layout keep their values.
        /// </summary>
        public int Origin
        {
            get { return origin; }
            set { origin = value; }
        }
        public DateTime AcqDateTime
        {
            get { return acqDateTime; }
        }
        public float AcqMountContactTemp
        {
            get { return acqMountContactTemp; }
            set { acqMountContactTemp = value; }
        }
        public ushort CursIsoColor
        {
            get { return cursIsoColor; }
        }
        public float CursIsoRef
        {
            get { return cursIsoRef; }
        }
        public float CursIsoWidth
        {
            get { return cursIsoWidth; }
        }
        public int CursType
        {
            get { return cursType; }
        }
        public int CursSquareType
        {
            get { return cursSquareType; }
        }
        public int CursNumber
        {
            get { return cursNumber; }
        }
        /// <summary>
        /// Settable after parsing; the setter does not touch the source buffer.
        /// </summary>
        public int CursSize
        {
            get { return cursSize; }
            set { cursSize = value; }
        }
        public int CursX
        {
            get { return cursX; }
        }
        public int Curs2X
        {
            get { return curs2X; }
        }
        public int Curs3X
        {
            get { return curs3X; }
        }
        public int CursY
        {
            get { return cursY; }
        }
        public int Curs2Y
        {
            get { return curs2Y; }
        }
        public int Curs3Y
        {
            get { return curs3Y; }
        }

        /// <summary>
        /// The four bounds are settable after parsing, unlike the cursor positions themselves.
        /// </summary>
        public int CursXMax
        {
            get { return cursXMax; }
            set { cursXMax = value; }
        }
        public int CursXMin
        {
            get { return cursXMin; }
            set { cursXMin = value; }
        }
        public int CursYMax
        {
            get { return cursYMax; }
            set { cursYMax = value; }
        }
        public int CursYMin
        {
            get { return cursYMin; }
            set { cursYMin = value; }
        }
        public float EnvDistance
        {
            get { return envDistance; }
        }
        /// <summary>
        /// Holds the raw byte code read from the chunk until a caller replaces it.
        /// </summary>
        public char EnvEmissivityType
        {
            get { return envEmissivityType; }
            set { envEmissivityType = value; }
        }
        public float EnvEmissivity
        {
            get { return envEmissivity; }
        }
        public float EnvEmissivityUser1
        {
            get { return envEmissivityUser1; }
        }
        public float EnvEmissivityUser2
        {
            get { return envEmissivityUser2; }
        }
        public float EnvEmissivityUser3
        {
            get { return envEmissivityUser3; }
        }
        public float EnvHumidity
        {
            get { return envHumidity; }
        }
        public float EnvReflectedAmbientTemp
        {
            get { return envReflectedAmbientTemp; }
        }
        public float TransHublot
        {
            get { return transHublot; }
        }
        public float EnvAtmospheriqueTemp
        {
            get { return envAtmospheriqueTemp; }
        }
        public char DispPaletteLock
        {
            get { return dispPaletteLock; }
            set { dispPaletteLock = value; }
        }
        /// <summary>
        /// Holds a temperature in both layouts, because the non-3500 layout converts the raw count
        /// with the ChunkImgc gain and offset. DispPaletteMin behaves the same way.
        /// </summary>
        public float DispPaletteMax
        {
            get { return dispPaletteMax; }
            set { dispPaletteMax = value; }
        }
        public float DispPaletteMin
        {
            get { return dispPaletteMin; }
            set { dispPaletteMin = value; }
        }
        public e_Palette DispPaletteType
        {
            get { return dispPaletteType; }
            set { dispPaletteType = value; }
        }
        /// <summary>
        /// Exposes adjRatioVisibleIr under this name; it returns 2.0 for every 3500-byte chunk
        /// unless later set.
        /// </summary>
        public float AdjRationVisibleIr
        {
            get { return adjRatioVisibleIr; }
            set { adjRatioVisibleIr = value; }
        }
        public float CalEmissivity
        {
            get { return calEmissivity; }
            set { calEmissivity = value; }
        }
        public float CalTransmittance
        {
            get { return calTransmittance; }
            set { calTransmittance = value; }
        }
        /// <summary>
        /// The units differ by layout: a float read in the 3500-byte layout, an unconverted raw
        /// byte in the other.
        /// </summary>
        public float TempMaxImage
        {
            get { return tempMaxImage; }
            set { tempMaxImage = value; }
        }
        public float TempMinImage
        {
            get { return tempMinImage; }
            set { tempMinImage = value; }
        }
        public int CamVisibleSaveBorder
        {
            get { return camVisibleSaveBorder; }
            set { camVisibleSaveBorder = value; }
        }

        public ushort BtActivated
        {
            get { return btActivated; }
        }
        /// <summary>
        /// Null when btActivated was anything other than 1.
        /// </summary>
        public ChunkBluetooth Bluetooth
        {
            get { return bluetooth; }
        }

        /// <summary>
        /// Maps field names to byte offsets from the start of the chunk. The initializer runs
        /// before the constructor body, so the table is empty when one of the Init methods fills
        /// it. Looking up a name the chosen table lacks throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, int> dictionnaireOffset = new Dictionary<string, int>();

        /// <summary>
        /// tab holds the file data and offset marks where this chunk starts in it. longueurChunk is
        /// the whole chunk length, including the 4 checksum bytes. chunkImgc supplies the OffsetB
        /// and GainA used for raw-count temperatures. The order matters: pick the table, verify the
        /// checksum, then read the fields.
        /// </summary>
        public ChunkData(byte[] tab, int offset, ChunkImgc chunkImgc, int longueurChunk)
        {
            // Only an exact length of 3500 selects the second table; every other length falls back
            // to the first.
            if(longueurChunk == 3500)
            {
                InitDictionnaire1958();
                origin = 1;

            }
            else
            {
                InitDictionnaire();
                origin = 0;
            }
            // Both tables place the checksum at offset 0, so this read works before knowing which
            // layout applies beyond the table choice.
            checksum = (uint)LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["checksum"], 4, encodage_info);
            // The sum starts 4 bytes in, so the checksum bytes are not counted. On a mismatch a
            // plain Exception with no message is thrown, and no instance is produced.
            if(!VerificationChecksumData(tab,offset+4,longueurChunk,checksum))
            {
                throw new Exception();
            }
            // Only 4 bytes are read, although the 3500-byte table leaves 8 bytes (24 to 32) for
            // this field.
            ValeurChampDate(tab, offset + dictionnaireOffset["acqDateTime"], 4, encodage_info);

            // Raw count to temperature: (raw - OffsetB) / GainA. For example, with OffsetB 1000
            // and GainA 10, a raw value of 1250 gives 25. The non-3500 layout uses the same
            // conversion for the iso reference and for the palette limits.
            acqMountContactTemp = (LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["acqMountContactTemp"], 2, encodage_info) - chunkImgc.OffsetB) / chunkImgc.GainA;

            // cursType exists in both tables, so it is read outside the layout branch.
            cursType = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursType"], 2, encodage_info);
            // These keys exist only in the 3500-byte table. Reading them for the other layout
            // would throw KeyNotFoundException.
            if(origin == 1)
            {
                cursSquareType = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursSquareType"], 2, encodage_info);
                cursNumber = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursNumber"], 2, encodage_info);

                curs2X = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["curs2X"], 2, encodage_info);
                curs2Y = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["curs2Y"], 2, encodage_info);
                curs3X = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["curs3X"], 2, encodage_info);
                curs3Y = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["curs3Y"], 2, encodage_info);

                cursXMin = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursXMin"], 2, encodage_info);
                cursYMin = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursYMin"], 2, encodage_info);
            }
            else
            {
                // The positions and minimum bounds not read here keep the default 0.
                cursSquareType = 0;
                cursNumber = 0;
            }

            // The cast keeps the low 16 bits of the 2-byte read.
            cursIsoColor = (ushort)LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursIsoColor"], 2, encodage_info);
            // In the 3500-byte layout the iso reference and width are 4-byte floats, read as the
            // video database reads them.
            cursIsoRef = origin == 1 ? LectureFichier.ValeurChampFloat(tab, offset + dictionnaireOffset["cursIsoRef"], 4, encodage_info)
                : (LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursIsoRef"], 2, encodage_info) - chunkImgc.OffsetB) / chunkImgc.GainA;
            // Both layouts divide by 200: a raw or float 300 gives 1.5.
            cursIsoWidth = (origin == 1 ? LectureFichier.ValeurChampFloat(tab, offset + dictionnaireOffset["cursIsoWidth"], 4, encodage_info)
                : LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursIsoWidth"], 2, encodage_info)) / 200.0f;
            // Cursor size, positions and maximum bounds are 2-byte reads at layout-specific
            // offsets, used without scaling.
            cursSize = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursSize"], 2, encodage_info);

            cursX = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursX"], 2, encodage_info);

            cursXMax = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursXMax"], 2, encodage_info);

            cursY = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursY"], 2, encodage_info);

            cursYMax = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["cursYMax"], 2, encodage_info);

            // In the 3500-byte layout this slot is a 4-byte float. This 2-byte conversion only
            // matters there as the value copied below, and both values are replaced in the layout
            // block.
            envReflectedAmbientTemp = (LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envReflectedAmbientTemp"], 2, encodage_info) - chunkImgc.OffsetB) / chunkImgc.GainA;


            // A raw 35 gives 3.5 here. The 3500-byte block divides again, giving 0.35.
            envDistance = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envDistance"], 2, encodage_info) / 10.0f;

            envEmissivity = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envEmissivity"], 2, encodage_info) / 100.0f;

            envEmissivityUser1 = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envEmissivityUser1"], 2, encodage_info) / 100.0f;

            envEmissivityUser2 = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envEmissivityUser2"], 2, encodage_info) / 100.0f;

            envEmissivityUser3 = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envEmissivityUser3"], 2, encodage_info) / 100.0f;

            // One byte turned into a char code; a raw 2 becomes the character with code 2, not the
            // digit "2".
            envEmissivityType = (char)LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envEmissivityType"], 1, encodage_info);

            envHumidity = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envHumidity"], 1, encodage_info);

            // The copy must come before the 3500-byte block so that block can replace both values
            // with their own float reads.
            envAtmospheriqueTemp = envReflectedAmbientTemp;
            
            // Replaces or adds the values the 3500-byte table stores differently: an extra
            // division of the distance, a transmittance, and two temperatures as floats.
            if(origin == 1)
            {
                envDistance /= 10.0f;
                // One byte divided by 100: a raw 90 gives 0.9. The table leaves 2 bytes (376 to
                // 378) for it.
                transHublot = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["envTransmittance"], 1, encodage_info)/100.0f;
                envReflectedAmbientTemp = LectureFichier.ValeurChampFloat(tab, offset + dictionnaireOffset["envReflectedAmbientTemp"], 4, encodage_info);
                envAtmospheriqueTemp = LectureFichier.ValeurChampFloat(tab, offset + dictionnaireOffset["envAtmosphericTemp"], 4, encodage_info);
            }


            // Single byte in both layouts, stored as its char code.
            dispPaletteLock = (char)LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["dispPaletteLock"], 1, encodage_info);

            // The palette bounds are 4-byte floats in the 3500-byte layout.
            dispPaletteMax = origin == 1 ? LectureFichier.ValeurChampFloat(tab, offset + dictionnaireOffset["dispPaletteMax"], 4, encodage_info)
                : (LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["dispPaletteMax"], 2, encodage_info) - chunkImgc.OffsetB) / chunkImgc.GainA;

            dispPaletteMin = origin == 1 ? LectureFichier.ValeurChampFloat(tab, offset + dictionnaireOffset["dispPaletteMin"], 4, encodage_info)
                : (LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["dispPaletteMin"], 2, encodage_info) - chunkImgc.OffsetB) / chunkImgc.GainA;

            // Read as 4 bytes in both layouts; each table leaves a 4-byte slot before
            // dispImageType.
            dispPaletteType = (e_Palette)LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["dispPaletteType"], 4, encodage_info);
            
            // A raw 150 gives 1.5. A raw 0 falls back to 2.9. For 3500-byte chunks the final line
            // sets 2.0 whatever was read, so that override must stay last.
            adjRatioVisibleIr = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["adjRatioVisibleIr" ], 2, encodage_info) / 100.0f;
            if (adjRatioVisibleIr == 0)
            {
                adjRatioVisibleIr = 2.9f;
            }
            if (origin == 1) { adjRatioVisibleIr = 2.0f; }

            // A raw 92 gives 0.92. A raw 0 means the field is empty and 0.96 is used.
            calEmissivity = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["calEmissivity"], 2, encodage_info) / 100.0f;
            if(calEmissivity == 0)
            {
                calEmissivity = 0.96f;
            }
            

            // A raw 32768 gives 1.0 and 16384 gives 0.5. A 2-byte read tops out just under 2.0,
            // and a raw 0 is treated as 1.0.
            calTransmittance = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["calTransmittance"], 2, encodage_info) / 32768.0f;
            if(calTransmittance == 0)
            {
                calTransmittance = 1.0f;
            }

            // Image extremes are floats in the 3500-byte table, whose acqMin and acqMax slots are
            // 4 bytes wide (32 and 36).
            if(origin == 1)
            {
                tempMaxImage = LectureFichier.ValeurChampFloat(tab, offset + dictionnaireOffset["acqMax"], 4, encodage_info);
                tempMinImage = LectureFichier.ValeurChampFloat(tab, offset + dictionnaireOffset["acqMin"], 4, encodage_info);
            }
            else
            {
                // Only one byte of each 2-byte slot (20 and 22) is read, and it is not converted
                // to a temperature.
                tempMaxImage = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["acqMax"], 1, encodage_info);
                tempMinImage = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["acqMin"], 1, encodage_info);
            }

            btActivated = (ushort)LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["btActivated"], 2, encodage_info);

            // Any value other than 1, including 0 and other nonzero values, leaves bluetooth null.
            if(btActivated == 1)
            {
                // The block starts at the device array offset. The arguments 3 and 3 are passed as
                // they stand.
                bluetooth = new ChunkBluetooth(tab, offset + dictionnaireOffset["btDeviceMeasure[NB_MAX_DEVICE_BT]"], 3, 3);
            }
            else
            {
                bluetooth = null;
            }

            // 2-byte read at 1206 or 1986 depending on the table.
            camVisibleSaveBorder = LectureFichier.ValeurChamp(tab, offset + dictionnaireOffset["camVisibleSaveBorder"], 2, encodage_info);
        }

        /// <summary>
        /// Offsets for every layout other than 3500 bytes. The constructor reads only some of these
        /// names; the rest place the fields around them. Each field's width is the gap to the next
        /// offset: acqMin at 20 and acqMax at 22 are 2 bytes apart. Add throws ArgumentException on
        /// a repeated key, so this must run once on an empty table.
        /// </summary>
        private void InitDictionnaire()
        {
            dictionnaireOffset.Add("checksum", 0);
            dictionnaireOffset.Add("acqAverageMode", 4);
            dictionnaireOffset.Add("acqAverageDeep", 8);
            dictionnaireOffset.Add("acqAverageNetd", 12);
            dictionnaireOffset.Add("acqDateTime", 16);
            dictionnaireOffset.Add("acqMin", 20);
            dictionnaireOffset.Add("acqMax", 22);
            dictionnaireOffset.Add("acqIndMin", 24);
            dictionnaireOffset.Add("acqIndMax", 28);
            dictionnaireOffset.Add("acqGain", 32);
            dictionnaireOffset.Add("acqGsk", 34);
            dictionnaireOffset.Add("acqTint", 36);
            dictionnaireOffset.Add("acqGfid", 38);
            dictionnaireOffset.Add("acqMode", 40);
            dictionnaireOffset.Add("acqAcquisitionOn", 41);
            dictionnaireOffset.Add("acqShutterOn", 42);
            dictionnaireOffset.Add("acqShutterAuto", 43);
            dictionnaireOffset.Add("acqShutterDateTime", 44);
            dictionnaireOffset.Add("acqShutterSensTemp", 48);
            dictionnaireOffset.Add("acqShutterMCTemp", 50);
            dictionnaireOffset.Add("acqShutterMATemp", 52);
            dictionnaireOffset.Add("acqSensorIRTemp", 54);
            dictionnaireOffset.Add("acqMountContactTemp", 56);
            dictionnaireOffset.Add("acqMountAmbientTemp", 58);
            dictionnaireOffset.Add("acqInfluenceRefAmbTemp", 60);
            dictionnaireOffset.Add("acqInfluenceHumidity", 62);
            dictionnaireOffset.Add("acqInfluenceDistance", 64);
            dictionnaireOffset.Add("acqDeadPixelIgnored", 66);
            dictionnaireOffset.Add("adjXLaser", 68);
            dictionnaireOffset.Add("adjYLaser", 70);
            dictionnaireOffset.Add("adjXIrVisible", 72);
            dictionnaireOffset.Add("adjYIrVisible", 74);
            dictionnaireOffset.Add("adjRatioVisibleIr", 76);
            dictionnaireOffset.Add("cfgAutoPowerOff", 80);
            dictionnaireOffset.Add("cfgBackLight", 84);
            dictionnaireOffset.Add("cfgUnitTemp", 88);
            dictionnaireOffset.Add("cfgUnitDist", 92);
            dictionnaireOffset.Add("cfgTrigger", 96);
            dictionnaireOffset.Add("cfgSetTime", 100);
            dictionnaireOffset.Add("cfgLanguage", 104);
            dictionnaireOffset.Add("cursIsoColor", 106);
            dictionnaireOffset.Add("cursType", 108);
            dictionnaireOffset.Add("cursIsoRef", 112);
            dictionnaireOffset.Add("cursIsoWidth", 114);
            dictionnaireOffset.Add("cursSize", 116);
            dictionnaireOffset.Add("cursValue", 118);
            dictionnaireOffset.Add("cursValueMin", 120);
            dictionnaireOffset.Add("cursValueMax", 122);
            dictionnaireOffset.Add("cursX", 124);
            dictionnaireOffset.Add("cursXMax", 126);
            dictionnaireOffset.Add("cursY", 128);
            dictionnaireOffset.Add("cursYMax", 130);
            dictionnaireOffset.Add("envReflectedAmbientTemp", 132);
            dictionnaireOffset.Add("envDistance", 134);
            dictionnaireOffset.Add("envEmissivity", 136);
            dictionnaireOffset.Add("envEmissivityUser1", 138);
            dictionnaireOffset.Add("envEmissivityUser2", 140);
            dictionnaireOffset.Add("envEmissivityUser3", 142);
            dictionnaireOffset.Add("envEmissivityType", 144);
            dictionnaireOffset.Add("envHumidity", 145);
            dictionnaireOffset.Add("envInfluenceActivated", 146);
            dictionnaireOffset.Add("memPresenceSD", 148);
            dictionnaireOffset.Add("memImgRecalled", 151);
            // The four bracketed name arrays are each 256 bytes wide: 152, 408, 664, 920, then
            // dispPaletteType at 1176.
            dictionnaireOffset.Add("memCfgFilename[NB_MAX_CHAR_FILENAME]", 152);
            dictionnaireOffset.Add("memDirName[NB_MAX_CHAR_FILENAME]", 408);
            dictionnaireOffset.Add("memImgFilename[NB_MAX_CHAR_FILENAME]", 664);
            dictionnaireOffset.Add("memWorkDirectory[NB_MAX_CHAR_FILENAME]", 920);
            dictionnaireOffset.Add("dispPaletteType", 1176);
            dictionnaireOffset.Add("dispImageType", 1180);
            dictionnaireOffset.Add("dispPaletteMax", 1184);
            dictionnaireOffset.Add("dispPaletteMin", 1186);
            dictionnaireOffset.Add("dispPaletteLock", 1188);
            dictionnaireOffset.Add("systYear", 1189);
            dictionnaireOffset.Add("systMonth", 1190);
            dictionnaireOffset.Add("systDay", 1191);
            dictionnaireOffset.Add("systHour", 1192);
            dictionnaireOffset.Add("systMinute", 1193);
            dictionnaireOffset.Add("systSecond", 1194);
            dictionnaireOffset.Add("camVisibleOn", 1195);

            dictionnaireOffset.Add("camVisibleImgX", 1196);
            dictionnaireOffset.Add("camVisibleImgY", 1198);
            dictionnaireOffset.Add("camVisibleImgW", 1200);
            dictionnaireOffset.Add("camVisibleImgH", 1202);
            dictionnaireOffset.Add("camVisibleImgDecim", 1204);
            dictionnaireOffset.Add("camVisibleSaveBorder", 1206);
            dictionnaireOffset.Add("calEmissivity", 1208);
            dictionnaireOffset.Add("calTransmittance", 1210);
            dictionnaireOffset.Add("calXAlignGain", 1212);
            dictionnaireOffset.Add("calXAlignOffset", 1214);
            dictionnaireOffset.Add("calYAlignGain", 1216);
            dictionnaireOffset.Add("calYAlignOffset", 1218);
            dictionnaireOffset.Add("batLevel", 1220);
            dictionnaireOffset.Add("scpiErreur", 1222);
            dictionnaireOffset.Add("hcExecute", 1224);
            dictionnaireOffset.Add("laserOn", 1226);
            // The device array spans 1288 to 1732, which is 444 bytes, the same width as in the
            // 3500-byte table.
            dictionnaireOffset.Add("btActivated", 1228);
            dictionnaireOffset.Add("btHeadset", 1232);
            dictionnaireOffset.Add("btDeviceMeasure[NB_MAX_DEVICE_BT]", 1288);
            dictionnaireOffset.Add("batType", 1732);
            dictionnaireOffset.Add("batCurrentCapacity", 1736);
            dictionnaireOffset.Add("batLastDateTime", 1740);
            dictionnaireOffset.Add("batCapacity", 1744);
            dictionnaireOffset.Add("batCoulombEnable", 1746);
            dictionnaireOffset.Add("powOffDueToCutBat", 1747);
            dictionnaireOffset.Add("cfgCodeLanguage", 1748);
            dictionnaireOffset.Add("instrumentIdent", 1754);
        }

        /// <summary>
        /// Offsets for the 3500-byte layout. The last entry, vidReserved[624] at 2876, ends at 2876
        /// + 624 = 3500, matching the length test in the constructor. Reserved arrays pad each
        /// group so that the next group starts at a fixed offset.
        /// </summary>
        private void InitDictionnaire1958()
        {
            dictionnaireOffset.Add("checksum", 0);
            dictionnaireOffset.Add("instrumentIdent", 4);
            dictionnaireOffset.Add("powOffDueToCutBat", 5);
            dictionnaireOffset.Add("laserOn", 6);
            dictionnaireOffset.Add("torchOn", 7);
            dictionnaireOffset.Add("acqExtraShutterEna", 8);
            dictionnaireOffset.Add("acqIIREna", 9);
            dictionnaireOffset.Add("acqContrastEna", 10);
            dictionnaireOffset.Add("acqBilateralEna", 11);
            dictionnaireOffset.Add("acqSmartAverage", 12);
            dictionnaireOffset.Add("acqAverageNetd", 16);
            dictionnaireOffset.Add("acqNb", 20);
            dictionnaireOffset.Add("acqDateTime", 24);
            // Both slots are 4 bytes wide, which fits the float reads used for this layout.
            dictionnaireOffset.Add("acqMin", 32);
            dictionnaireOffset.Add("acqMax", 36);
            dictionnaireOffset.Add("acqIndMin", 40);
            dictionnaireOffset.Add("acqIndMax", 44);
            dictionnaireOffset.Add("acqGain", 48);
            dictionnaireOffset.Add("acqGsk", 50);
            dictionnaireOffset.Add("acqTint", 52);
            dictionnaireOffset.Add("acqGfid", 54);
            dictionnaireOffset.Add("acqMode", 56);
            dictionnaireOffset.Add("acqAcquisitionOn", 57);
            dictionnaireOffset.Add("acqShutterOn", 58);
            dictionnaireOffset.Add("acqShutterAuto", 59);
            dictionnaireOffset.Add("acqShutterDateTime", 60);
            dictionnaireOffset.Add("acqShutterSensTemp", 64);
            dictionnaireOffset.Add("acqShutterMCTemp", 68);
            dictionnaireOffset.Add("acqShutterMATemp", 72);
            dictionnaireOffset.Add("acqSensorIRTemp", 76);
            dictionnaireOffset.Add("acqMountContactTemp", 80);
            dictionnaireOffset.Add("acqMountAmbientTemp", 84);
            dictionnaireOffset.Add("acqInfluenceRefAmbTemp", 88);
            dictionnaireOffset.Add("acqInfluenceHumidity", 90);
            dictionnaireOffset.Add("acqInfluenceDistance", 92);
            dictionnaireOffset.Add("acqDeadPixelIgnored", 94);
            dictionnaireOffset.Add("acqInfluenceDewPoint", 96);
            dictionnaireOffset.Add("acqAlarmType", 100);
            dictionnaireOffset.Add("acqAlarmAction", 104);
            dictionnaireOffset.Add("acqAlarmMin", 108);
            dictionnaireOffset.Add("acqAlarmMax", 112);
            dictionnaireOffset.Add("acqAlarmDetected", 116);
            dictionnaireOffset.Add("acqAlarmActivated", 117);
            dictionnaireOffset.Add("acqAlarmSoundEna", 118);
            dictionnaireOffset.Add("acqReserved[9]", 119);
            dictionnaireOffset.Add("adjXLaser", 128);
            dictionnaireOffset.Add("adjYLaser", 130);
            dictionnaireOffset.Add("adjXIrVisible", 132);
            dictionnaireOffset.Add("adjYIrVisible", 134);
            dictionnaireOffset.Add("adjRatioVisibleIr", 136);
            dictionnaireOffset.Add("adjReserved[14]", 138);
            dictionnaireOffset.Add("cfgAutoPowerOff", 152);
            dictionnaireOffset.Add("cfgBackLight", 156);
            dictionnaireOffset.Add("cfgUnitTemp", 160);
            dictionnaireOffset.Add("cfgUnitDist", 164);
            dictionnaireOffset.Add("cfgTrigger1", 168);
            dictionnaireOffset.Add("cfgTrigger2", 172);
            dictionnaireOffset.Add("cfgOffsetTemp", 176);
            dictionnaireOffset.Add("cfgSetTime", 180);
            dictionnaireOffset.Add("cfgLanguage", 184);
            dictionnaireOffset.Add("cfgCodeLanguage[NB_CHAR_LANG_CODE]", 186);
            dictionnaireOffset.Add("cfgReserved[36]", 192);
            dictionnaireOffset.Add("cursLimXMin", 228);
            dictionnaireOffset.Add("cursLimYMin", 230);
            dictionnaireOffset.Add("cursLimXMax", 232);
            dictionnaireOffset.Add("cursLimYMax", 234);
            dictionnaireOffset.Add("cursType", 236);
            dictionnaireOffset.Add("cursSquareType", 240);
            // cursIsoRef at 244 and cursIsoWidth at 248 are 4 bytes each, matching the float
            // reads.
            dictionnaireOffset.Add("cursIsoRef", 244);
            dictionnaireOffset.Add("cursIsoWidth", 248);
            dictionnaireOffset.Add("cursIsoColor", 252);
            dictionnaireOffset.Add("cursSize", 254);
            dictionnaireOffset.Add("cursNumber", 256);
            dictionnaireOffset.Add("cursActif", 258);
            dictionnaireOffset.Add("cursValue", 260);
            dictionnaireOffset.Add("cursValueArea", 264);
            dictionnaireOffset.Add("cursValueMin", 268);
            dictionnaireOffset.Add("cursValueMax", 272);
            dictionnaireOffset.Add("cursValueMinAvg", 276);
            dictionnaireOffset.Add("cursValueMaxAvg", 280);
            dictionnaireOffset.Add("cursX", 284);
            dictionnaireOffset.Add("cursXMin", 286);
            dictionnaireOffset.Add("cursXMax", 288);
            dictionnaireOffset.Add("cursY", 290);
            dictionnaireOffset.Add("cursYMin", 292);
            dictionnaireOffset.Add("cursYMax", 294);
            dictionnaireOffset.Add("curs2X", 296);
            dictionnaireOffset.Add("curs2Y", 298);
            dictionnaireOffset.Add("curs2Value", 300);
            dictionnaireOffset.Add("curs3X", 304);
            dictionnaireOffset.Add("curs3Y", 306);
            dictionnaireOffset.Add("curs3Value", 308);
            dictionnaireOffset.Add("cursMinMaxDisplay", 312);
            dictionnaireOffset.Add("cursAlarmType", 316);
            dictionnaireOffset.Add("cursAlarmThreshold", 320);
            dictionnaireOffset.Add("cursAlarmActivated", 324);
            dictionnaireOffset.Add("cursAlarmSoundEna", 325);
            dictionnaireOffset.Add("cursAlarmDetected", 326);
            dictionnaireOffset.Add("cursReserved[29]", 327);
            // The two temperatures take 4 bytes each (356 to 364), matching the float reads in the
            // layout block.
            dictionnaireOffset.Add("envReflectedAmbientTemp", 356);
            dictionnaireOffset.Add("envAtmosphericTemp", 360);
            dictionnaireOffset.Add("envDistance", 364);
            dictionnaireOffset.Add("envEmissivity", 366);
            dictionnaireOffset.Add("envEmissivityUser1", 368);
            dictionnaireOffset.Add("envEmissivityUser2", 370);
            dictionnaireOffset.Add("envEmissivityUser3", 372);
            dictionnaireOffset.Add("envEmissivityType", 374);
            dictionnaireOffset.Add("envHumidity", 375);
            dictionnaireOffset.Add("envTransmittance", 376);
            dictionnaireOffset.Add("envInfluenceActivated", 378);
            dictionnaireOffset.Add("envReserved[18]", 380);
            dictionnaireOffset.Add("memPresenceSD", 398);
            dictionnaireOffset.Add("memImgRecalled", 399);
            dictionnaireOffset.Add("memCfgFilename[NB_MAX_CHAR_FILENAME]", 400);
            dictionnaireOffset.Add("memDirName[NB_MAX_CHAR_FILENAME]", 656);
            dictionnaireOffset.Add("memImgFilename[NB_MAX_CHAR_FILENAME]", 912);
            dictionnaireOffset.Add("memVidFilename[NB_MAX_CHAR_FILENAME]", 1168);
            dictionnaireOffset.Add("memImgWorkDir[NB_MAX_CHAR_FILENAME]", 1424);
            dictionnaireOffset.Add("memVidWorkDir[NB_MAX_CHAR_FILENAME]", 1680);
            dictionnaireOffset.Add("dispZoomPosId", 1936);
            dictionnaireOffset.Add("dispPaletteType", 1940);
            dictionnaireOffset.Add("dispImageType", 1944);
            // Palette bounds take 4 bytes each (1948, 1952), where the other table uses 2 each
            // (1184, 1186).
            dictionnaireOffset.Add("dispPaletteMax", 1948);
            dictionnaireOffset.Add("dispPaletteMin", 1952);
            dictionnaireOffset.Add("dispTempRange", 1956);
            dictionnaireOffset.Add("dispPaletteLock", 1960);
            dictionnaireOffset.Add("dispZoom", 1961);
            dictionnaireOffset.Add("dispHighTempEna", 1962);
            dictionnaireOffset.Add("systYear", 1963);
            dictionnaireOffset.Add("systMonth", 1964);
            dictionnaireOffset.Add("systDay", 1965);
            dictionnaireOffset.Add("systHour", 1966);
            dictionnaireOffset.Add("systMinute", 1967);
            dictionnaireOffset.Add("systSecond", 1968);
            dictionnaireOffset.Add("systSoundVol", 1969);
            dictionnaireOffset.Add("systReserved[5]", 1970);
            dictionnaireOffset.Add("camVisibleOn", 1975);
            dictionnaireOffset.Add("camVisibleImgX", 1976);
            dictionnaireOffset.Add("camVisibleImgY", 1978);
            dictionnaireOffset.Add("camVisibleImgW", 1980);
            dictionnaireOffset.Add("camVisibleImgH", 1982);
            dictionnaireOffset.Add("camVisibleImgDecim", 1984);
            dictionnaireOffset.Add("camVisibleSaveBorder", 1986);
            dictionnaireOffset.Add("camReserved[18]", 1988);
            dictionnaireOffset.Add("calEmissivity", 2006);
            dictionnaireOffset.Add("calTransmittance", 2008);
            dictionnaireOffset.Add("calXAlignGain", 2010);
            dictionnaireOffset.Add("calXAlignOffset", 2012);
            dictionnaireOffset.Add("calYAlignGain", 2014);
            dictionnaireOffset.Add("calYAlignOffset", 2016);
            dictionnaireOffset.Add("calReserved[18]", 2018);
            dictionnaireOffset.Add("hcExecute", 2036);
            dictionnaireOffset.Add("btActivated", 2038);
            // 2040 to 2484 is 444 bytes, the same width as the device array in the other table.
            dictionnaireOffset.Add("btDeviceMeasure[NB_MAX_DEVICE_BT]", 2040);
            dictionnaireOffset.Add("btReserved[56]", 2484);
            dictionnaireOffset.Add("scpiErreur", 2540);
            dictionnaireOffset.Add("batCapacity1", 2542);
            dictionnaireOffset.Add("batCapacity2", 2544);
            dictionnaireOffset.Add("batEquipement", 2546);
            dictionnaireOffset.Add("batReserved[22]", 2547);
            dictionnaireOffset.Add("mvTransparency", 2569);
            dictionnaireOffset.Add("mvAlarmActivated", 2570);
            dictionnaireOffset.Add("mvAlarmMin", 2572);
            dictionnaireOffset.Add("mvAlarmMax", 2576);
            dictionnaireOffset.Add("mvAlarmType", 2580);
            dictionnaireOffset.Add("mvReserved[12]", 2584);
            dictionnaireOffset.Add("usbType", 2596);
            dictionnaireOffset.Add("usbReserved[127]", 2600);
            dictionnaireOffset.Add("wifiActivated", 2727);
            dictionnaireOffset.Add("wifiReserved[124]", 2728);
            dictionnaireOffset.Add("vidRecordState", 2852);
            dictionnaireOffset.Add("vidRecordDuration", 2856);
            dictionnaireOffset.Add("vidRecordDest", 2860);
            dictionnaireOffset.Add("vidRecordType", 2864);
            dictionnaireOffset.Add("lensType", 2868);
            dictionnaireOffset.Add("lensSerial", 2872);
            dictionnaireOffset.Add("vidReserved[624]", 2876);

        }

        /// <summary>
        /// Builds acqDateTime from an unsigned little-endian count of seconds since 1970-01-01. For
        /// example, bytes 0x3C,0,0,0 give 60, which becomes 600000000 ticks, that is 1970-01-01
        /// 00:01:00. The result has an unspecified DateTimeKind. If encodage is false the count
        /// stays 0 and the date is the 1970 start.
        /// </summary>
        private void ValeurChampDate(byte[] tab, int offset, int taille, bool encodage)
        {
            long valeur = 0;
            if (encodage)
            {
                for (int i = 0; i < taille; i++)
                {
                    valeur += (tab[offset + i] * (long)Math.Pow(256, i));
                }
            }
            // A DateTime tick is 100 ns, so there are 10^7 ticks per second.
            valeur *= (long)Math.Pow(10, 7);

            DateTime depart = new DateTime(1970, 1, 1);
            valeur = valeur + depart.Ticks;
            acqDateTime = new DateTime(valeur);

        }

        /// <summary>
        /// offset is the first byte after the stored checksum, and longueurChunk - 4 bytes are
        /// summed from there. The uint sum wraps silently past 2^32. For example, bytes 1, 2, 3 sum
        /// to 6, whose complement is 4294967289. With longueurChunk at 4 or less the loop is empty,
        /// and only a stored value of 0xFFFFFFFF passes.
        /// </summary>
        public bool VerificationChecksumData(byte[] tab, int offset, int longueurChunk, uint checksum)
        {
            //checksum inverse de la somme des valeurs en octets
            uint somme = 0;
            for (int i = offset; i < offset + longueurChunk - 4; i++)
            {
                somme += tab[i];
            }
            // Bitwise complement of the byte sum is the value the chunk stores.
            somme = ~somme;
            return somme == checksum;
        }
    }
}
