/*
 * Opens an infrared video file, reads its size header, info block and data block, and exposes the
 * per-video display settings: adjustment range, isotherme, palette and converted display
 * temperatures. The constructor opens one read-only FileStream that stays with the object. It then
 * parses the header to find where image chunks begin, scans the chunks for the overall minimum and
 * maximum temperature, and builds a table that maps frame positions to chunk indices. Image chunks
 * are blocks of _imageSize bytes laid end to end after the header. ImageVideoIR reads the current
 * chunk through the stream, data block, palette info and adjustment fields, all passed to it by
 * reference.
 */
namespace WeldaTix.Model.Video {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;

    using System.Net.Http.Headers;
    using System.Windows.Media.Imaging;
    using System.IO;
    using Microsoft.Win32;
    using WeldaTix.Model.Video.Chunk;
    using WeldaTix.Model.Images;
    using WeldaTix.Model.Images.Chunk;
    using TextBox = System.Windows.Controls.TextBox;
    using WeldaTix.Model;
    using System.Resources;
    using Point = System.Drawing.Point;
    using Size = System.Windows.Size;
    using Color = System.Windows.Media.Color;
    using Brush = System.Windows.Media.Brush;
    using Colors = System.Windows.Media.Colors;
    using System.Reflection;
    using WeldaTix.Model.Formes;

    /// <summary>
    /// Holds one opened video, its parsed header chunks, display settings and drawn shapes. The
    /// BitmapSource fields are marked NonSerialized, so they are not written when the object is
    /// serialized.
    /// </summary>
    [Serializable]
    class VideoIR : IMaterielModel {

        #region Attributs
        private Uri _uriVideo;

        [NonSerialized]
        protected BitmapSource _apercuImage;

        /// <summary>
        /// Opened by the constructor and shared with ImageVideoIR by reference, so every image read
        /// after construction goes through this stream.
        /// </summary>
        private FileStream _fsVideo;

        /// <summary>
        /// Chunk count read from the header, capped at 6987 in ParserFichierVID; it bounds both
        /// scans over the image chunks.
        /// </summary>
        private int _imageNb;

        /// <summary>
        /// Length of _numImgToPick, which is the chunk count plus any frames inserted to fill gaps
        /// in frame numbering.
        /// </summary>
        private int _imageNbAvecTrou;

        /// <summary>
        /// Upper bound of the displayed temperature range, in the same raw units as _tempMaxVideo;
        /// the constructor sets it to the full video range.
        /// </summary>
        private float _ajustementMax;

        private float _ajustementMin;

        /// <summary>
        /// Lowest and highest temperatures found across all scanned chunks by CalculerMinMaxTabs;
        /// they stay 0 until that method runs.
        /// </summary>
        private float _tempMinVideo;

        private float _tempMaxVideo;

        #region Chunks :

        private ChunkDataVideo _database;

        private ChunkInfo _chunkInfo;

        private GrandeursPhysiques _grandeursPhysiquesActuelles;

        private InformationsCampagne _informationsCampagne;

        #endregion

        private List<FormeModel> _formes = new List<FormeModel>();

        /// <summary>
        /// Byte length of each image chunk, read from offset 16 of the file; it is the stride
        /// between consecutive chunks.
        /// </summary>
        private int _imageSize;

        private ImageVideoIR _imagesVideoIR;

        /// <summary>
        /// Grows during ParserFichierVID to 20 + 178 + _databaseSize, which is the offset of the
        /// first image chunk. For example, a 1000-byte data block puts the first chunk at 1198.
        /// </summary>
        private int _headerSize = 0;

        private int _databaseSize = 0;

        /// <summary>
        /// Fixed length of the info block that follows the 20-byte size header.
        /// </summary>
        private static int _chunkInfoSize = 178;

        private PaletteInfo _paletteInformations;

        private string _nomVideo;

        [NonSerialized]
        private BitmapSource _screenshotImageFormes;

        /// <summary>
        /// Supplies the localised message thrown when the file fails the format check.
        /// </summary>
        private ResourceManager _rmReleve = new ResourceManager("WeldaTix.Ressources.StringsReleve", Assembly.GetExecutingAssembly());

