/*
 * Decodes one camera parameter chunk from a raw byte buffer into typed, scaled values. The
 * constructor first fills the per-instance name-to-offset table, then verifies the chunk checksum.
 * If the checksum fails it throws before reading any other field. Otherwise it reads each field at
 * the chunk offset plus its table entry, converts raw integers into scaled units and replaces zero
 * calibration values with defaults. A Bluetooth sub-chunk is parsed only when its flag is set. In
 * this document ImageStreamingIR reads DispPaletteLock, DispPaletteMin and DispPaletteMax from an
 * instance to decide whether to override its palette bounds.
 */
using System;
using System.Collections.Generic;
using WeldaTix.Model.Images;
using WeldaTix.Model.Images.Chunk;
using WeldaTix.Model;

namespace WeldaTix.Model.Video.Chunk
{
    /// <summary>
    /// Most values are fixed once the constructor returns. Only the emissivity type, palette and
    /// calibration properties have setters, so only those can differ from the parsed bytes
    /// afterwards.
    /// </summary>
    class ChunkDataVideo
    {
        /// <summary>
        /// Read from the first four bytes of the chunk; VerificationChecksumData compares it with
        /// the complement of the sum of the bytes that follow.
        /// </summary>
        private uint _checksum; //4 octets
        /// <summary>
        /// Set by ValeurChampDate from a count of seconds after 1970-01-01, not through
        /// LectureFichier.
        /// </summary>
        private DateTime _acqDateTime; //8 octets
        private ushort _cursIsoColor; // 2 octets
        private float _cursIsoRef; // 4 octets
        private float _cursIsoWidth; // 4 octets
        private int _cursType; // 4 octets
        /// <summary>
        /// The raw two-byte integer is divided by 10 before being stored, so a raw 25 becomes 2.5.
        /// </summary>
        private float _envDistance; // 2 octets
        private char _envEmissivityType; // 1 octets
        /// <summary>
        /// The raw two-byte integer is divided by 100, so a raw 95 gives 0.95. The three user
        /// emissivities below use the same scale.
        /// </summary>
        private float _envEmissivity; // 2 octets
        private float _envEmissivityUser1; // 2 octets
        private float _envEmissivityUser2; // 2 octets
        private float _envEmissivityUser3; // 2 octets
        /// <summary>
        /// Kept as read from a single byte, with no scaling, unlike the neighbouring two-byte
        /// fields.
        /// </summary>
        private float _envHumidity; // 1 octets
        private float _envTransmittance; // 2 octets
        private float _envAtmosphericTemp; // 4 octets
        private float _envReflectedAmbientTemp; // 4 octets
        /// <summary>
        /// One byte read into a char. ImageStreamingIR treats the value 1 as locked, and only then
        /// takes DispPaletteMin and DispPaletteMax as palette bounds if they lie inside its
        /// measured range.
        /// </summary>
        private char _dispPaletteLock; // 1 octet
        private float _dispPaletteMax; // 4 octets
        private float _dispPaletteMin; // 4 octets
        /// <summary>
        /// Cast directly from a four-byte integer. Enum casts do not validate, so an unknown number
        /// still yields an e_Palette value, one with no named member.
        /// </summary>
        private e_Palette _dispPaletteType; // 4 octets
        /// <summary>
        /// Raw value divided by 100; replaced by 0.96 when the raw field is zero.
        /// </summary>
        private float _calEmissivity; // 2 octets
        /// <summary>
        /// Raw value divided by 32768, so 16384 gives 0.5; a raw zero becomes 1.
        /// </summary>
        private float _calTransmittance; // 2 octets
        private ushort _btActivated; // 2 octets
        /// <summary>
        /// Built only when BtActivated is 1 and null otherwise, so readers must check it before
        /// use.
        /// </summary>
        private ChunkBluetooth _bluetooth;

        #region Propriétés

        public uint Checksum
        {
            get { return _checksum; }
        }

        public DateTime AcqDateTime
        {
            get { return _acqDateTime; }
        }

        public ushort CursIsoColor
        {
            get { return _cursIsoColor; }
        }

        public float CursIsoRef
        {
            get { return _cursIsoRef; }
        }

        public float CursIsoWidth
        {
            get { return _cursIsoWidth; }
        }

        public float EnvDistance
        {
            get { return _envDistance; }
        }

        public char EnvEmissivityType
        {
            get { return _envEmissivityType; } set { _envEmissivityType = value; }
        }

