/*
 * Maps temperatures to colours through palette lookup tables of 2000 entries, each held in a
 * Couleur[] array. It optionally blends an isotherme colour over temperatures inside a band.
 * CouleurTemperaturePalette computes one pixel colour. couleurImage and GetPalette choose between
 * isotherme and plain fill helpers, and GetPalette wraps the result in a one-pixel-wide vertical
 * bitmap. InitialiserColorList builds a lookup table from a palette image, one row per entry.
 * Small converters translate colours between WPF, OxyPlot and Couleur.
 */
using OxyPlot;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Colors = System.Windows.Media.Colors;
using Color = System.Windows.Media.Color;
using System.Windows.Media.TextFormatting;
using WeldaTix.Model.Images;


namespace WeldaTix.Model.Images
{
    partial class Palette
    {
        /// <summary>
        /// Number of entries in each palette table, and the height of the palette bitmaps. Index 0
        /// is the hot end and 1999 the cold end.
        /// </summary>
        static private int precision = 2000;

        ////---------- Calcul COULEUR d' UN PIXEL D'IMAGE EN FONCTION D' UNE TEMPERATURE (0 à 2000) en UTILISANT UNE PALETTE -------------
        public Couleur CouleurTemperaturePalette(float tempMin, float tempMax,float BorneInfPalette, float BorneSupPalette , float temp, e_Palette numeroPalette,
                                                float? isothermeMin, float? isothermeMax, byte? isothermeOpacity, Couleur isothermeColor)
        {
            // Starts fully transparent, so with no isotherme the blend below leaves only the
            // palette colour.
            Couleur color = new Couleur { A=0, R=0, G=0, B=0 };
            if ((isothermeMax != null) && (isothermeMin != null) && (isothermeOpacity != null))  //affichage isotherme
            {
                // The band test uses the temperature before it is clamped, so a value outside
                // tempMin..tempMax can still be tinted.
                if ((temp <= isothermeMax) && (temp >= isothermeMin) && (isothermeOpacity >= 0) && (isothermeOpacity <= 255))
                {
                    color = isothermeColor;
                    color.A = (byte)isothermeOpacity;
                }
            }

            temp = Math.Max(tempMin, temp);
            temp = Math.Min(tempMax, temp);

            int pos;

            // Bounds at or beyond the palette limits pin to either end. Otherwise the position is
            // scaled linearly. The last branch runs only when BorneInfPalette < temp <
            // BorneSupPalette, so its divisor is positive. For example, with bounds 20 and 120, a
            // temperature of 45 gives (25 * 2000) / 100 = 500.
            if (temp <= tempMax && temp >= BorneSupPalette) pos = precision;
            else if (temp >= tempMin && temp <= BorneInfPalette) pos = 0;
            else pos = (int)((temp - BorneInfPalette) * precision / (BorneSupPalette - BorneInfPalette));

            Couleur couleurReference;
            // Inverted so hot values index the start of the table. 500 becomes 1500, and 0 becomes
            // 2000, which is pulled back to 1999 to stay in range.
            pos = precision - pos;
            if (pos == precision) pos--;
            switch (numeroPalette)
            {
                case e_Palette.PALETTE_BLACK: couleurReference = paletteNoirEtBlancColorList[pos]; break;
                case e_Palette.PALETTE_BLACKFUSION: couleurReference = paletteNoirEtBlancFusionColorList[pos]; break;
                case e_Palette.PALETTE_HOT_AND_COLD: couleurReference = paletteHotAndColdColorList[pos]; break;
                case e_Palette.PALETTE_RAINBOW: couleurReference = paletteArcEnCielColorList[pos]; break;
                case e_Palette.PALETTE_RAINBOW2: couleurReference = paletteRainbow2List[pos]; break;
                case e_Palette.PALETTE_RAINBOW3: couleurReference = paletteRainbow3List[pos]; break;
                case e_Palette.PALETTE_FIRE: couleurReference = paletteFireList[pos];break;
                default: couleurReference = paletteAcierColorList[pos]; break;
            }

            // Weighted mix where + binds before >>, so the whole sum is divided by 256. For
            // example, with alpha 128, reference red 200 and isotherme red 0, the result is (200 *
            // 127) >> 8 = 99.
            int opacityInverse = 255 - color.A;
            byte r = (byte)((couleurReference.R * opacityInverse) + (color.R * color.A) >> 8);
            byte g = (byte)((couleurReference.G * opacityInverse) + (color.G * color.A) >> 8);
            byte b = (byte)((couleurReference.B * opacityInverse) + (color.B * color.A) >> 8);
            return new Couleur(){ A = 255, R=r, G=g, B=b };
        }

