/*
 * Decodes one infrared video frame from a file region into a grid of float values, computes its
 * statistics and renders it as an RGB bitmap. The constructor reads the frame bytes, parses the
 * header, checks the dimensions against the buffer, and has a native routine fill the value grid.
 * It then copies the grid, gets min, max, mean and their positions from native code, and may
 * narrow the caller's adjustment range to the video's locked palette bounds. CalculerBitmapPreview
 * works without an instance: it reads only the file's first frame and falls back to a bundled icon
 * on any failure.
 */
namespace WeldaTix.Model.Video {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using WeldaTix.Model.Video.Chunk;
    using WeldaTix.Model;

    class ImageVideoIR {

        public const int HEADER_SIZE = 128;

        /// <summary>
        /// Statistics results come back only through the ref parameters; RemplirStatImageIR stores
        /// them in the fields and the two points.
        /// </summary>
        [DllImport("CamReport_ImageVideoIRLib_x86.dll", EntryPoint = "CalculerStatImageIR")]
        public static extern void CalculerStatImageIR(int width, int height, ref float ajustementMin, ref float ajustementMax, int acqMinId, int acqMaxId, float[,] temperatures, ref float tempMin, ref float tempMax, ref float tempMoy, ref int minX, ref int minY, ref int maxX, ref int maxY);

        /// <summary>
        /// Fills the height×width grid from the byte buffer, starting at the given offset, with the
        /// buffer length as the limit.
        /// </summary>
        [DllImport("CamReport_ImageVideoIRLib_x86.dll", EntryPoint = "TbPixels")]
        public static extern void TbPixels(float[,] donnees, byte[] tab, int height, int width, int offset, int limitChunk);

        #region Properties

        // Elements StruVideo_RT_Header_Img :

        public ChunkHeaderImg HeaderImg => _headerImg;

        public int Height => _headerImg.NbLine;

        public int Width => _headerImg.NbCol;
        
        // Elements StruVideo_Img_RT :

        public float[,] TemperaturesAffiches => _temperaturesAffiches;

        public float TempMin => _tempMin;

        public float TempMax => _tempMax;

        public float TempMoy => _tempMoy;
        
        public Point TempMaxPoint => _tempMaxPoint;

        public Point TempMinPoint => _tempMinPoint;

        public float[,] Donnees => _donnees;

        #endregion

        #region Attributs

        // Elements StruVideo_RT_Header_Img :
        private ChunkHeaderImg _headerImg;

        /// <summary>
        /// Stays -1 until the constructor stores the frame's file offset.
        /// </summary>
        private long _startImgInFile = -1;
        
        // Elements StruVideo_Img_RT :

        private float[,] _temperaturesAffiches;

        private float[,] _donnees;

        private float _tempMin;

        private float _tempMax;

        private float _tempMoy;

        private Point _tempMinPoint;

        private Point _tempMaxPoint;

        #endregion

        #region Constructeurs

        public ImageVideoIR(long startImgInFile, ref FileStream fs, int imageVideoIRSize, ref ChunkDataVideo chunkDataVideo, ref PaletteInfo paletteInfo, ref float ajustementMin, ref float ajustementMax) {
            _startImgInFile = startImgInFile;
            byte[] buffer = WeldaTix.Model.LectureFichier.getByteTabFromFileStream(fs, imageVideoIRSize, _startImgInFile);

            // The header occupies the first HEADER_SIZE bytes, and the pixel data follows it,
            // which is why TbPixels starts at that offset.
            _headerImg = new ChunkHeaderImg(buffer, 0, HEADER_SIZE);
            int height = _headerImg.NbLine;
            int width = _headerImg.NbCol;
            // The check comes before allocation, so a corrupt header throws InvalidDataException
            // instead of allocating a huge array or reading past the buffer.
            VerifierDimensions(height, width, buffer.Length);

            _donnees = new float[height, width];
            TbPixels(_donnees, buffer, height, width, HEADER_SIZE, buffer.Length);

            RemplirImageVideoIR(ref chunkDataVideo, ref paletteInfo, ref ajustementMin, ref ajustementMax);           
        }

        #endregion

        #region Methodes

        private static void VerifierDimensions(int height, int width, int tailleBuffer) {
            // The product is computed as long so that large dimensions cannot overflow int.
            // Example: 480×640 needs 128 + 307200×4 = 1228928 bytes or more. Zero dimensions pass
            // the check.
            if (height < 0 || width < 0 || HEADER_SIZE + (long)height * width * sizeof(float) > tailleBuffer) {
                throw new InvalidDataException("Dimensions d'image incohérentes avec la taille des données.");
            }
        }

        private void RemplirImageVideoIR(ref ChunkDataVideo chunkDataVideo, ref PaletteInfo paletteInfo, ref float ajustementMin, ref float ajustementMax) {


            // The order matters: the statistics read _temperaturesAffiches, and VerifierAjustement
            // compares against the _tempMin and _tempMax that those statistics produce.
            CalculTemperaturesAffiche();
            RemplirStatImageIR(ajustementMin, ajustementMax);
            VerifierAjustement(ref chunkDataVideo, ref ajustementMin, ref ajustementMax);
        }

        public void CalculTemperaturesAffiche() {
            _temperaturesAffiches = new float[Height, Width];
            // Array.Copy copies a multidimensional array element by element in row-major order, so
            // the displayed grid is separate from _donnees.
            Array.Copy(_donnees, _temperaturesAffiches, _donnees.Length);
        }

