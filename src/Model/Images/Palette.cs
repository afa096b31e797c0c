/*
 * Builds a set of named colour gradients as bitmap strips one pixel wide, pairs each strip with a
 * colour array of precision entries, and declares native routines that turn temperature grids into
 * pixel buffers using such an array. The constructor first draws each strip with a
 * LinearGradientBrush through its Generer method, then passes each strip and its array by ref to
 * InitialiserColorList, so the strips must exist before that second pass. The properties hand out
 * the same bitmap and array references the instance holds. Every cached field is [NonSerialized],
 * so serializing an instance carries none of this palette data.
 */
using System;
using System.Runtime.InteropServices;
using WeldaTix.Properties;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;

namespace WeldaTix.Model.Images
{
    [Serializable]
    partial class Palette
    {
        #region Attributs
        /// <summary>
        /// Each field holds one palette drawn as a strip one pixel wide. The constructor assigns
        /// only the fields whose Generer methods it calls and leaves the others unassigned.
        /// BinaryFormatter-style deserialization runs neither constructors nor field initializers,
        /// so a deserialized instance has these fields null.
        /// </summary>
        [NonSerialized()]
        private BitmapSource paletteAcier;
        [NonSerialized()]
        private BitmapSource paletteArcEnCiel;
        [NonSerialized()]
        private BitmapSource paletteNoirEtBlanc;
        [NonSerialized()]
        private BitmapSource paletteHotAndCold;
        [NonSerialized()]
        private BitmapSource paletteAuroreBoreale;
        [NonSerialized()]
        private BitmapSource paletteAuroreBorealeRevers;
        [NonSerialized()]
        private BitmapSource paletteAuroreBoreale2;
        [NonSerialized()]
        private BitmapSource paletteAuroreBorealeRevers2;
        [NonSerialized()]
        private BitmapSource paletteRainbow2;
        [NonSerialized()]
        private BitmapSource paletteRainbow3;
        [NonSerialized()]
        private BitmapSource paletteNoirEtBlancFusion;
        [NonSerialized()]
        private BitmapSource paletteHotColdWater;
        [NonSerialized()]
        private BitmapSource paletteHotColdWater2;
        [NonSerialized()]
        private BitmapSource paletteHotColdWater3;
        [NonSerialized()]
        private BitmapSource paletteFire;
        [NonSerialized()]
        private BitmapSource paletteEffetCoin;
        [NonSerialized()]
        private BitmapSource paletteMedicale;
        [NonSerialized()]
        private BitmapSource paletteRedBrown;
        [NonSerialized()]
        private BitmapSource paletteRedGrey;
        [NonSerialized()]
        private BitmapSource paletteYellowBlack;
        #endregion

        #region Propriétés
        /// <summary>
        /// Each property returns its field directly, so it yields null until that palette has been
        /// generated. After a later Generer call, the next read returns the new bitmap.
        /// </summary>
        public BitmapSource PaletteAcier => paletteAcier;
        public BitmapSource PaletteArcEnCiel => paletteArcEnCiel;
        public BitmapSource PaletteNoirEtBlanc => paletteNoirEtBlanc;
        public BitmapSource PaletteHotAndCold => paletteHotAndCold;
        public BitmapSource PaletteAuroreBoreale => paletteAuroreBoreale;
        public BitmapSource PaletteAuroreBorealeRevers => paletteAuroreBorealeRevers;
        public BitmapSource PaletteAuroreBoreale2 => paletteAuroreBoreale2;
        public BitmapSource PaletteAuroreBorealeRevers2 => paletteAuroreBorealeRevers2;
        public BitmapSource PaletteRainbow2 => paletteRainbow2;
        public BitmapSource PaletteRainbow3 => paletteRainbow3;
        public BitmapSource PaletteHotColdWater => paletteHotColdWater;
        public BitmapSource PaletteHotColdWater2 => paletteHotColdWater2;
        public BitmapSource PaletteHotColdWater3 => paletteHotColdWater3;
        public BitmapSource PaletteFire => paletteFire;
        public BitmapSource PaletteEffetCoin => paletteEffetCoin;
        public BitmapSource PaletteMedicale => paletteMedicale;
        public BitmapSource PaletteRedBrown => paletteRedBrown;
        public BitmapSource PaletteRedGrey => paletteRedGrey;
        public BitmapSource PaletteYellowBlack => paletteYellowBlack;
        #endregion

