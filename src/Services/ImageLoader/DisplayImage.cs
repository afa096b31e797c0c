/*
 * Pairs a settable name with a settable preview image source; ScreenshotImageFormes has only a
 * getter and always returns null.
 */
using System.Windows.Media;

namespace WeldaTix.Services.ImageLoader
{
    public class DisplayImage
    {
        public ImageSource ApercuImage { get; set; }
        public ImageSource ScreenshotImageFormes { get => null; }

        public string Nom { get; set; }

        public DisplayImage(string nom, ImageSource apercuImage)
        {
            ApercuImage = apercuImage;
            Nom = nom;
        }
    }
}
