using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media.Imaging;

namespace WeldaTix.Model
{
    /// <summary>
    /// Binary save and load of the models (BinaryFormatter), and the BMP copies through which
    /// their WPF images cross a save, since BitmapSource is not serializable.
    /// </summary>
    internal static class Serialization
    {
        /// <summary>
        /// Reads an object saved by Enregistrer. A missing or unreadable file gives the default
        /// value (null), which the callers test.
        /// </summary>
        public static T Charger<T>(string chemin)
        {
            if (!File.Exists(chemin))
                return default(T);
            try
            {
                using (FileStream flux = new FileStream(chemin, FileMode.Open, FileAccess.Read))
                {
                    return (T)new BinaryFormatter().Deserialize(flux);
                }
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Writes the object to the file, created or overwritten.
        /// </summary>
        public static void Enregistrer<T>(T objet, string chemin)
        {
            using (FileStream flux = new FileStream(chemin, FileMode.Create, FileAccess.Write))
            {
                new BinaryFormatter().Serialize(flux, objet);
            }
        }

        // BitmapSource -> Bitmap (format BMP)
        public static Bitmap BitmapFromSource(BitmapSource source)
        {
            if (source == null)
                return null;
            using (MemoryStream flux = new MemoryStream())
            {
                BmpBitmapEncoder encodeur = new BmpBitmapEncoder();
                encodeur.Frames.Add(BitmapFrame.Create(source));
                encodeur.Save(flux);
                using (Bitmap bitmap = new Bitmap(flux))
                {
                    // The copy no longer needs the stream.
                    return new Bitmap(bitmap);
                }
            }
        }

        // Bitmap (format BMP) -> BitmapSource
        public static BitmapSource BitmapToBitmapSource(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            using (MemoryStream flux = new MemoryStream())
            {
                bitmap.Save(flux, ImageFormat.Bmp);
                flux.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = flux;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