        private int _nbEllipse;
        private int _nbPoint;
        private int _nbPolygone;
        private int _nbPolyline;
        private int _nbRectangle;

        /// <summary>
        /// Index i holds the chunk index to show for frame position i; repeated entries stand in
        /// for missing frame numbers.
        /// </summary>
        private int[] _numImgToPick;

        #endregion

        #region Properties

        public Uri UriVideo => _uriVideo;

        public BitmapSource ApercuImage
        {
            get => _apercuImage;
            set => _apercuImage = value;
        }

        /// <summary>
        /// Returns the field by reference, so a caller can replace the stream itself and not only
        /// read from it.
        /// </summary>
        public ref FileStream FsVideo => ref _fsVideo;

        public int ImageNb => _imageNb;

        public int ImageNbAvecTrou => _imageNbAvecTrou;
        
        public float AjustementMax
        {
            get => _ajustementMax;
            set => _ajustementMax = value;
        }

        public float AjustementMin
        {
            get => _ajustementMin;
            set => _ajustementMin = value;
        }

        /// <summary>
        /// Same value as NumeroPalette, exposed read-only.
        /// </summary>
        public e_Palette CurrentPalette => _paletteInformations.paletteCouleur;

        #region overrides des surcharges ajustment max et min

        public float AjustementMaxAffiche
        {
            get
            {
                // Copied into a local because CalculerValeurTemperature1958 takes its input by
                // ref; the converted value comes back through temperatureAffichee.
                float ajustMax = _ajustementMax;
                float temperatureAffichee = 0f;
                GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles, ref ajustMax,
                    ref temperatureAffichee);
                return temperatureAffichee;
            }
        }