        public float EnvEmissivity
        {
            get { return _envEmissivity; }
        }

        public float EnvEmissivityUser1
        {
            get { return _envEmissivityUser1; }
        }

        public float EnvEmissivityUser2
        {
            get { return _envEmissivityUser2; }
        }

        public float EnvEmissivityUser3
        {
            get { return _envEmissivityUser3; }
        }

        public float EnvHumidity
        {
            get { return _envHumidity; }
        }

        public float EnvTransmittance
        {
            get { return _envTransmittance; }
        }

        public float EnvAtmosphericTemp
        {
            get { return _envAtmosphericTemp; }
        }

        public float EnvReflectedAmbientTemp
        {
            get { return _envReflectedAmbientTemp; }
        }

        public char DispPaletteLock
        {
            get { return _dispPaletteLock; } set { _dispPaletteLock = value; }
        }

        public float DispPaletteMax
        {
            get { return _dispPaletteMax; }
            set { _dispPaletteMax = value; }
        }

        public float DispPaletteMin
        {
            get { return _dispPaletteMin; }
            set { _dispPaletteMin = value; }
        }

        public e_Palette DispPaletteType
        {
            get { return _dispPaletteType; } set { _dispPaletteType = value; }
        }

        public float CalEmissivity
        {
            get { return _calEmissivity; } set { _calEmissivity = value; }
        }

        public float CalTransmittance
        {
            get { return _calTransmittance; } set { _calTransmittance = value; }
        }

        public ushort BtActivated
        {
            get { return _btActivated; }
        }

        public ChunkBluetooth Bluetooth
        {
            get { return _bluetooth; }
        }

        public int CursType
        {
            get { return _cursType; }
        }

        #endregion Propriétés

        /// <summary>
        /// Maps each field name to its byte offset from the start of the chunk.
        /// InitDictionnaire1958 must fill it before any lookup. Lookups use the indexer, so a
        /// misspelled key throws KeyNotFoundException rather than yielding a default offset.
        /// </summary>
        private Dictionary<string, int> _dictionnaireOffset = new Dictionary<string, int>();

        /// <summary>
        /// offset is where the chunk starts in tab, and longueurChunk is its length including the
        /// four checksum bytes. The checksum is checked before any other field is read, so a
        /// corrupt chunk fails with a plain Exception carrying no message.
        /// </summary>
        public ChunkDataVideo(byte[] tab, int offset, int longueurChunk)
        {
            InitDictionnaire1958();
            // The checksum entry is 0, so this reads the first four bytes of the chunk.
            this._checksum = (uint)LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["checksum"], 4, true);
            // Passes offset + 4 so that only the bytes after the checksum field are summed. The
            // range spans longueurChunk - 4 bytes; for example, a 100-byte chunk sums 96 bytes.
            if(!VerificationChecksumData(tab, offset + 4, longueurChunk, _checksum))
            {
                throw new Exception();
            }