        #region DLL EXTERN
        /// <summary>
        /// These entry points live in a 32-bit native library, so the process must run as x86 to
        /// load it. This one colours a width by height temperature grid into pixels, like
        /// calculerCouleurImage, and also takes a range, an opacity byte and a colour for the
        /// isotherme. pixels is [In, Out], so the buffer is passed in and the native writes are
        /// copied back.
        /// </summary>
        [DllImport("CamReport_PaletteLib_x86.dll")]
        public static extern void calculerCouleurImageAvecIsotherme(int width, int height, int stride, [In] float[,] temperatures, [In, Out] byte[] pixels, float tempMin, float tempMax, float borneInfPalette, float borneSupPalette, float isothermeMin, float isothermeMax, byte isothermeOpacity, Couleur isothermeColor, [In] Couleur[] paletteCouleur);

        /// <summary>
        /// This is the same colouring as above without the isotherme range. The temperature array
        /// is marshaled in only.
        /// </summary>
        [DllImport("CamReport_PaletteLib_x86.dll")]
        public static extern void calculerCouleurImage(int width, int height, int stride, [In] float[,] temperatures, [In, Out] byte[] pixels, float tempMin, float tempMax, float borneInfPalette, float borneSupPalette, [In] Couleur[] paletteCouleur);

        /// <summary>
        /// This fills pixels from a precision argument instead of a temperature grid. pixels is
        /// [Out] only, so its earlier contents are not marshaled in.
        /// </summary>
        [DllImport("CamReport_PaletteLib_x86.dll")]
        public static extern void calculerPaletteImageAvecIsotherme(int width, int height, int stride, int precision, [Out] byte[] pixels, float tempMin, float tempMax, float borneInfPalette, float borneSupPalette, float isothermeMin, float isothermeMax, byte isothermeOpacity, Couleur isothermeColor, [In] Couleur[] paletteCouleur);

        /// <summary>
        /// This is the palette image routine without the isotherme range, opacity and colour.
        /// </summary>
        [DllImport("CamReport_PaletteLib_x86.dll")]
        public static extern void calculerPaletteImage(int width, int height, int stride, int precision, [Out] byte[] pixels, float tempMin, float tempMax, float borneInfPalette, float borneSupPalette, [In] Couleur[] paletteCouleur);
        #endregion

        #region Constructeurs

        /// <summary>
        /// The field initializers create each array with precision entries before the constructor
        /// body runs, so InitialiserColorList gets an allocated array. An initializer cannot read
        /// instance members, so precision is a static or constant value shared by every palette.
        /// </summary>
        [NonSerialized()] private Couleur[] paletteAcierColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteArcEnCielColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteNoirEtBlancColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteHotAndColdColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteAuroreBorealeColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteAuroreBorealeReversColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteAuroreBoreale2ColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteAuroreBorealeRevers2ColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteRainbow2List = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteRainbow3List = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteNoirEtBlancFusionColorList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteHotColdWaterList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteHotColdWater2List = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteHotColdWater3List = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteFireList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteEffetCoinList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteMedicaleList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteRedBrownList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteRedGreyList = new Couleur[precision];
        [NonSerialized()] private Couleur[] paletteYellowBlackList = new Couleur[precision];


        #region Accesseurs
        /// <summary>
        /// These return the live arrays, not copies. A caller that writes an entry changes the
        /// palette this instance holds for every other reader.
        /// </summary>
        public Couleur[] PaletteAcierColorList => paletteAcierColorList;
        public Couleur[] PaletteArcEnCielColorList => paletteArcEnCielColorList;
        public Couleur[] PaletteNoirEtBlancColorList => paletteNoirEtBlancColorList;
        public Couleur[] PaletteHotAndColdColorList => paletteHotAndColdColorList;
        public Couleur[] PaletteAuroreBorealeColorList => paletteAuroreBorealeColorList;
        public Couleur[] PaletteAuroreBorealeReversColorList => paletteAuroreBorealeReversColorList;
        public Couleur[] PaletteAuroreBoreale2ColorList => paletteAuroreBoreale2ColorList;
        public Couleur[] PaletteAuroreBorealeRevers2ColorList => paletteAuroreBorealeRevers2ColorList;
        public Couleur[] PaletteRainbow2List => paletteRainbow2List;
        public Couleur[] PaletteRainbow3List => paletteRainbow3List;
        public Couleur[] PaletteNoirEtBlancFusionColorList => paletteNoirEtBlancFusionColorList;
        public Couleur[] PaletteHotColdWaterList => paletteHotColdWaterList;
        public Couleur[] PaletteHotColdWater2List => paletteHotColdWater2List;
        public Couleur[] PaletteHotColdWater3List => paletteHotColdWater3List;
        public Couleur[] PaletteFireList => paletteFireList;
        public Couleur[] PaletteEffetCoinList => paletteEffetCoinList;
        public Couleur[] PaletteMedicaleList => paletteMedicaleList;
        public Couleur[] PaletteRedBrownList => paletteRedBrownList;
        public Couleur[] PaletteRedGreyList => paletteRedGreyList;
        public Couleur[] PaletteYellowBlackList => paletteYellowBlackList;
    #endregion
        #endregion

