/*
 * Groups palette settings: the palette, its e_Palette choice, the colour array in use, and
 * isotherme bounds, colour and opacity. The bounds and opacity are nullable, so they can be left
 * without a value.
 */
using WeldaTix.Model.Images;
using System.Runtime.CompilerServices;

namespace WeldaTix.Model
{
    public struct PaletteInfo
    {
        internal Palette palettes;
        internal e_Palette paletteCouleur;
        internal float? isothermeMax;
        internal float? isothermeMin;
        internal Couleur isothermeColor;
        internal byte? isothermeOpacity;
        internal Couleur[] paletteUtilise;
    }
}
