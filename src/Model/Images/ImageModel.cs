using System;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;

namespace WeldaTix.Model.Images
{
    
    /// <summary>
    /// Binary-serializable: the WPF preview is NonSerialized and round-trips through a Bitmap copy.
    /// </summary>
    [Serializable]
    class ImageModel
    {
        // fichier en cours de manipulation par l'utilisateur
        [NonSerialized]
        protected BitmapSource apercuImage;

        // attribut qui est sérialisable (format BMP)
        private Bitmap SERIALIZ_apercuImage;

        private string nomImage;
        private Uri uri;



        // propriétés pour le module d'affichage des images 
        public BitmapSource ApercuImage
        {
            get
            {
                return apercuImage;
            }

            set
            {
                apercuImage = value;
            }
        }

        public string Nom
        {
            get
            {
                return nomImage;
            }

            set
            {
                nomImage = value;
            }
        }

        public Uri Uri
        {
            get
            {
                return uri;
            }

            set
            {
                uri = value;
            }
        }

        public bool IsFichierIR
        {
            // True for ImageIR and any class derived from it.
            get { return this is ImageIR;}
        }

        //  tableau avec les 4 formats d'images compatibles
        private static string[] extensions = { ".png", ".jpg", ".bmp", ".jpeg" };

        public static string[] Extensions
        {
            get { return extensions; }
        }

        private static string extensionImageNum = ".bmp";

        public static string ExtensionImageNum { get { return extensionImageNum; } }

        public string LocalPath
        {
            get
            {
                return uri.LocalPath;
            }
        }

        // constructeur
        public ImageModel(Uri uri)
        {
            this.uri = uri;
            // Requires an absolute file Uri, since LocalPath throws on a relative Uri.
            nomImage = Path.GetFileName(uri.LocalPath);

            // eviter les fichiers IR
            if (!(this is ImageIR))
            {
                apercuImage = LoadImage(uri.LocalPath);
            }
        }

        // méthode statique qui charge les images sur le poste et les multiplie afin de pallier le problème de layout des images
        public static BitmapImage LoadImage(string uri, bool preview = false)
        {
            BitmapImage img = null;
            // A null path yields null instead of an exception.
            if (uri != null)
            {
                BitmapImage image = new BitmapImage();

                using (FileStream stream = File.OpenRead(uri))
                {
                    image.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the stream can be closed
                    // when the using block ends and the file is not kept locked.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    
                    // réduction de taille de l'aperçu sur l'Explorer
                    image.UriSource = new Uri(uri);
                    if(preview)
                    {
                        // Only the width is given, so WPF scales the height to keep the aspect
                        // ratio.
                        image.DecodePixelWidth = 480;
                    }

                    image.EndInit();


                }
                img = image;
            }

            return img;
        }

        // méthode qui vérifie si uri correspond à un fichier image de la liste reconnue dans la classe
        public static bool IsImageFile(Uri uri)
        {
            // Case-insensitive comparison, so ".PNG" matches; a file without extension gives an
            // empty string and returns false.
            string ext = Path.GetExtension(uri.LocalPath).ToLower();
            foreach (string e in extensions)
            {
                if (ext == e) {return true;}
            }
            return false;
        }

        public static string extensionConcatenation() 
        {
            string conVar = "";
            foreach (string ex in extensions)
            {
                // Builds a file-dialog filter pattern such as "*.png;*.jpg;*.bmp;*.jpeg;",
                // including the trailing semicolon.
                conVar = conVar + "*" + ex + ";";
            }
            return conVar;
        }


        // attribue les images en cours de contexte au format non sérialisable aux attributs en version sérialisable (BMP)
        [OnSerializing]
        protected void PreSerialisation(StreamingContext context)
        {
            // No null check here, unlike ImageFusionnee, so saving an ImageIR whose preview was
            // never set depends on how BitmapFromSource handles null.
            SERIALIZ_apercuImage = Serialization.BitmapFromSource(apercuImage);
        }

        // attribue les images sérialisables aux attributs non sérialisables en case de désérialisation
        [OnDeserialized]
        protected void PostDeSerialisation(StreamingContext context)
        {
            apercuImage = Serialization.BitmapToBitmapSource(SERIALIZ_apercuImage);
        }
    }
}