        public float AjustementMinAffiche
        {
            get
            {
                float ajustMin = _ajustementMin;
                float temperatureAffichee = 0f;
                GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles, ref ajustMin,
                    ref temperatureAffichee);

                return temperatureAffichee;
            }
        }

        #endregion

        public float? IsothermeMax
        {
            get => _paletteInformations.isothermeMax;
            set => _paletteInformations.isothermeMax = value;
        }

        #region overrides isotherme min et max

        public float? IsothermeMin
        {
            get => _paletteInformations.isothermeMin;
            set => _paletteInformations.isothermeMin = value;
        }

        public float? IsothermeMinAffichage
        {
            get
            {
                // Requires isothermeMin to be set, because .Value throws on null; the constructor
                // sets both isotherme bounds.
                float _isothermeMin = _paletteInformations.isothermeMin.Value;
                float temperatureAffichee = 0f;
                GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles, ref _isothermeMin,
                    ref temperatureAffichee);
                return temperatureAffichee;
            }
        }

        public float? IsothermeMaxAffichage
        {
            get
            {
                float _isothermeMax = _paletteInformations.isothermeMax.Value;
                float temperatureAffichee = 0f;
                GrandeursPhysiques.CalculerValeurTemperature1958(GrandeursPhysiquesActuelles, ref _isothermeMax,
                    ref temperatureAffichee);
                return temperatureAffichee;
            }
        }

        #endregion

        public byte? IsothermeOpacity
        {
            get => _paletteInformations.isothermeOpacity;
            set => _paletteInformations.isothermeOpacity = value;
        }

        public Couleur IsothermeColor
        {
            get => _paletteInformations.isothermeColor;
            set => _paletteInformations.isothermeColor = value;
        }
        
        public e_Palette NumeroPalette
        {

            get => _paletteInformations.paletteCouleur;
            set => _paletteInformations.paletteCouleur = value;
        }

        public Palette Palettes => _paletteInformations.palettes;

        public float TempMinVideo => _tempMinVideo;

        public float TempMaxVideo => _tempMaxVideo;

        #region overrides overrides TempMax et Min

        /// <summary>
        /// Converts the raw video minimum for display with the current physical quantities, the
        /// same way as the other display-value properties.
        /// </summary>
        public float TempMinVideoAffiche
        {
            get
            {
                float _tempMin = TempMinVideo;
                float temperatureAffichee = 0f;
                GrandeursPhysiques.CalculerValeurTemperature1958(_grandeursPhysiquesActuelles, ref _tempMin, ref temperatureAffichee);
                return temperatureAffichee;
            }
        }

        public float TempMaxVideoAffiche
        {
            get
            {
                float _tempMax = TempMaxVideo;
                float temperatureAffichee = 0f;
                GrandeursPhysiques.CalculerValeurTemperature1958(_grandeursPhysiquesActuelles, ref _tempMax, ref temperatureAffichee);
                return temperatureAffichee;
            }
        }

        #endregion

        /// <summary>
        /// Converted form of BorneInfPalette, the lower bound of the colour scale.
        /// </summary>
        public float BorneInfPaletteAffiche
        {
            get
            {
                float borneInf = BorneInfPalette;
                float temperatureAffichee = 0f;
                GrandeursPhysiques.CalculerValeurTemperature1958(_grandeursPhysiquesActuelles, ref borneInf, ref temperatureAffichee);
                return temperatureAffichee;
            }
        }
        public float BorneSupPaletteAffiche
        {
            get
            {
                float borneSup = BorneSupPalette;
                float temperatureAffichee = 0f;
                GrandeursPhysiques.CalculerValeurTemperature1958(_grandeursPhysiquesActuelles, ref borneSup, ref temperatureAffichee);
                return temperatureAffichee;
            }
        }

        /// <summary>
        /// Clamps the adjustment to the video range. For example, with an adjustment of 150 and a
        /// video maximum of 120, the palette's upper bound is 120.
        /// </summary>
        public float BorneSupPalette => Math.Min(_ajustementMax, _tempMaxVideo);

        public float BorneInfPalette => Math.Max(_ajustementMin, _tempMinVideo);

        /// <summary>
        /// The palette bitmap is built over the full video range, not the clamped adjustment
        /// bounds.
        /// </summary>
        public BitmapSource BitmapPalette => PaletteInformations.palettes.GetPalette(PaletteInformations, _tempMaxVideo, _tempMinVideo);

        public ChunkDataVideo Database => _database;

        public InformationsCampagne InformationsDeCampagne => _informationsCampagne;

        public GrandeursPhysiques GrandeursPhysiquesActuelles
        {
            get => _grandeursPhysiquesActuelles;
            set => _grandeursPhysiquesActuelles = value;
        }

        public int ImageSize => _imageSize;

        public int HeaderSize => _headerSize;

        public int DatabaseSize => _databaseSize;

        public static int ChunkInfoSize => _chunkInfoSize;

        public ImageVideoIR ImagesVideoIR
        {
            get => _imagesVideoIR;
            set => _imagesVideoIR = value;
        }

        public string Nom
        {
            get => _nomVideo;
            set => _nomVideo = value;
        }

        public int[] NumImgToPick => _numImgToPick;
        public bool IsVideoIR => this != null;

        public int NbEllipse
        {
            get => _nbEllipse;
            set => _nbEllipse = value;
        }

        public int NbRectangle
        {
            get => _nbRectangle;
            set => _nbRectangle = value;
        }

        public int NbPoint
        {
            get => _nbPoint;
            set => _nbPoint = value;
        }

        public int NbPolygone
        {
            get => _nbPolygone;
            set => _nbPolygone = value;
        }

        public int NbPolyline
        {
            get => _nbPolyline;
            set => _nbPolyline = value;
        }
        public List<FormeModel> Formes => _formes;

        public BitmapSource ScreenshotImageFormes
        {
            get => _screenshotImageFormes;
            set => _screenshotImageFormes = value;
        }

        public PaletteInfo PaletteInformations
        {
            get => _paletteInformations;
            set => _paletteInformations = value;
        }

        #endregion


        #region Constructeurs

        /// <summary>
        /// Order matters here. The stream must be open before parsing, and CalculerMinMaxTabs needs
        /// _headerSize and _imageSize from the parse. The adjustment and isotherme defaults can
        /// only come from the scanned range, and the pick table is built last.
        /// </summary>
        public VideoIR(Uri uriVideo, Palette palettes) {
            this._uriVideo = uriVideo;
            this._paletteInformations = new PaletteInfo { palettes = palettes };
            // Throws if the path cannot be opened; no validation happens before this point.
            _fsVideo = new FileStream(uriVideo.LocalPath, FileMode.Open, FileAccess.Read);
            ParserFichierVID();

            CalculerMinMaxTabs();
            _ajustementMax = _tempMaxVideo;
            _ajustementMin = _tempMinVideo;
            // Overwrites the isotherme bounds set during parsing. At that earlier point both
            // temperature fields still held 0.
            _paletteInformations.isothermeMax = _tempMaxVideo;
            _paletteInformations.isothermeMin = _tempMinVideo;

            RemplirTableauNumImgToPick();
            _imageNbAvecTrou = _numImgToPick.Length;
        }

        #endregion

        /// <summary>
        /// Reads the file in order: the 20-byte size header, then the 178-byte info block, then the
        /// data block of _databaseSize bytes. Each read advances _headerSize, so its final value
        /// marks the first image chunk.
        /// </summary>
        private void ParserFichierVID() {
            // Rejects files that fail the extension and signature check before any header bytes
            // are read.
            if (!IsVideoIRFile(_uriVideo)) {
                throw new Exception(_rmReleve.GetString("FichierChoisiNonValide"));
            }

            _headerSize = 8;
            // Reads only the first 20 bytes. The image count, data-block size and chunk size are
            // the three 4-byte fields at offsets 8, 12 and 16.
            byte[] tabTaille = LectureFichier.getByteTabFromFileStream(_fsVideo, 20, 0);

            _imageNb = LectureFichier.ValeurChamp(tabTaille, _headerSize, 4, true);
            _imageNb = (_imageNb < 6987) ? _imageNb : 6987; //Présence de fichiers d'une durée de 480Gigaoctets !

            _headerSize += 4;

            _databaseSize = LectureFichier.ValeurChamp(tabTaille, _headerSize, 4, true); // Nombre d'octets du headerSize présent avant le premier Chunk

            _headerSize += 4;

            _imageSize = LectureFichier.ValeurChamp(tabTaille, _headerSize, 4, true);

            _headerSize += 4;
            
            tabTaille = LectureFichier.getByteTabFromFileStream(_fsVideo, _chunkInfoSize, _headerSize);
            _chunkInfo = new ChunkInfo(tabTaille, 0, _chunkInfoSize, true);

            _headerSize += _chunkInfoSize;


            tabTaille = LectureFichier.getByteTabFromFileStream(_fsVideo, _databaseSize, _headerSize);

            _database = new ChunkDataVideo(tabTaille, 0, _databaseSize);
            _headerSize += _databaseSize;

            // Both objects are derived from the parsed data block, so they must follow its
            // construction.
            _grandeursPhysiquesActuelles = new GrandeursPhysiques(_database);

            _informationsCampagne = new InformationsCampagne(_database.AcqDateTime, _chunkInfo.IDENT_);

            AssocierPaletteVideo();

            // Loads the first image chunk, located at the end of the header.
            ParserImagesVideoUnique(_headerSize);
            
        }

        /// <summary>
        /// Permet d'associer les parametres de palette selon les parametres et les donnees de la video
        /// </summary>
        private void AssocierPaletteVideo() {
            // Called during parsing, before CalculerMinMaxTabs, so both values are still 0 here.
            // The opacity and white colour set here are kept, while the bounds are replaced by the
            // constructor.
            _paletteInformations.isothermeMax = _tempMaxVideo;
            _paletteInformations.isothermeMin = _tempMinVideo;
            _paletteInformations.isothermeColor = new Couleur()
            {
                A = Colors.White.A,
                R = Colors.White.R,
                G = Colors.White.G,
                B = Colors.White.B
            };
            _paletteInformations.isothermeOpacity = byte.MaxValue;
            // Starts with the palette type stored in the file's data block.
            ChangerPaletteVideo(_database.DispPaletteType);
        }

        /// <summary>
        /// Permet de changer la palette affiche dans le Reader
        /// </summary>
        /// <param name="palette">la palette selectionne</param>
        public void ChangerPaletteVideo(e_Palette palette) {
            this._paletteInformations.paletteCouleur = palette;
            // Resolves the colour table for the chosen palette so image rendering uses the new
            // colours.
            this._paletteInformations.paletteUtilise = _paletteInformations.palettes.GetCouleursFromPalette(palette);
        }

        /// <summary>
        /// Permet de recuperer le chunck image a une postion precise
        /// </summary>
        /// <param name="offset">la position a laquelle il faut se positionner pour recuperer la prochaine image</param>
        public void ParserImagesVideoUnique(long offset) {
            // Replaces the current image object with one read at offset. The fields passed by ref
            // let it share this object's stream, data block, palette settings and adjustment
            // bounds.
            this._imagesVideoIR = new ImageVideoIR(offset, ref _fsVideo, _imageSize, ref _database, ref _paletteInformations, ref _ajustementMin, ref _ajustementMax);
            GC.Collect();
        }

        /// <summary>
        /// Reads the 4-byte frame number stored at the start of an image chunk.
        /// </summary>
        public int ParserNumImage(FileStream fs, long offset) {
            return LectureFichier.ValeurChamp(LectureFichier.getByteTabFromFileStream(fs, 4, offset), 0, 4, true);
        }

        public static bool IsVideoIRFile(Uri uri) {
            ASCIIEncoding ascii = new ASCIIEncoding();
            
            // The extension is lower-cased before comparing, so ".VID" is also accepted. Any other
            // extension returns false without opening the file.
            if (Path.GetExtension(uri.LocalPath).ToLower() == ".vid") {
                FileStream fs = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read);
                
                // The file must begin with the six ASCII characters ".IRVID".
                string format = ascii.GetString(LectureFichier.getByteTabFromFileStream(fs, 6, 0), 0, 6);
                fs.Close();
                if (format.Equals(".IRVID")) return true;
            }

            return false;
        }

        /// <summary>
        /// For each chunk, the two ints at offsets 108 and 112 are used as indices into a float
        /// table that starts ImageVideoIR.HEADER_SIZE bytes into the chunk. The floats at 4 × index
        /// give that chunk's minimum and maximum. For example, an index of 5 reads the float 20
        /// bytes past the table start.
        /// </summary>
        public void CalculerMinMaxTabs() {
            long posNumImageInit = _headerSize + 108;
            long posNumImageFin = _headerSize + 112;
            long posTabFloatFin = _fsVideo.Length - 1;
            long startPosTabFloats = _headerSize + ImageVideoIR.HEADER_SIZE;

            int num;
            int maxNum;

            int i = 0;

            var tabTemp = LectureFichier.getByteTabFromFileStream(_fsVideo, 4, posNumImageInit);
            num = LectureFichier.ValeurChamp(tabTemp, 0, 4, true);

            tabTemp = LectureFichier.getByteTabFromFileStream(_fsVideo, 4, posNumImageFin);
            maxNum = LectureFichier.ValeurChamp(tabTemp, 0, 4, true);

            // The first chunk initialises the range directly, so the loop below only widens it.
            tabTemp = LectureFichier.getByteTabFromFileStream(_fsVideo, 4, (4 * num) + startPosTabFloats);
            float tempMin = LectureFichier.ValeurChampFloat(tabTemp, 0, 4, true);

            tabTemp = LectureFichier.getByteTabFromFileStream(_fsVideo, 4, (4 * maxNum) + startPosTabFloats);
            float tempMax = LectureFichier.ValeurChampFloat(tabTemp, 0, 4, true);

            _tempMinVideo = tempMin;
            _tempMaxVideo = tempMax;

            posNumImageInit += _imageSize;
            posNumImageFin += _imageSize;

            startPosTabFloats += _imageSize;
            i++;

            // Stops at the capped image count, or when the next float table would start at or past
            // the last byte of the file.
            while (posTabFloatFin > startPosTabFloats && i < _imageNb) {
                tabTemp = LectureFichier.getByteTabFromFileStream(_fsVideo, 4, posNumImageInit);
                num = LectureFichier.ValeurChamp(tabTemp, 0, 4, true);

                tabTemp = LectureFichier.getByteTabFromFileStream(_fsVideo, 4, posNumImageFin);
                maxNum = LectureFichier.ValeurChamp(tabTemp, 0, 4, true);

                tabTemp = LectureFichier.getByteTabFromFileStream(_fsVideo, 4, (4 * num) + startPosTabFloats);
                tempMin = LectureFichier.ValeurChampFloat(tabTemp, 0, 4, true);

                tabTemp = LectureFichier.getByteTabFromFileStream(_fsVideo, 4, (4 * maxNum) + startPosTabFloats);
                tempMax = LectureFichier.ValeurChampFloat(tabTemp, 0, 4, true);

                if (tempMax > _tempMaxVideo) {
                    _tempMaxVideo = tempMax;
                }

                if (tempMin < _tempMinVideo) {
                    _tempMinVideo = tempMin;
                }

                posNumImageInit += _imageSize;
                posNumImageFin += _imageSize;

                startPosTabFloats += _imageSize;
                i++;
            }
        }

        /// <summary>
        /// Walks the frame number at the start of each chunk. For a jump larger than 1, it repeats
        /// the current chunk index once per missing number. For example, frame numbers 10, 11, 14
        /// give [0, 1, 2, 2, 2].
        /// </summary>
        private void RemplirTableauNumImgToPick() {
            List<int> lNumImgToPick = new List<int>();

            int numImage, tmpNumImage, nbImgToFill;
            int tmpNumImgToPick = 0;

            long posEnd = _headerSize;
            long fileSize = _fsVideo.Length - 1;

            // Chunk 0 always occupies frame position 0; its frame number becomes the reference for
            // the first comparison.
            lNumImgToPick.Add(0);
            numImage = ParserNumImage(_fsVideo, posEnd);
            tmpNumImgToPick++;
            posEnd += _imageSize;

            while (fileSize > posEnd && tmpNumImgToPick < _imageNb) {
               
                tmpNumImage = ParserNumImage(_fsVideo, posEnd);

                // A repeated frame number, or one lower than the previous, gives a fill count of
                // zero or less. Such a chunk is added once with no filler.
                if (tmpNumImage != (numImage + 1) && tmpNumImage != numImage) {
                    nbImgToFill = tmpNumImage - numImage - 1;
                    for (int j = 0; j < nbImgToFill; j++) {
                        lNumImgToPick.Add(tmpNumImgToPick);
                    }
                }

                lNumImgToPick.Add(tmpNumImgToPick);
                numImage = tmpNumImage;
                posEnd += _imageSize;
                tmpNumImgToPick++;
            }

            _numImgToPick = lNumImgToPick.ToArray();
        }

        /// <summary>
        /// Runs only when both adjustments are non-zero and the video range is not empty. It
        /// expresses each bound as a fraction of the range and maps it back. For example, with a
        /// range of 20 to 120, an adjustment of 100 gives 0.8, which maps back to 100. Otherwise
        /// the bounds reset to the full range.
        /// </summary>
        public void CalculerStatImageIR() {
            float ajMax = 0;
            float ajMin = 0;
            bool first = false;
            if (_ajustementMax != 0 && _ajustementMin != 0 && _tempMaxVideo != _tempMinVideo) {
                ajMax = (_ajustementMax - TempMinVideo) / (_tempMaxVideo - TempMinVideo);
                ajMin = (_ajustementMin - TempMinVideo) / (_tempMaxVideo - TempMinVideo);
                first = true;
            }
            
            if (first) {
                _ajustementMin = ajMin * (_tempMaxVideo - _tempMinVideo) + _tempMinVideo;
                _ajustementMax = ajMax * (_tempMaxVideo - _tempMinVideo) + _tempMinVideo;
            } else {
                _ajustementMin = _tempMinVideo;
                _ajustementMax = _tempMaxVideo;
            }
        }

        /// <summary>
        /// Looks for a sibling file with the same name and a .wav extension. For example, clip.vid
        /// checks for clip.wav in the same folder.
        /// </summary>
        public static bool VideoIRFileHasWaveFile(Uri uri) {
            string thePath = uri.LocalPath.Substring(0, uri.LocalPath.Length - Path.GetExtension(uri.LocalPath).Length);
            thePath = thePath + ".wav";

            if (File.Exists(thePath)) {
                return true;
            }
            return false;
        }

    }

}