        /// <summary>
        /// The isotherme helper runs only when all three isotherme values are set. The byte range
        /// checks on the opacity always pass once it is non-null.
        /// </summary>
        public void couleurImage(int width, int height, int stride, ref float[,] temperatures, ref byte[] pixels,
                                                                 float tempMin, float tempMax, float borneInfPalette, float borneSupPalette,
                                                                float? isothermeMin, float? isothermeMax, byte? isothermeOpacity, Couleur isothermeColor, Couleur[] paletteCouleur)
        {
            if ((isothermeMax != null)
                && (isothermeMin != null)
                && (isothermeOpacity != null) && (isothermeOpacity >= 0) && (isothermeOpacity <= 255))                   //affichage isotherme
            {
                calculerCouleurImageAvecIsotherme(width, height, stride, temperatures, pixels, tempMin, tempMax, borneInfPalette, borneSupPalette, (float)isothermeMin, (float)isothermeMax, (byte)isothermeOpacity, isothermeColor, paletteCouleur);
            }
            else
            {
                calculerCouleurImage(width, height, stride, temperatures, pixels, tempMin, tempMax, borneInfPalette, borneSupPalette, paletteCouleur);
            }
        }


        //------------------------------------------------------------------------------------------------------------------------

        public static unsafe BitmapSource CreateBitmap(int width, int height, double dpi, Action<DrawingContext> render)
        {
            //- preparing the data ---------------------------
            BitmapSource img = null;

            //- using RenderTargetBitmap to render it -----------
            var v = new DrawingVisual();
            // The using closes the DrawingContext before Render, because a DrawingVisual's content
            // is committed only when its context is closed.
            using (var dc = v.RenderOpen()) render(dc);
            var rb = new System.Windows.Media.Imaging.RenderTargetBitmap(width, height, dpi, dpi, PixelFormats.Default);
            rb.Render(v);
            img = rb;

            return img;
        }

        ////---------- Affiche une echelle de couleur d'une palette avec bande isotherme et valeur max et min d'une image-------------
        public BitmapSource GetPalette(e_Palette numeroPalette, float tempMin, float tempMax, float borneInfPalette, float borneSupPalette,
                                       float? isothermeMin, float? isothermeMax, byte? isothermeOpacity, Couleur isothermeColor)
        {
            // Looks up the table for the palette number and delegates to the Couleur[] overload.
            return GetPalette(GetCouleursFromPalette(numeroPalette), tempMin, tempMax, borneInfPalette, borneSupPalette,
                                      isothermeMin, isothermeMax, isothermeOpacity, isothermeColor);
        }

        /// <summary>
        /// Takes tempMax before tempMin, unlike the other overloads, and passes them on in the
        /// right order.
        /// </summary>
        public BitmapSource GetPalette(PaletteInfo paletteInfo, float tempMax, float tempMin, float borneInfPalette, float borneSupPalette)
        {
            return GetPalette(paletteInfo.paletteUtilise, tempMin, tempMax, borneInfPalette, borneSupPalette,
                              paletteInfo.isothermeMin, paletteInfo.isothermeMax, paletteInfo.isothermeOpacity, paletteInfo.isothermeColor);
        }

        /// <summary>
        /// Uses the temperature range itself as the palette bounds.
        /// </summary>
        public BitmapSource GetPalette(PaletteInfo paletteInfo, float tempMax, float tempMin)
        {
            return GetPalette(paletteInfo.paletteUtilise, tempMin, tempMax, tempMin, tempMax,
                              paletteInfo.isothermeMin, paletteInfo.isothermeMax, paletteInfo.isothermeOpacity, paletteInfo.isothermeColor);
        }