        public void RemplirStatImageIR(float ajustementMin, float ajustementMax) {
            int minX = 0;
            int minY = 0;
            int maxX = 0;
            int maxY = 0;
            
            // The adjustment arguments are local copies here, so any change the native call makes
            // to them never reaches the caller.
            CalculerStatImageIR(Width, Height, ref ajustementMin, ref ajustementMax, _headerImg.AcqMinId, _headerImg.AcqMaxId, _temperaturesAffiches, ref _tempMin, ref _tempMax, ref _tempMoy, ref minX, ref minY, ref maxX, ref maxY);

            // The points are structs held in fields, so setting X and Y changes the stored values
            // in place.
            _tempMinPoint.X = minX;
            _tempMinPoint.Y = minY;
            _tempMaxPoint.X = maxX;
            _tempMaxPoint.Y = maxY;
        }

        private void VerifierAjustement(ref ChunkDataVideo chunkDataVideo, ref float ajustementMin, ref float ajustementMax) {
            // The caller's range is replaced only when the palette is locked and min < max lies
            // inside the frame range. Example: with a frame range of 20–80, a palette of 30–60 is
            // applied, while 10–60 leaves the range unchanged.
            if (chunkDataVideo.DispPaletteLock == 1 && chunkDataVideo.DispPaletteMin >= _tempMin && chunkDataVideo.DispPaletteMin < chunkDataVideo.DispPaletteMax && chunkDataVideo.DispPaletteMax <= _tempMax) {
                ajustementMin = chunkDataVideo.DispPaletteMin;
                ajustementMax = chunkDataVideo.DispPaletteMax;
            }
        }


        public BitmapSource CalculerBitmapLive(PaletteInfo paletteInfo, float tempMinVideo, float tempMaxVideo, float ajustementMin, float ajustementMax) {
            int height = Height;
            int width = Width;
            PixelFormat format = PixelFormats.Rgb24;
            int stride = (width * 3) + (width % 4);
            byte[] tout = new byte[stride * height];
            // The coloured range is the overlap of the adjustment range and the video range.
            // Example: adjustment 10–90 and video 20–80 give 20–80.
            float bornesup = Math.Min(ajustementMax, tempMaxVideo);
            float borneinf = Math.Max(ajustementMin, tempMinVideo);
            // Colours come from _donnees, not from _temperaturesAffiches.
            paletteInfo.palettes.couleurImage(width, height, stride, ref _donnees, ref tout, _tempMin, _tempMax, borneinf, bornesup, paletteInfo.isothermeMin, paletteInfo.isothermeMax, paletteInfo.isothermeOpacity, paletteInfo.isothermeColor, paletteInfo.paletteUtilise);
            return BitmapSource.Create(width, height, 96, 96, format, null, tout, stride);
        }

        public static void CalculerBitmapPreview(Uri uri,PaletteInfo paletteInfo, out BitmapSource bs) {
            FileStream fs = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read);
            try { 
                //Premiere image :
                byte[] tabtaille = LectureFichier.getByteTabFromFileStream(fs, 8, 12);
                int debutImage = 20 + LectureFichier.ValeurChamp(tabtaille, 0, 4, true) + VideoIR.ChunkInfoSize;
                int tailleImage = LectureFichier.ValeurChamp(tabtaille, 4, 4, true);
                byte[] buffer = LectureFichier.getByteTabFromFileStream(fs, tailleImage, debutImage);
                int haut = LectureFichier.ValeurChamp(buffer, 4, 2, true);
                int larg = LectureFichier.ValeurChamp(buffer, 6, 2, true);
                VerifierDimensions(haut, larg, buffer.Length);
                float[,] donnees = new float[haut, larg];
                TbPixels(donnees, buffer, haut, larg, HEADER_SIZE, buffer.Length);
                //Calcul des valeurs min et max:
                int indexMin = LectureFichier.ValeurChamp(buffer, 108, 4, true);
                int indexMax = LectureFichier.ValeurChamp(buffer, 112, 4, true);
                int colonneMin = indexMin % larg;
                int colonneMax = indexMax % larg;
                // Converts a linear index to row and column. Example: width 640 and index 1300
                // give column 20 and row 2. A width of 0 or an out-of-range index throws, which
                // leads to the fallback.
                float pixelMin = (donnees[(indexMin - colonneMin) / larg, colonneMin]);
                float pixelMax = (donnees[(indexMax - colonneMax) / larg, colonneMax]);
                //Calcul Bitmap
                int stride = (larg * 3) + (larg % 4);
                byte[] tout = new byte[stride * haut];
                // The preview uses the frame's own min and max both as the palette range and as
                // the adjustment bounds.
                paletteInfo.palettes.couleurImage(larg, haut, stride, ref donnees, ref tout, pixelMin, pixelMax, pixelMin, pixelMax, paletteInfo.isothermeMin, paletteInfo.isothermeMax, paletteInfo.isothermeOpacity, paletteInfo.isothermeColor, paletteInfo.paletteUtilise);
                PixelFormat format = PixelFormats.Rgb24;
                bs = BitmapSource.Create(larg, haut, 96, 96, format, null, tout, stride);
                fs.Close();
            } catch (Exception) {
                fs.Close();
                bs = new BitmapImage(new Uri("pack://application:,,,/CamReport;component/Ressources/Icones/video_logo.jpg"));
            }

        }

        #endregion
    }

}
