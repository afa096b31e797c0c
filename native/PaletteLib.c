/* CamReport_PaletteLib_x86: colours of an IR image and of its palette scale (Palette.cs, managed twin
   Palette.CouleurTemperaturePalette in Palette.CouleursEtImages.cs). Pixels are Rgb24: R, G, B at y*stride + 3x. */
#include "CamReport.h"

/* Size of the colour tables the images are drawn with (Palette.precision). */
#define PRECISION_PALETTE 2000

/* Colour of one temperature. Tables run from hot (index 0) to cold (index n-1). The isotherm colour is
   blended with the given opacity when the raw temperature lies in the band. */
static Couleur couleurTemperature(float temp, float tempMin, float tempMax, float borneInf, float borneSup,
                                  int avecIsotherme, float isothermeMin, float isothermeMax, uint8_t isothermeOpacity,
                                  Couleur isothermeColor, const Couleur *paletteCouleur, int n)
{
    int a = 0;
    int pos;
    Couleur ref, resultat;

    if (avecIsotherme && temp >= isothermeMin && temp <= isothermeMax)
        a = isothermeOpacity;

    if (temp < tempMin) temp = tempMin;
    if (temp > tempMax) temp = tempMax;

    if (temp != temp) pos = 1;                                   /* NaN: coldest entry */
    else if (temp <= tempMax && temp >= borneSup) pos = n;
    else if (temp >= tempMin && temp <= borneInf) pos = 0;
    else pos = (int)((temp - borneInf) * n / (borneSup - borneInf));

    pos = n - pos;
    if (pos == n) pos--;
    ref = paletteCouleur[pos];

    /* Shifting by 8 divides by 256: 255 becomes 254, as in the managed twin. */
    resultat.A = 255;
    resultat.R = (uint8_t)((ref.R * (255 - a) + isothermeColor.R * a) >> 8);
    resultat.G = (uint8_t)((ref.G * (255 - a) + isothermeColor.G * a) >> 8);
    resultat.B = (uint8_t)((ref.B * (255 - a) + isothermeColor.B * a) >> 8);
    return resultat;
}

static void ecrirePixel(uint8_t *pixels, int stride, int x, int y, Couleur c)
{
    uint8_t *p = pixels + (long)y * stride + 3L * x;
    p[0] = c.R;
    p[1] = c.G;
    p[2] = c.B;
}

static void couleurImage(int width, int height, int stride, const float *temperatures, uint8_t *pixels,
                         float tempMin, float tempMax, float borneInf, float borneSup, int avecIsotherme,
                         float isothermeMin, float isothermeMax, uint8_t isothermeOpacity, Couleur isothermeColor,
                         const Couleur *paletteCouleur)
{
    int x, y;
    for (y = 0; y < height; y++)
        for (x = 0; x < width; x++)
            ecrirePixel(pixels, stride, x, y,
                        couleurTemperature(temperatures[(long)y * width + x], tempMin, tempMax, borneInf, borneSup,
                                           avecIsotherme, isothermeMin, isothermeMax, isothermeOpacity, isothermeColor,
                                           paletteCouleur, PRECISION_PALETTE));
}

/* Scale: row r shows tempMax - r * (tempMax - tempMin) / (height - 1), the same colour across the row. */
static void paletteImage(int width, int height, int stride, int precision, uint8_t *pixels,
                         float tempMin, float tempMax, float borneInf, float borneSup, int avecIsotherme,
                         float isothermeMin, float isothermeMax, uint8_t isothermeOpacity, Couleur isothermeColor,
                         const Couleur *paletteCouleur)
{
    int x, y;
    for (y = 0; y < height; y++)
    {
        float t = height > 1 ? tempMax - y * (tempMax - tempMin) / (height - 1) : tempMax;
        Couleur c = couleurTemperature(t, tempMin, tempMax, borneInf, borneSup, avecIsotherme, isothermeMin,
                                       isothermeMax, isothermeOpacity, isothermeColor, paletteCouleur, precision);
        for (x = 0; x < width; x++)
            ecrirePixel(pixels, stride, x, y, c);
    }
}

EXPORT void APPEL calculerCouleurImageAvecIsotherme(int width, int height, int stride, const float *temperatures, uint8_t *pixels,
    float tempMin, float tempMax, float borneInfPalette, float borneSupPalette,
    float isothermeMin, float isothermeMax, uint8_t isothermeOpacity, Couleur isothermeColor, const Couleur *paletteCouleur)
{
    couleurImage(width, height, stride, temperatures, pixels, tempMin, tempMax, borneInfPalette, borneSupPalette, 1,
                 isothermeMin, isothermeMax, isothermeOpacity, isothermeColor, paletteCouleur);
}

/* The only caller passes the lower bound 8th and the upper bound 9th (Palette.couleurImage). */
EXPORT void APPEL calculerCouleurImage(int width, int height, int stride, const float *temperatures, uint8_t *pixels,
    float tempMin, float tempMax, float borneInfPalette, float borneSupPalette, const Couleur *paletteCouleur)
{
    Couleur aucune = { 0, 0, 0, 0 };
    couleurImage(width, height, stride, temperatures, pixels, tempMin, tempMax, borneInfPalette, borneSupPalette, 0,
                 0, 0, 0, aucune, paletteCouleur);
}

EXPORT void APPEL calculerPaletteImageAvecIsotherme(int width, int height, int stride, int precision, uint8_t *pixels,
    float tempMin, float tempMax, float borneInfPalette, float borneSupPalette,
    float isothermeMin, float isothermeMax, uint8_t isothermeOpacity, Couleur isothermeColor, const Couleur *paletteCouleur)
{
    paletteImage(width, height, stride, precision, pixels, tempMin, tempMax, borneInfPalette, borneSupPalette, 1,
                 isothermeMin, isothermeMax, isothermeOpacity, isothermeColor, paletteCouleur);
}

EXPORT void APPEL calculerPaletteImage(int width, int height, int stride, int precision, uint8_t *pixels,
    float tempMin, float tempMax, float borneInfPalette, float borneSupPalette, const Couleur *paletteCouleur)
{
    Couleur aucune = { 0, 0, 0, 0 };
    paletteImage(width, height, stride, precision, pixels, tempMin, tempMax, borneInfPalette, borneSupPalette, 0,
                 0, 0, 0, aucune, paletteCouleur);
}