            // Returns nothing; ValeurChampDate writes _acqDateTime itself.
            ValeurChampDate(tab, offset + _dictionnaireOffset["acqDateTime"], 4, true);
            this._cursType = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["cursType"], 4, true);
            this._cursIsoColor = (ushort)(LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["cursIsoColor"], 2, true));
            this._cursIsoRef = LectureFichier.ValeurChampFloat(tab, offset + _dictionnaireOffset["cursIsoRef"], 4, true);
            // The raw float is divided by 200, so a raw 400 gives 2.
            this._cursIsoWidth = LectureFichier.ValeurChampFloat(tab, offset + _dictionnaireOffset["cursIsoWidth"], 4, true) / 200;
            this._envReflectedAmbientTemp = LectureFichier.ValeurChampFloat(tab, offset + _dictionnaireOffset["envReflectedAmbientTemp"], 4, true);
            this._envDistance = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["envDistance"], 2, true) / 10f;
            this._envEmissivity = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["envEmissivity"], 2, true) / 100f;
            this._envEmissivityUser1 = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["envEmissivityUser1"], 2, true) / 100f;
            this._envEmissivityUser2 = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["envEmissivityUser2"], 2, true) / 100f;
            this._envEmissivityUser3 = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["envEmissivityUser3"], 2, true) / 100f;
            this._envEmissivityType = (char)LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["envEmissivityType"], 1, true);
            this._envHumidity = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["envHumidity"], 1, true);
            this._envTransmittance = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["envTransmittance"], 2, true) / 100f;
            this._envAtmosphericTemp = LectureFichier.ValeurChampFloat(tab, offset + _dictionnaireOffset["envAtmosphericTemp"], 4, true);
            this._dispPaletteLock = (char)LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["dispPaletteLock"], 1, true);
            this._dispPaletteMax = LectureFichier.ValeurChampFloat(tab, offset + _dictionnaireOffset["dispPaletteMax"], 4, true);
            this._dispPaletteMin = LectureFichier.ValeurChampFloat(tab, offset + _dictionnaireOffset["dispPaletteMin"], 4, true);
            this._dispPaletteType = (e_Palette)LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["dispPaletteType"], 4, true);
            this._calEmissivity = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["calEmissivity"], 2, true) / 100f;
            // The test is on the scaled value. Dividing an integer by 100 gives exactly 0 only
            // when the raw value is 0, so only a zero field triggers the 0.96 default.
            if (_calEmissivity == 0) { _calEmissivity = 0.96F; }
            this._calTransmittance = LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["calTransmittance"], 2, true) / 32768F;
            // Same pattern for transmittance: a raw zero is replaced by 1, so CalTransmittance is
            // never 0 right after construction.
            if (_calTransmittance == 0) { _calTransmittance = 1; }
            this._btActivated = (ushort)LectureFichier.ValeurChamp(tab, offset + _dictionnaireOffset["btActivated"], 2, true);
            // Only the exact value 1 enables parsing; any other value leaves Bluetooth null.
            if (this._btActivated == 1)
            {
                // The device block starts 2040 bytes into the chunk, taken from the
                // btDeviceMeasure entry.
                this._bluetooth = new ChunkBluetooth(tab, offset + _dictionnaireOffset["btDeviceMeasure[NB_MAX_DEVICE_BT]"], 3, 3);
            }
            else
            {
                _bluetooth = null;
            }
        }

        /// <summary>
        /// Offsets are relative to the chunk start and increase in declaration order. The gap
        /// between neighbours gives a field's width: for example, dispPaletteMax at 1948 and
        /// dispPaletteMin at 1952 leave 4 bytes, matching the 4-byte float read. Many entries are
        /// never looked up here. Add throws on a duplicate key, so this may run only once per
        /// instance, as the constructor does.
        /// </summary>
        private void InitDictionnaire1958()
        {
            this._dictionnaireOffset.Add("checksum", 0);
            this._dictionnaireOffset.Add("instrumentIdent", 4);
            this._dictionnaireOffset.Add("powOffDueToCutBat", 5);
            this._dictionnaireOffset.Add("laserOn", 6);
            this._dictionnaireOffset.Add("torchOn", 7);
            this._dictionnaireOffset.Add("acqExtraShutterEna", 8);
            this._dictionnaireOffset.Add("acqIIREna", 9);
            this._dictionnaireOffset.Add("acqContrastEna", 10);
            this._dictionnaireOffset.Add("acqBilateralEna", 11);
            this._dictionnaireOffset.Add("acqSmartAverage", 12);
            this._dictionnaireOffset.Add("acqAverageNetd", 16);
            this._dictionnaireOffset.Add("acqNb", 20);
            this._dictionnaireOffset.Add("acqDateTime", 24);
            this._dictionnaireOffset.Add("acqMin", 32);
            this._dictionnaireOffset.Add("acqMax", 36);
            this._dictionnaireOffset.Add("acqIndMin", 40);
            this._dictionnaireOffset.Add("acqIndMax", 44);
            this._dictionnaireOffset.Add("acqGain", 48);
            this._dictionnaireOffset.Add("acqGsk", 50);
            this._dictionnaireOffset.Add("acqTint", 52);
            this._dictionnaireOffset.Add("acqGfid", 54);
            this._dictionnaireOffset.Add("acqMode", 56);
            this._dictionnaireOffset.Add("acqAcquisitionOn", 57);
            this._dictionnaireOffset.Add("acqShutterOn", 58);
            this._dictionnaireOffset.Add("acqShutterAuto", 59);
            this._dictionnaireOffset.Add("acqShutterDateTime", 60);
            this._dictionnaireOffset.Add("acqShutterSensTemp", 64);
            this._dictionnaireOffset.Add("acqShutterMCTemp", 68);
            this._dictionnaireOffset.Add("acqShutterMATemp", 72);
            this._dictionnaireOffset.Add("acqSensorIRTemp", 76);
            this._dictionnaireOffset.Add("acqMountContactTemp", 80);
            this._dictionnaireOffset.Add("acqMountAmbientTemp", 84);
            this._dictionnaireOffset.Add("acqInfluenceRefAmbTemp", 88);
            this._dictionnaireOffset.Add("acqInfluenceHumidity", 90);
            this._dictionnaireOffset.Add("acqInfluenceDistance", 92);
            this._dictionnaireOffset.Add("acqDeadPixelIgnored", 94);
            this._dictionnaireOffset.Add("acqInfluenceDewPoint", 96);
            this._dictionnaireOffset.Add("acqAlarmType", 100);
            this._dictionnaireOffset.Add("acqAlarmAction", 104);
            this._dictionnaireOffset.Add("acqAlarmMin", 108);
            this._dictionnaireOffset.Add("acqAlarmMax", 112);
            this._dictionnaireOffset.Add("acqAlarmDetected", 116);
            this._dictionnaireOffset.Add("acqAlarmActivated", 117);
            this._dictionnaireOffset.Add("acqAlarmSoundEna", 118);
            this._dictionnaireOffset.Add("acqReserved[9]", 119);
            this._dictionnaireOffset.Add("adjXLaser", 128);
            this._dictionnaireOffset.Add("adjYLaser", 130);
            this._dictionnaireOffset.Add("adjXIrVisible", 132);
            this._dictionnaireOffset.Add("adjYIrVisible", 134);
            this._dictionnaireOffset.Add("adjRatioVisibleIr", 136);
            this._dictionnaireOffset.Add("adjReserved[14]", 138);
            this._dictionnaireOffset.Add("cfgAutoPowerOff", 152);
            this._dictionnaireOffset.Add("cfgBackLight", 156);
            this._dictionnaireOffset.Add("cfgUnitTemp", 160);
            this._dictionnaireOffset.Add("cfgUnitDist", 164);
            this._dictionnaireOffset.Add("cfgTrigger1", 168);
            this._dictionnaireOffset.Add("cfgTrigger2", 172);
            this._dictionnaireOffset.Add("cfgOffsetTemp", 176);
            this._dictionnaireOffset.Add("cfgSetTime", 180);
            this._dictionnaireOffset.Add("cfgLanguage", 184);
            this._dictionnaireOffset.Add("cfgCodeLanguage[NB_CHAR_LANG_CODE]", 186);
            this._dictionnaireOffset.Add("cfgReserved[36]", 192);
            this._dictionnaireOffset.Add("cursLimXMin", 228);
            this._dictionnaireOffset.Add("cursLimYMin", 230);
            this._dictionnaireOffset.Add("cursLimXMax", 232);
            this._dictionnaireOffset.Add("cursLimYMax", 234);
            this._dictionnaireOffset.Add("cursType", 236);
            this._dictionnaireOffset.Add("cursSquareType", 240);
            this._dictionnaireOffset.Add("cursIsoRef", 244);
            this._dictionnaireOffset.Add("cursIsoWidth", 248);
            this._dictionnaireOffset.Add("cursIsoColor", 252);
            this._dictionnaireOffset.Add("cursSize", 254);
            this._dictionnaireOffset.Add("cursNumber", 256);
            this._dictionnaireOffset.Add("cursActif", 258);
            this._dictionnaireOffset.Add("cursValue", 260);
            this._dictionnaireOffset.Add("cursValueArea", 264);
            this._dictionnaireOffset.Add("cursValueMin", 268);
            this._dictionnaireOffset.Add("cursValueMax", 272);
            this._dictionnaireOffset.Add("cursValueMinAvg", 276);
            this._dictionnaireOffset.Add("cursValueMaxAvg", 280);
            this._dictionnaireOffset.Add("cursX", 284);
            this._dictionnaireOffset.Add("cursXMin", 286);
            this._dictionnaireOffset.Add("cursXMax", 288);
            this._dictionnaireOffset.Add("cursY", 290);
            this._dictionnaireOffset.Add("cursYMin", 292);
            this._dictionnaireOffset.Add("cursYMax", 294);
            this._dictionnaireOffset.Add("curs2X", 296);
            this._dictionnaireOffset.Add("curs2Y", 298);
            this._dictionnaireOffset.Add("curs2Value", 300);
            this._dictionnaireOffset.Add("curs3X", 304);
            this._dictionnaireOffset.Add("curs3Y", 306);
            this._dictionnaireOffset.Add("curs3Value", 308);
            this._dictionnaireOffset.Add("cursMinMaxDisplay", 312);
            this._dictionnaireOffset.Add("cursAlarmType", 316);
            this._dictionnaireOffset.Add("cursAlarmThreshold", 320);
            this._dictionnaireOffset.Add("cursAlarmActivated", 324);
            this._dictionnaireOffset.Add("cursAlarmSoundEna", 325);
            this._dictionnaireOffset.Add("cursAlarmDetected", 326);
            this._dictionnaireOffset.Add("cursReserved[29]", 327);
            this._dictionnaireOffset.Add("envReflectedAmbientTemp", 356);
            this._dictionnaireOffset.Add("envAtmosphericTemp", 360);
            this._dictionnaireOffset.Add("envDistance", 364);
            this._dictionnaireOffset.Add("envEmissivity", 366);
            this._dictionnaireOffset.Add("envEmissivityUser1", 368);
            this._dictionnaireOffset.Add("envEmissivityUser2", 370);
            this._dictionnaireOffset.Add("envEmissivityUser3", 372);
            this._dictionnaireOffset.Add("envEmissivityType", 374);
            this._dictionnaireOffset.Add("envHumidity", 375);
            this._dictionnaireOffset.Add("envTransmittance", 376);
            this._dictionnaireOffset.Add("envInfluenceActivated", 378);
            this._dictionnaireOffset.Add("envReserved[18]", 380);
            this._dictionnaireOffset.Add("memPresenceSD", 398);
            this._dictionnaireOffset.Add("memImgRecalled", 399);
            this._dictionnaireOffset.Add("memCfgFilename[NB_MAX_CHAR_FILENAME]", 400);
            this._dictionnaireOffset.Add("memDirName[NB_MAX_CHAR_FILENAME]", 656);
            this._dictionnaireOffset.Add("memImgFilename[NB_MAX_CHAR_FILENAME]", 912);
            this._dictionnaireOffset.Add("memVidFilename[NB_MAX_CHAR_FILENAME]", 1168);
            this._dictionnaireOffset.Add("memImgWorkDir[NB_MAX_CHAR_FILENAME]", 1424);
            this._dictionnaireOffset.Add("memVidWorkDir[NB_MAX_CHAR_FILENAME]", 1680);
            this._dictionnaireOffset.Add("dispZoomPosId", 1936);
            this._dictionnaireOffset.Add("dispPaletteType", 1940);
            this._dictionnaireOffset.Add("dispImageType", 1944);
            this._dictionnaireOffset.Add("dispPaletteMax", 1948);
            this._dictionnaireOffset.Add("dispPaletteMin", 1952);
            this._dictionnaireOffset.Add("dispTempRange", 1956);
            this._dictionnaireOffset.Add("dispPaletteLock", 1960);
            this._dictionnaireOffset.Add("dispZoom", 1961);
            this._dictionnaireOffset.Add("dispHighTempEna", 1962);
            this._dictionnaireOffset.Add("systYear", 1963);
            this._dictionnaireOffset.Add("systMonth", 1964);
            this._dictionnaireOffset.Add("systDay", 1965);
            this._dictionnaireOffset.Add("systHour", 1966);
            this._dictionnaireOffset.Add("systMinute", 1967);
            this._dictionnaireOffset.Add("systSecond", 1968);
            this._dictionnaireOffset.Add("systSoundVol", 1969);
            this._dictionnaireOffset.Add("systReserved[5]", 1970);
            this._dictionnaireOffset.Add("camVisibleOn", 1975);
            this._dictionnaireOffset.Add("camVisibleImgX", 1976);
            this._dictionnaireOffset.Add("camVisibleImgY", 1978);
            this._dictionnaireOffset.Add("camVisibleImgW", 1980);
            this._dictionnaireOffset.Add("camVisibleImgH", 1982);
            this._dictionnaireOffset.Add("camVisibleImgDecim", 1984);
            this._dictionnaireOffset.Add("camVisibleSaveBorder", 1986);
            this._dictionnaireOffset.Add("camReserved[18]", 1988);
            this._dictionnaireOffset.Add("calEmissivity", 2006);
            this._dictionnaireOffset.Add("calTransmittance", 2008);
            this._dictionnaireOffset.Add("calXAlignGain", 2010);
            this._dictionnaireOffset.Add("calXAlignOffset", 2012);
            this._dictionnaireOffset.Add("calYAlignGain", 2014);
            this._dictionnaireOffset.Add("calYAlignOffset", 2016);
            this._dictionnaireOffset.Add("calReserved[18]", 2018);
            this._dictionnaireOffset.Add("hcExecute", 2036);
            this._dictionnaireOffset.Add("btActivated", 2038);
            // The next entry is at 2484, which leaves 444 bytes for the device block handed to
            // ChunkBluetooth.
            this._dictionnaireOffset.Add("btDeviceMeasure[NB_MAX_DEVICE_BT]", 2040);
            this._dictionnaireOffset.Add("btReserved[56]", 2484);
            this._dictionnaireOffset.Add("scpiErreur", 2540);
            this._dictionnaireOffset.Add("batCapacity1", 2542);
            this._dictionnaireOffset.Add("batCapacity2", 2544);
            this._dictionnaireOffset.Add("batEquipement", 2546);
            this._dictionnaireOffset.Add("batReserved[22]", 2547);
            this._dictionnaireOffset.Add("mvTransparency", 2569);
            this._dictionnaireOffset.Add("mvAlarmActivated", 2570);
            this._dictionnaireOffset.Add("mvAlarmMin", 2572);
            this._dictionnaireOffset.Add("mvAlarmMax", 2576);
            this._dictionnaireOffset.Add("mvAlarmType", 2580);
            this._dictionnaireOffset.Add("mvReserved[12]", 2584);
            this._dictionnaireOffset.Add("usbType", 2596);
            this._dictionnaireOffset.Add("usbReserved[127]", 2600);
            this._dictionnaireOffset.Add("wifiActivated", 2727);
            this._dictionnaireOffset.Add("wifiReserved[124]", 2728);
            this._dictionnaireOffset.Add("vidRecordState", 2852);
            this._dictionnaireOffset.Add("vidRecordDuration", 2856);
            this._dictionnaireOffset.Add("vidRecordDest", 2860);
            this._dictionnaireOffset.Add("vidRecordType", 2864);
            this._dictionnaireOffset.Add("lensType", 2868);
            this._dictionnaireOffset.Add("lensSerial", 2872);
            this._dictionnaireOffset.Add("vidReserved[624]", 2876);
        }

        /// <summary>
        /// Reads taille bytes least significant first, weighting byte i by 256^i, and treats the
        /// total as seconds after 1970-01-01. It multiplies by 10^7 because a .NET tick is 100 ns.
        /// For example, bytes 16, 14, 0, 0 give 16 + 14·256 = 3600 seconds, which is 01:00 on
        /// 1970-01-01. When encodage is false nothing is read, and the date stays at midnight on
        /// 1970-01-01. The base date is built without a kind, so the result is
        /// DateTimeKind.Unspecified.
        /// </summary>
        private void ValeurChampDate(byte[] tab, int offset, int taille, bool encodage)
        {
            long valeur = 0;
            if (encodage)
            {
                for (int i = 0; i < taille; i++)
                {
                    // Math.Pow returns a double; the cast to long is exact for the small powers of
                    // 256 used here.
                    valeur += tab[offset + i] * (long)Math.Pow(256, i);
                }
            }
            valeur *= (long)Math.Pow(10, 7);
            _acqDateTime = new DateTime(1970, 1, 1).AddTicks(valeur);
        }
        /// <summary>
        /// Adds each byte from offset up to offset + longueurChunk - 4, exclusive, into a 32-bit
        /// unsigned sum, then compares the sum's bitwise complement with checksum. For example,
        /// bytes 1, 2, 3 sum to 6, and ~6 is 0xFFFFFFF9. If longueurChunk is 4 or less the loop is
        /// skipped and the sum stays 0, so only a checksum of 0xFFFFFFFF passes. The method touches
        /// no instance state.
        /// </summary>
        public bool VerificationChecksumData(byte[] tab, int offset, int longueurChunk, uint checksum)
        {
            uint somme = 0;
            for (int i = offset; i < offset + longueurChunk - 4; i++)
            {
                somme += tab[i];
            }

            // The stored value is the complement of the sum, not the sum itself, so the comparison
            // has to be made against the complemented value.
            somme = ~somme;

            return somme == checksum;
            
        }

    }
}
