using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WeldaTix.Model.Images;
using WeldaTix.Model.Video.Chunk;
using Point = System.Drawing.Point;

namespace WeldaTix.Model.Streaming
{
    /// <summary>
    /// One streamed thermal frame: a 128-byte header, then pixel data decoded by the native library
    /// into a 240 x 320 float array. Building it also computes min, max and mean, and can take the
    /// palette bounds from the stream. CalculerBitmapLive renders the frame.
    /// </summary>
    internal class ImageStreamingIR
    {
        ChunkHeaderImg _headerImg;
        /// <summary>
        /// The header is read from offset 0, and the pixel data starts exactly this many bytes in.
        /// It matches the 128 bytes that ChunkHeaderImg walks through.
        /// </summary>
        public const int HEADER_SIZE = 128;
        /// <summary>
        /// Static, so shared by every instance. Each construction overwrites them, and this happens
        /// before the size check, so even a rejected frame changes them.
        /// </summary>
        static int _height;
        static int _width;
        private float[,] _temperaturesAffiches;
        private float[,] _donnees;
        private float _tempMin, _tempMax;
        private Point _tempMinPoint, _tempMaxPoint;
        private float _tempMoy;
        private float _ajustementMax;
        private float _ajustementMin;

        /// <summary>
        /// Calcul les données nécéssaire à l'affichage des informations concernant les tempétatures dans une thermographie venant du fichier Jpg.
        /// </summary>
        /// <param name="width">Correspond à la largeur de la thermographie</param>
        /// <param name="height">Correspond à la hauteur de la thermographie</param>
        /// <param name="ajustementMin">Correspond à la borne inférieure des températures minimum, maximum et moyenne de la thermographie. Utilisé pour le réglage de la palette</param>
        /// <param name="ajustementMax">Correspond à la borne supérieure des températures minimum, maximum et moyenne de la thermographie. Utilisé pour le réglage de la palette</param>
        /// <param name="acqMinId">Correspond aux id des pixels qui indique où sont situées les températures minimales dans la thermographie</param>
        /// <param name="acqMaxId">Correspond aux id des pixels qui indique où sont situées les températures maximales dans la thermographie</param>
        /// <param name="temperatures">Tableau contenant toutes les températures en °C de la thermographie</param>
        /// <param name="tempMin">Correspond à la température minimum de la thermographie</param>
        /// <param name="tempMax">Correspond à la température maximum de la thermographie</param>
        /// <param name="tempMoy">Correspond à la température moyenne de la thermographie. Moyenne arithmétique</param>
        /// <param name="minX">Point minimum X sur l'écran du curseur minimum</param>
        /// <param name="minY">Point minimum Y sur l'écran du curseur minimum</param>
        /// <param name="maxX">Point maximum X sur l'écran du curseur maximum</param>
        /// <param name="maxY">Point maximum Y sur l'écran du curseur maximum</param>
        [DllImport(@"CamReport_ImageVideoIRLib_x86.dll", EntryPoint = "CalculerStatImageIR")]
        public static extern void CalculerStatImageIR(int width, int height, ref float ajustementMin, ref float ajustementMax, int acqMinId, int acqMaxId, float[,] temperatures, ref float tempMin, ref float tempMax, ref float tempMoy, ref int minX, ref int minY, ref int maxX, ref int maxY);

        /// <summary>
        /// Remplie un tableau contenant les valeurs en °C de la thermographie
        /// </summary>
        /// <param name="donnees">Tableau de valeurs vierge</param>
        /// <param name="tab">tableau venant du fichier Jpg</param>
        /// <param name="height">Hauteur en pixel de la thermographie</param>
        /// <param name="width">Largeur en pixel de la thermographie</param>
        /// <param name="offset">décalage à regarder dans le tableau "tab"</param>
        /// <param name="limitChunk">Taille de la thermographie en pixel (hauteur * largeur)</param>
        [DllImport(@"CamReport_ImageVideoIRLib_x86.dll", EntryPoint = "TbPixels")]
        public static extern void TbPixels(float[,] donnees, byte[] tab, int height, int width, int offset, int limitChunk);
        
  
        public ChunkHeaderImg HeaderImg
        {
            get { return _headerImg; }
        }      
        public float[,] TemperaturesAffiches
        {
            get { return _temperaturesAffiches; }
        }
        public float TempMin
        {
            get { return _tempMin; }
        }
        public float TempMax
        {
            get { return _tempMax; }
        }
        public int Height
        {
            get { return _height; }
        }
        public int Width
        {
            get { return _width; }
        }
        public Point TempMaxPoint
        {
            get { return _tempMaxPoint; }
        }
        public Point TempMinPoint
        {
            get { return _tempMinPoint; }
        }
        public float TempMoy
        {
            get { return _tempMoy; }
        }