        #region Méthodes

        // Constructeur initialisant les palettes
        public Palette()
        {
            // The bitmap strips are drawn first. The InitialiserColorList calls below receive
            // these fields by ref, so calling them earlier would hand over unassigned bitmaps.
            GenererPaletteParDefaut();
            GenererPaletteArcEnCiel();
            GenererPaletteNoirEtBlanc();
            GenererPaletteHotAndCold();
            GenererPaletteNoirEtBlancFusion();
            GenererPaletteRainbow2();
            GenererPaletteRainbow3();
            GenererPaletteFire();

            // Each strip is paired with its own array, in the same order as the Generer calls
            // above. The ref parameters let InitialiserColorList replace either field, not only
            // read it.
            InitialiserColorList(ref paletteAcier, ref paletteAcierColorList);
            InitialiserColorList(ref paletteArcEnCiel, ref paletteArcEnCielColorList);
            InitialiserColorList(ref paletteNoirEtBlanc, ref paletteNoirEtBlancColorList);
            InitialiserColorList(ref paletteHotAndCold, ref paletteHotAndColdColorList);
            InitialiserColorList(ref paletteNoirEtBlancFusion, ref paletteNoirEtBlancFusionColorList);
            InitialiserColorList(ref paletteRainbow2, ref paletteRainbow2List);
            InitialiserColorList(ref paletteRainbow3, ref paletteRainbow3List);
            InitialiserColorList(ref paletteFire, ref paletteFireList);
        }

        //Générer les palettes
        public void GenererPaletteParDefaut()
        {
            // In relative brush space the offsets run from the top-left corner (0,0) to the
            // bottom-right corner (1,1). Across this tall strip one pixel wide, the stops
            // therefore land from the top down.
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new System.Windows.Point(0, 0);
            linearGradientBrush.EndPoint = new System.Windows.Point(1, 1);

            double value = 0;
            // Fifty stops spaced 0.02 apart cover offsets 0 to 0.98. Past the last stop the brush
            // keeps its final colour.
            double pas = 1 / 50.0;
            // The channels are bytes changed by compound assignment, which wraps silently in the
            // default unchecked context. Any new step size must keep each channel within 0 to 255
            // over its whole loop.
            byte r = 255, g = 255, b = 255;

            // Each loop adds a stop with the current colour and only then steps the channels, so a
            // loop's final step shows up first in the next loop's opening stop. Here 12 stops take
            // g from 255 to 195 and b from 255 to 3, which gives (255,195,3) at offset 0.24.
            for (int i = 0; i < 12; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                g -= 5;
                b -= 21;
                value += pas;
            }
            // Six stops lower only green, by 7 each, from 195 to 153.
            for (int i = 12; i < 18; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                g -= 7;
                value += pas;
            }
            // Sixteen stops move r from 255 to 175, g from 153 to 25 and b from 3 to 147.
            for (int i = 18; i < 34; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                r -= 5;
                g -= 8;
                b += 9;
                value += pas;
            }
            // Eight stops move r from 175 to 103, g from 25 to 9 and b from 147 to 171.
            for (int i = 34; i < 42; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                r -= 9;
                g -= 2;
                b += 3;
                value += pas;
            }
            // Six stops move r from 103 to 19 and b from 171 to 63.
            for (int i = 42; i < 48; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                r -= 14;
                b -= 18;
                value += pas;
            }
            // The last two stops sit at 0.96 and 0.98 with b at 63 and then 33, so the strip ends
            // at (19,9,33). The decrement after the final stop is never drawn.
            for (int i = 48; i < 50; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                b -= 30;
                value += pas;
            }
            // This draws a 1 by precision rectangle filled by the brush, the same shape every
            // palette here uses except NoirEtBlanc.
            paletteAcier = CreateBitmap(1, precision, 96, (drawingContext) =>
            {
                drawingContext.DrawRectangle(linearGradientBrush, null, new Rect(0, 0, 1, precision));
            });
        }

        public void GenererPaletteArcEnCiel()
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new System.Windows.Point(0, 0);
            linearGradientBrush.EndPoint = new System.Windows.Point(1, 1);

            double value = 0;
            double pas = 1 / 50.0;
            // The ramp starts at (255,32,32). Unlike the default palette, it adds a 51st stop
            // after the loops, at about offset 1, so its last colour reaches the end of the strip.
            byte r = 255, g = 32, b = 32;