        /// <summary>
        /// Builds a 1 x 2000 Rgb24 strip with one row per table entry.
        /// </summary>
        public BitmapSource GetPalette(Couleur[] paletteCouleur, float tempMin, float tempMax, float borneInfPalette, float borneSupPalette,
                                       float? isothermeMin, float? isothermeMax, byte? isothermeOpacity, Couleur isothermeColor)
        {
            PixelFormat format = PixelFormats.Rgb24;
            var width = 1;
            var height = precision;
            // For width 1 this gives 3 + 1 = 4 bytes per row, so the buffer is 8000 bytes.
            var stride = width * 3 + width % 4;

            byte[] pixelsColor = new byte[stride * height];

            // Unlike couleurImage, an opacity of exactly 0 takes the plain path here.
            if ((isothermeMax != null)
                && (isothermeMin != null)
                && (isothermeOpacity != null) && (isothermeOpacity > 0) && (isothermeOpacity <= 255))                   //affichage isotherme
            {
                calculerPaletteImageAvecIsotherme(width, height, stride, precision, pixelsColor, tempMin, tempMax, borneInfPalette, borneSupPalette, (float)isothermeMin, (float)isothermeMax, (byte)isothermeOpacity, isothermeColor, paletteCouleur);
            }
            else
            {
                calculerPaletteImage(width, height, stride, precision, pixelsColor, tempMin, tempMax, borneInfPalette, borneSupPalette, paletteCouleur);
            }

            BitmapSource img = BitmapSource.Create(width, height, 96, 96, format, null, pixelsColor, stride);
            return img;
        }

        /// <summary>
        /// Fixed range and bounds of -100 to 500 for both.
        /// </summary>
        public BitmapSource GetPalette( PaletteInfo paletteInfo)
        {
            return GetPalette(paletteInfo.paletteUtilise, -100, 500, -100, 500, 
                                        paletteInfo.isothermeMin, paletteInfo.isothermeMax, paletteInfo.isothermeOpacity, paletteInfo.isothermeColor);
        }


        ////---------- Affiche la liste des couleurs Pixels d'une palette en fonction du choix du numero de la palette-------------
        public Couleur[] GetCouleursFromPalette(e_Palette palette)
        {
            // Returns the shared table itself, not a copy, so changes made by a caller affect
            // every later lookup. The mapping matches the switch in CouleurTemperaturePalette.
            Couleur[] color;
            switch (palette)
            {
                case e_Palette.PALETTE_BLACK: color = paletteNoirEtBlancColorList; break;
                case e_Palette.PALETTE_BLACKFUSION: color = paletteNoirEtBlancFusionColorList; break;
                case e_Palette.PALETTE_HOT_AND_COLD: color = paletteHotAndColdColorList; break;
                case e_Palette.PALETTE_RAINBOW: color = paletteArcEnCielColorList; break;
                case e_Palette.PALETTE_RAINBOW2: color = paletteRainbow2List; break;
                case e_Palette.PALETTE_RAINBOW3: color = paletteRainbow3List; break;
                case e_Palette.PALETTE_FIRE: color = paletteFireList; break;
                default: color = paletteAcierColorList; break;
            }
            return color;
        }

        /////---------- Creer la liste des couleurs en fonction de l'image de palette-------------
        private void InitialiserColorList(ref BitmapSource palette, ref Couleur[] ColorList)
        {
            // Reads the single pixel of each of the first 2000 rows into a 4-byte buffer. The
            // palette must be at least 2000 rows tall and ColorList at least 2000 long, or
            // CopyPixels or the index throws.
            byte[] c = new byte[4];
            for (int i = 0; i < precision; i++)
            {
                palette.CopyPixels(new Int32Rect(0, i, 1, 1), c, 4, 0);
                // Bytes are taken as blue, green, red order, matching 32-bit BGRA pixel formats.
                // Alpha is forced to opaque.
                ColorList[i] = new Couleur { A = 255, R = c[2], G = c[1], B = c[0] };
            }
        }

        /// <summary>
        /// Copies the four channels unchanged between colour types.
        /// </summary>
        public static OxyColor ConvertColorToOxyColor(Color couleur)
        {
            return OxyColor.FromArgb(couleur.A, couleur.R, couleur.G, couleur.B);
        }

        public static OxyColor ConvertCouleurToOxyColor(Couleur couleur)
        {
            return OxyColor.FromArgb(couleur.A, couleur.R, couleur.G, couleur.B);

        }

        public static Color ConvertOxyColorToColor(OxyColor couleur)
        {
            return Color.FromArgb(couleur.A, couleur.R, couleur.G, couleur.B);
        }
    }
}
//------------------------------------------------------------------------------------------------------------------