        public float AjustementMax
        {
            set { _ajustementMax = value; }
            get { return _ajustementMax; }
        }

        public float AjustementMin
        {
            set { _ajustementMin = value; }
            get { return _ajustementMin; }
        }

        /// <summary>
        /// Upper palette bound, capped at the measured maximum. With an adjustment of 80 and a max
        /// of 65.2, the palette tops out at 65.2.
        /// </summary>
        public float BorneSupPalette
        {
            get { return Math.Min(_ajustementMax, _tempMax); }
        }
        /// <summary>
        /// Lower palette bound, raised to at least the measured minimum. With an adjustment of 10
        /// and a min of 18.5, the palette starts at 18.5.
        /// </summary>
        public float BorneInfPalette
        {
            get { return Math.Max(_ajustementMin, _tempMin); }
        }
        public float[,] Donnees
        {
            get { return _donnees; }
        }

        /// <summary>
        /// Permet de créer un image issue du Streaming venant de la caméra avec toutes les données afférante ( "Header" + "data" + "chunk")
        /// </summary>
        /// <param name="data">Tableau venant du flux streaming contenant une image</param>
        /// <param name="chunkDataStreaming">data venant du flux streaming contenant les paramètres de la caméra</param>
        /// <param name="paletteInfo">information sur les paramètres de la palette</param>
        /// <exception cref="Exception">Levée lorsque la taille de l'image(height*width) n'est pas égal à 320*240</exception>
        public ImageStreamingIR(byte[] data, ref ChunkDataVideo chunkDataStreaming, ref PaletteInfo paletteInfo)
        {
            // The header must be parsed first, because the dimensions checked below come from it.
            this._headerImg = new ChunkHeaderImg(data, 0, HEADER_SIZE);
            _height = _headerImg.NbLine;
            _width = _headerImg.NbCol;

            // Only 320 x 240 frames are accepted. Anything else throws before any pixel buffer is
            // allocated.
            if (_height != 240 || _width != 320)
            {
                throw new Exception("Image incohérente");
            }
           
            // Indexed [row, column], that is [height, width]. TbPixels fills it from data starting
            // at HEADER_SIZE, with the whole buffer length as the limit.
            this._donnees = new float[_height, _width];
            TbPixels(_donnees, data, _height, _width, HEADER_SIZE, data.Length);
            
            // The order inside matters. The display copy and the native statistics come first. The
            // streamed palette lock runs last, so it can override the adjustment bounds the native
            // call left.
            RemplirImageStreamingIR(ref chunkDataStreaming, ref paletteInfo);
        }

        /// <summary>
        /// Fonction permettant de remplir toutes les données caractéristiques de l'image issues du streaming caméra.
        /// </summary>
        /// <param name="chunkDataStreaming">Données venant du flux streaming concernant les paramètres de la caméra ainsi que son état actuel</param>
        /// <param name="paletteInfo">Informations associées aux paramètres utilisateur de la palette</param>
        private void RemplirImageStreamingIR(ref ChunkDataVideo chunkDataStreaming, ref PaletteInfo paletteInfo)
        {           
            CalculTemperaturesAffiche();
            RemplirStatImageIR();
            AffichageAjustement(ref chunkDataStreaming);
        }

        /// <summary>
        /// Calcul les valeurs de températures à afficher sur l'image
        /// </summary>
        public void CalculTemperaturesAffiche()
        {            
            // This is a separate array of the same shape, so later changes to _donnees do not
            // reach it. Array.Copy walks both 2-D arrays in row-major order, so the element count
            // equals width * height.
            this._temperaturesAffiches = new float[_height, _width];
            Array.Copy(_donnees, _temperaturesAffiches, _donnees.Length);            
        }