            // Ten stops raise green by 16 each, from (255,32,32) to (255,176,32), and leave g at
            // 192 for the next loop.
            for (int i = 0; i < 10; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                g += 16;
                value += pas;
            }
            // Green climbs to 252 while red falls by 22 per stop to 35, which gives (35,252,32) at
            // offset 0.4.
            for (int i = 10; i < 20; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                g += 6;
                r -= 22;
                value += pas;
            }
            // Green drops back to 192 as blue rises to 252, which gives (35,192,252) at offset
            // 0.6.
            for (int i = 20; i < 30; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                g -= 6;
                b += 22;
                value += pas;
            }
            // Red falls to 5 and green to 32, which gives (5,32,252) at offset 0.8.
            for (int i = 30; i < 40; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                r -= 3;
                g -= 16;
                value += pas;
            }
            // Green and blue both fall to 2, so the closing stop below is (5,2,2).
            for (int i = 40; i < 50; i++)
            {
                linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
                g -= 3;
                b -= 25;
                value += pas;
            }
            // value has been stepped fifty times, so this offset is 1 up to floating-point
            // rounding.
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, r, g, b), value));
            paletteArcEnCiel = CreateBitmap(1, precision, 96, (drawingContext) =>
            {
                drawingContext.DrawRectangle(linearGradientBrush, null, new Rect(0, 0, 1, precision));
            });
        }

        public void GenererPaletteNoirEtBlanc()
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new System.Windows.Point(0, 0);
            linearGradientBrush.EndPoint = new System.Windows.Point(1, 1);
            // The stops are added with offset 1 first, but a gradient orders its stops by offset,
            // so the strip is white at the top and black at the bottom.
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 1));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0));
            // The height is fixed at 2000 rows rather than precision, so this strip matches the
            // others in size only if precision is 2000.
            paletteNoirEtBlanc = CreateBitmap(1, 2000, 96, (drawingContext) =>
            {
                drawingContext.DrawRectangle(linearGradientBrush, null, new Rect(0, 0, 1, 2000));
            });
        }

        public void GenererPaletteHotAndCold()
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new System.Windows.Point(0, 0);
            linearGradientBrush.EndPoint = new System.Windows.Point(1, 1);
            // Red sits at offset 0, mid grey (128,128,128) at 0.5 and blue at 1, so each half
            // blends a pure colour into the same grey.
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), 0));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 128, 128, 128), 0.5));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 255), 1));
            paletteHotAndCold = CreateBitmap(1, precision, 96, (drawingContext) =>
            {
                drawingContext.DrawRectangle(linearGradientBrush, null, new Rect(0, 0, 1, precision));
            });
        }

        public void GenererPaletteNoirEtBlancFusion()
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new System.Windows.Point(0, 0);
            linearGradientBrush.EndPoint = new System.Windows.Point(1, 1);
            // Grey only, as the black and white scale, but darker sooner in the cold part.
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0));
            // With 192 at offset 0.6, the first 60% of the strip only falls from 255 to 192 and
            // the last 40% covers 192 down to 0. Offset 0.8 lies halfway through that second span
            // and gives 96.
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 192, 192, 192), 0.6));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 1));
            paletteNoirEtBlancFusion = CreateBitmap(1, precision, 96, (drawingContext) =>
            {
                drawingContext.DrawRectangle(linearGradientBrush, null, new Rect(0, 0, 1, precision));
            });
        }

        public void GenererPaletteRainbow3()
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new System.Windows.Point(0, 0);
            linearGradientBrush.EndPoint = new System.Windows.Point(1, 1);
            // Seven stops run white, red at 0.1, yellow at 0.3, green at 0.5, cyan at 0.7, blue at
            // 0.9 and black at 1. White and black therefore fill only the outer tenths of the
            // strip.
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), 0.1));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 0), 0.3));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 255, 0), 0.5));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 255, 255), 0.7));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 255), 0.9));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 1));
            paletteRainbow3 = CreateBitmap(1, precision, 96, (drawingContext) =>
            {
                drawingContext.DrawRectangle(linearGradientBrush, null, new Rect(0, 0, 1, precision));
            });
        }

        public void GenererPaletteFire()
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            linearGradientBrush.StartPoint = new System.Windows.Point(0, 0);
            linearGradientBrush.EndPoint = new System.Windows.Point(1, 1);
            // Five stops a quarter apart run white, yellow, orange (255,128,0), dark red (192,0,0)
            // and black. Offset 0.625, for example, falls midway between orange and dark red.
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 0), 0.25));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 128, 0), 0.5));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 192, 0, 0), 0.75));
            linearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 1));
            paletteFire = CreateBitmap(1, precision, 96, (drawingContext) =>
            {
                drawingContext.DrawRectangle(linearGradientBrush, null, new Rect(0, 0, 1, precision));
            });
        }
        #endregion
    }
}
