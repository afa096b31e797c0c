using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace WeldaTix.ViewModel.Releve.ImagesViewModel
{
    [Serializable]
    struct ZoomString
    {
        public string zoomString {get; set;}
    }
    class ImageModelViewModel : MdiChildViewModel
    {
        #region VARIABLES-ATTRIBUTS

        private Model.Images.ImageModel imageModel; //le model associé

        private MainViewModel mainViewModel;
        public Model.Images.ImageModel ImageModel
        {
            get { return imageModel; }
        }

        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
        }

        public BitmapSource ApercuImage
        {
            get { return imageModel.ApercuImage; }
            set { imageModel.ApercuImage = value; OnPropertyChanged("ApercuImage"); }
        }

        public string Nom
        {
            get { return imageModel.Nom; }
            set { imageModel.Nom = value; OnPropertyChanged("Nom"); }
        }
        public string LocalPath
        {
            get { return imageModel.LocalPath; }
        }

        public Uri Uri
        {
            get { return imageModel.Uri; }
            set { imageModel.Uri = value; OnPropertyChanged("Uri"); }
        }

        public bool IsFichierIR
        {
            get { return imageModel.IsFichierIR; }
        }

        public bool IsNotStreaming
        {
            get { return true; }
        }

        public bool CanPlaceVernier
        {
            get { return imageModel.IsFichierIR; } 
            // l'image IR en a par défaut (max 3, placé automatiquement) mais pas les images standart
        }

        public bool CanPlacePoint
        {
            get { return true; }
            //par défaut pas limitation de nombre (a envisager comme paramatre de config mais default OUI),
            //ni de type d'images (a decider par la suite ?)
        }

        public static string[] Extensions { get { return Model.Images.ImageModel.Extensions; } }


        //VARIABLE propore permettant de gérer le resize de l'image dans le canvas via la window
        protected double height100PerDisplay; //height à 100% de l'affichage
        protected double width100PerDisplay;

        public double Height100PerDisplay
        {
            get
            {
                return height100PerDisplay;
            }
        }
        public double Width100PerDisplay
        {
            get
            {
                return width100PerDisplay;
            }
        }
        protected double zoomCoef; //coef de zoom considérant le ratio 'a minima' comme 100%

        public virtual double ZoomCoef //bind with le widget de zoom
        {
            get { return zoomCoef; }
            set
            {
                // A zero or negative value, or a call before the window exists, leaves zoomCoef
                // unchanged but still raises the notification.
                if (MdiChild is not null && value > 0)
                {
                    zoomCoef = value;
                    //calcul du nouveau zoom possible
                    double newHeight = ((zoomCoef * height100PerDisplay) / 100);
                    double newWidth = ((zoomCoef * width100PerDisplay) / 100);

                    // Both dimensions must stay strictly above the window minimums; if either
                    // would not, the window is pinned to its minimum size instead.
                    if ((MdiChild.MinHeight < newHeight) && (MdiChild.MinWidth < newWidth))
                    {
                        // The caption bar height is added on top so that the image area, not the
                        // whole window, gets the zoomed height.
                        MdiChild.Height = newHeight + SystemParameters.CaptionHeight;
                        MdiChild.Width = newWidth;
                    }
                    //si la hauteur ou la largeur ne passent pas taille minimal
                    else
                    {
                        MdiChild.Height = MdiChild.MinHeight + SystemParameters.CaptionHeight;
                        MdiChild.Width = MdiChild.MinWidth;
                        // Clamping to the minimum size rewrites zoomCoef from the height alone, so
                        // the widget shows the percentage that the minimum window actually
                        // represents; with height100PerDisplay 180 and MinHeight 80 that is 44.4%.
                        zoomCoef = ((MdiChild.MinHeight / height100PerDisplay) * 100); 
                    }
                }

                OnPropertyChanged(nameof(ZoomCoef));

            }
        }

        private double zoomCoefMax = 300;
        public double ZoomCoefMax
        {
            get { return zoomCoefMax; }
            set { zoomCoefMax = value; }
        }

        private double zoomCoefMin = 50;

        public double ZoomCoefMin
        {
            get { return zoomCoefMin; }
            set { zoomCoefMin = value; }
        }
        private ObservableCollection<ZoomString> listZoom;

        public ObservableCollection<ZoomString> ListZoom
        {
            get { return listZoom; }
            set
            {
                listZoom = value;
                OnPropertyChanged("ListZoom");
            }
        }



        #endregion

        #region CONSTRUCTEUR-DESTRUCTEUR

        public ImageModelViewModel(Model.Images.ImageModel image, MainViewModel mainVM)
        {
            Type = MdiChildType.IRIMAGE;
            this.imageModel = image;
            this.mainViewModel = mainVM;
            ListZoom = new ObservableCollection<ZoomString>();
         }

        #endregion

        #region METHODES

        //Par défaut on suppose que le zoom initial est à 100% et ce qu'on se fiche de la taille min que le count puisse avoir

        public virtual void SetHeightWidth100Percent(double height, double width)
        {
            this.height100PerDisplay = height;
            this.width100PerDisplay = width;
            // The field is set first so that a later assignment to ZoomCoef is skipped neither by
            // a null window nor by a non-positive value; the property call then resizes the window
            // to 100%.
            zoomCoef = 100; //par défaut
            ZoomCoef = 100;
        }

        /// <summary>
        /// Only the upper limit ZoomCoefMax is checked; the lower bound is whatever the window
        /// minimums allow, so a step in ListZoom such as 50% can be refused.
        /// </summary>
        public virtual bool CanDoZoom(double zoom)
        {
            if(MdiChild is not null)
            {
                if (zoom > ZoomCoefMax)
                    return false;
                double newHeight = ((zoom * height100PerDisplay) / 100);
                double newWidth = ((zoom * width100PerDisplay) / 100);

                if ((MdiChild.MinHeight < newHeight) && (MdiChild.MinWidth < newWidth))
                    return true;
                else
                    return false;

            }
            else
            {
                return false;
            }
        }

        public static void ConfigureMdiChildImageModel(
            ref UIElement contenuMdiChild, ImageModelViewModel imageModelVM, 
            out double heightMdiChild, out double widthMdiChild, //pour avoir les info sur height / width de l'image et les défintions des mdiChild
            out double minheightMdiChild, out double minwidthMdiChild)
        {
            Image image = new Image();
            image.Stretch = System.Windows.Media.Stretch.Fill;
            image.Source = imageModelVM.ApercuImage;
            double widthImage = 240;

            contenuMdiChild = image;

            //les images IR de la caméra ont 3 pixels 'fake' noir en bas de l'image, il faut fixer une largeur
            //donc soit height = 80 width = 104 (alors normalement l'image max dispo ('auto') est de 240 silili) ou
            //height = 79 width = 105 alors l'image max dispo est de 320 X 426

            //reglage de base de height = 80 width = 104
            double coefMinHW = 1.0;
            switch (imageModelVM.ApercuImage.PixelHeight)
            {
                // Heights not listed keep the defaults of width 240 and coefMinHW 1.0.
                case 160: //afficher 3/4 des pixels
                coefMinHW = 0.75;
                    break;
                case 240:
                    coefMinHW = 1.325; // 320 x 240
                    break;
                case 480:
                    widthImage = 480;
                    coefMinHW = 1.325;//640 x 480
                    break;
                case 80: //afficher 4/4 des pixels
                    break;
            }


            widthMdiChild = widthImage;
            // The height keeps the pixel aspect ratio at the chosen width; for a 320 x 240 image
            // at width 240 it is (240 / 320) * 240 = 180.
            heightMdiChild = ((widthImage / imageModelVM.ApercuImage.PixelWidth) * imageModelVM.ApercuImage.PixelHeight);

            minheightMdiChild = 80;
            // The minimum window is 80 high and scaled in width by coefMinHW; for 240 or 480 pixel
            // images that is 80 * 1.325 = 106.
            minwidthMdiChild = 80 * coefMinHW;

            imageModelVM.ZoomCoefMax = 300; //constante
            imageModelVM.ZoomCoefMin = 50;

            double pasZoom = 25;
            // With the limits 50 to 300 and steps of 25 this gives (300 - 50) / 25 + 1 = 11
            // entries, from "50%" to "300%".
            int nListZoom = (int)((imageModelVM.ZoomCoefMax-imageModelVM.ZoomCoefMin)/pasZoom) + 1;
            for(int i=0;i< nListZoom; i++)
            {
                int z = (int)(imageModelVM.ZoomCoefMin + (i * pasZoom));
                ZoomString zs = new ZoomString() { zoomString= (z.ToString()+"%") };
                imageModelVM.ListZoom.Add(zs);
            }

            // This must come last, because it applies the 100% zoom using the window minimums,
            // which the caller sets from the out values.
            imageModelVM.SetHeightWidth100Percent(heightMdiChild, widthMdiChild);
        }

        #endregion

    }

}