        /// <summary>
        /// Fonction permettant d'appeler la fonction C++ de calcul des Min/Max/Moy contenu dans le .dll
        /// </summary>
        public void RemplirStatImageIR()
        {
            // The native call returns the cursor positions through these ints. They are then
            // written into the Point fields; since those are fields and not properties, the struct
            // members are set in place.
            int minX = 0;
            int minY = 0;
            int maxX = 0;
            int maxY = 0;
            // The adjustment bounds are passed by ref, so the native code may change them. Note
            // that width comes before height here, while TbPixels takes height first.
            CalculerStatImageIR(_width, _height, ref _ajustementMin, ref _ajustementMax, _headerImg.AcqMinId, _headerImg.AcqMaxId, _donnees, ref _tempMin, ref _tempMax, ref _tempMoy, ref minX, ref minY, ref maxX, ref maxY);
            _tempMinPoint.X = minX;
            _tempMinPoint.Y = minY;
            _tempMaxPoint.X = maxX;
            _tempMaxPoint.Y = maxY;
        }

        /// <summary>
        /// Fonction permettant de savoir si les conditions pour ne pas ajuster min/max sont vrais. Si les conditions ( températures evoyées en débordent pas les ajustements) sont vrai alors on modifie l'image pour modifier les bornes de la palette
        /// </summary>
        /// <param name="chunkDataStreaming">data venant du flux streaming</param>
        private void AffichageAjustement(ref ChunkDataVideo chunkDataStreaming)
        {
            // The streamed bounds replace the adjustment only when the lock byte equals 1 (the
            // code 1, not the character '1'), min < max, and both lie within the measured range.
            // For a frame spanning 20 to 60, a lock of 25..50 is applied; 15..50 or 50..50 is
            // ignored.
            if (chunkDataStreaming.DispPaletteLock == 1 &&
                    chunkDataStreaming.DispPaletteMin >= _tempMin
                    && chunkDataStreaming.DispPaletteMin < chunkDataStreaming.DispPaletteMax
                    && chunkDataStreaming.DispPaletteMax <= _tempMax
                    )
            {
                _ajustementMin = chunkDataStreaming.DispPaletteMin;
                _ajustementMax = chunkDataStreaming.DispPaletteMax;
            }
        }
        
        /// <summary>
        /// Fonction permettant de créer un byte[] pour y associer un dessin, les couleurs de palette, les plage d'isotherme pour la génération en bitmap.
        /// </summary>
        /// <param name="paletteInfo">Information sur les paramètres de palette (Palette, Opacité, Couleur Isotherme et Min et Max isotherme) utilisés pour l'affichage</param>
        /// <returns>Retourne la thermographie générée en bitmap</returns>
        public BitmapSource CalculerBitmapLive(PaletteInfo paletteInfo )        
        {
            // Three bytes per pixel; this must agree with the stride below and with how
            // couleurImage fills the buffer.
            PixelFormat pixelFormat = PixelFormats.Rgb24;
            // Row stride in bytes. 3w + (w mod 4) is always a multiple of 4: for w = 320 it is 960
            // + 0 = 960, and for w = 321 it is 963 + 1 = 964.
            int tabSize = _width * 3 + _width % 4;

            // For 320 x 240 this is 960 * 240 = 230400 bytes.
            byte[] pixels = new byte[tabSize * _height];

            float maxBornePalette;
            float minBornePalette;

            // Both pairs hold the same values, so couleurImage receives the palette bounds twice.
            maxBornePalette = BorneSupPalette;
            minBornePalette = BorneInfPalette;

            // Colours are computed from the raw _donnees, passed by ref, into pixels. The same
            // tabSize must be used here as the stride given to BitmapSource.Create.
            paletteInfo.palettes.couleurImage(_width, _height, tabSize, ref _donnees, ref pixels, BorneInfPalette,
                BorneSupPalette, minBornePalette, maxBornePalette, paletteInfo.isothermeMin, paletteInfo.isothermeMax,
                paletteInfo.isothermeOpacity, paletteInfo.isothermeColor, paletteInfo.paletteUtilise);

            // The stride passed here must equal the one used to fill pixels, or rows come out
            // sheared. The bitmap is declared at 64 DPI.
            BitmapSource bitmapImageTG = BitmapSource.Create(_width, _height, 64, 64, pixelFormat, null, pixels,
                tabSize);
            
            // Freezing makes the bitmap immutable, so it can be used from a thread other than the
            // one that created it.
            bitmapImageTG.Freeze();

            return bitmapImageTG;
        }
    }
}
