using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using WeldaTix.View.ReleveView;
using WeldaTix.Model.Images;
using WeldaTix.Model.Video;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WeldaTix.ViewModel.Releve.VideoViewModel
{
    /// <summary>
    /// View model of an infrared video window. It holds the preview image, the zoom and the window
    /// size that follows it.
    /// </summary>
    internal class VideoIRModelViewModel : MdiChildViewModel
    {
        #region Attributs
        private VideoIR _videoIR;
        private MainViewModel _mainViewModel;
        private VideoPlayerView _player;
        /// <summary>
        /// La hauteur et la largeur correspondant à un ratio d'affichage de 100% 
        /// </summary>
        protected double _height100PerDisplay;
        protected double _width100PerDisplay;
        /// <summary>
        /// Permet de stocker la valeur du ratio d'affichage
        /// </summary>
        protected double _zoomCoef = 100;
        /// <summary>
        /// Format accepté par le chargeur d'image
        /// </summary>
        private string[] _extensions = { ".vid" };
        /// <summary>
        /// Le zoom max et le zoom min permet de définir les éléments de la liste des zooms
        /// </summary>
        private double _zoomCoefMax = 300;
        private double _zoomCoefMin = 75;
        private ObservableCollection<WeldaTix.ViewModel.Releve.ImagesViewModel.ZoomString> _listZoom;
        #endregion

        #region Accesseurs
        /// <summary>
        /// Lien avec le model
        /// </summary>
        public VideoIR videoIRModel
        {
            get { return _videoIR; }
        }
        /// <summary>
        /// Accès à la vue principale (de la classe mère MainAppViewModel) 
        /// Faire le lien avec la classe de la DLL (ViewModel)
        /// </summary>
        public MainViewModel MainViewModel
        {
            get { return _mainViewModel; }
        }
        public VideoPlayerView Player
        {
            get { return _player; }
        }
        /// <summary>
        /// Image en lien avec le model et la vue , on envoi le notification que cette image est mise à jour lorsqu'un changement est detecté
        /// </summary>
        public BitmapSource ApercuImage
        {
            get { return _videoIR.ApercuImage; }
            set
            {
                _videoIR.ApercuImage = value;
                OnPropertyChanged("ApercuImage");
            }
        }
        /// <summary>
        /// Non Null si l'image provient d'un endroit "localisé" , c'est à dire un fichier sauvegardé sur le disque
        /// </summary>
        public Uri Uri
        {
            get { return _videoIR.UriVideo; }
        }
        /// <summary>
        /// Copie de la fonction dans la classe model
        /// </summary>
        public bool IsFichierIR
        {
            get { return VideoIR.IsVideoIRFile(_videoIR.UriVideo); }
        }
        /// <summary>
        /// Si true on peut rajouter des formes d'un type nouveau
        /// </summary>
        public bool IsNotStreaming
        {
            get { return true; }
        }
        /// <summary>
        /// On ne peut pas placer de vernier
        /// </summary>
        public bool CanPlaceVernier
        {
            get { return false; }
        }
        /// <summary>
        /// On peut toujours placer un point
        /// </summary>
        public bool CanPlacePoint
        {
            get { return true; }
        }
        /// <summary>
        /// Accès à l'extension
        /// </summary>
        public string[] Extensions
        {
            get { return _extensions; }
        }
        /// La hauteur et la largeur correspondant à un ratio d'affichage de 100% 
        public double Height100PerDisplay
        {
            get { return _height100PerDisplay; }
        }
        public double Width100PerDisplay
        {
            get { return _width100PerDisplay; }
        }
        /// <summary>
        /// Coefficient du ratio par rapport au 100% 
        /// </summary>
        public virtual double ZoomCoef
        {
            get { return _zoomCoef; }
            set
            {
                // A zero or negative value, or a missing window, is ignored, but the change
                // notification is still raised. Example: at 100% a size of 180x240 and zoom 50
                // give 90x120. Both are above the 80 minimum, so the window becomes 90 plus the
                // caption height by 120.
                if (MdiChild != null && value > 0)
                {
                    _zoomCoef = value;
                    double height = _zoomCoef * _height100PerDisplay / 100;
                    double width = _zoomCoef * _width100PerDisplay / 100;
                    if (MdiChild.MinHeight < height && MdiChild.MinWidth < width)
                    {
                        MdiChild.Height = height + SystemParameters.CaptionHeight;
                        MdiChild.Width = width;
                    }
                    else
                    {
                        // When the requested size does not fit the window minimum, the window
                        // falls back to its minimum and the zoom is recomputed from the minimum
                        // height. Example: 80 / 180 * 100 is about 44.4%.
                        MdiChild.Height = MdiChild.MinHeight + SystemParameters.CaptionHeight;
                        MdiChild.Width = MdiChild.MinWidth;
                        _zoomCoef = (MdiChild.MinHeight / _height100PerDisplay) * 100;
                    }
                }
                OnPropertyChanged(nameof(ZoomCoef));
            }
        }
        /// <summary> Permet de récupérer le zoom max </summary>
        public double ZoomCoefMax
        {
            get
            {
                return _zoomCoefMax;
            }
            set
            {
                _zoomCoefMax = value;
            }
        }
        /// <summary> Permet d'indiquer le zoom min </summary>
        public double ZoomCoefMin
        {
            get
            {
                return _zoomCoefMin;
            }
            set
            {
                _zoomCoefMin = value;
            }
        }
        /// <summary> Permet d'avoir accès à la list des zoom </summary>
        public ObservableCollection<ZoomString> ListZoom
        {
            get
            {
                return _listZoom;
            }
            set
            {
                _listZoom = value;
                OnPropertyChanged("ListZoom");//Notification de changement de la variable ListZoom
            }
        }
        /// <summary>
        ///  Permet d'accéder au titre de l'onglet mais les mise à jour viennent du model 
        /// </summary>
        public string Nom
        {
            get { return _videoIR.Nom; }
            set
            {
                _videoIR.Nom = value;
                OnPropertyChanged("Nom");
            }
        }
        /// <summary>
        /// Informations de campagne de la vidéo
        /// </summary>
        public InformationsCampagne InformationsDeCampagne
        {
            get { return _videoIR.InformationsDeCampagne; }
        }

        #endregion

        #region Constructeur
        /// <summary>
        ///  Construit le ViewModel de la vidéo et nomme l'onglet d'après le fichier
        /// </summary>
        public VideoIRModelViewModel(VideoIR videoIR, VideoPlayerView player, MainViewModel mainVM)
        {
            // Type 1 marks a video; 0 marks an image.
            Type = _VIDEO;
            _videoIR = videoIR;
            // The tab name is the file name of the local path, so UriVideo must be set before this
            // point.
            _videoIR.Nom = System.IO.Path.GetFileName(_videoIR.UriVideo.LocalPath);
            _mainViewModel = mainVM;
            _player = player;
            ListZoom = new ObservableCollection<WeldaTix.ViewModel.Releve.ImagesViewModel.ZoomString>();
        }
        #endregion

        #region Définition de la taille à 100% d'affichage
        /// <summary>
        /// setter accédé depuis le contructeur de la classe principale
        /// </summary>
        /// <param name="height">Hauteur en 100%</param>
        /// <param name="width">Largeur en 100%</param>
        public virtual void SetHeightWidth100Percent(double height, double width)
        {
            _height100PerDisplay = height;
            _width100PerDisplay = width;
            // The field is set before the property so that the setter resizes the window to
            // exactly the 100% size.
            _zoomCoef = 100;
            ZoomCoef = 100;
        }
        #endregion

        #region Berner zoom
        /// <summary>
        /// Vérification si le zoomer peut être fait sur l'image en cours, return false si trop grand
        /// Return true sinon 
        /// </summary>
        public virtual bool CanDoZoom(double zoom)
        {
            // Returns false when no window is attached. Only the maximum zoom is checked directly;
            // the lower bound comes from the window's minimum size.
            if (MdiChild != null)
            {
                //Si le zoom est supérieur au zoom maximum
                if (zoom > ZoomCoefMax)
                {
                    return false;
                }

                double height = zoom * _height100PerDisplay / 100;
                double width = zoom * _width100PerDisplay / 100;

                //Si l'image elle même (MdiChild) peut prendre cette "place"
                if (MdiChild.MinHeight < height && MdiChild.MinWidth < width)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        #endregion

        #region Fonctions utilitaires
        /// <summary>
        /// Builds the preview image for the window, its initial sizes and the zoom list, then sets
        /// the 100% size. ApercuImage must be non-null with a non-zero PixelWidth.
        /// </summary>
        public static void ConfigureMdiChildImageModel(ref UIElement contenuMdiChild,
            VideoIRModelViewModel videoModelVM,
            out double heightMdiChild,
            out double widthMdiChild,
            out double minheightMdiChild,
            out double minwidthMdiChild)
        {
            #region Initialisation image
            Image NouvelleImage = new Image();
            NouvelleImage.Stretch = Stretch.Fill;
            NouvelleImage.Source = videoModelVM.ApercuImage;
            // Fixed initial width of 240.
            double width = 240;

            contenuMdiChild = NouvelleImage;
            minheightMdiChild = 80;  //LORSQUE MAXIMIZED , MIN ne change pas
            minwidthMdiChild = 80;
            widthMdiChild = width;
            // Keeps the preview's aspect ratio. Example: a 320x240 preview gives (240 / 320) * 240
            // = 180.
            heightMdiChild = (width / videoModelVM.ApercuImage.PixelWidth) * videoModelVM.ApercuImage.PixelHeight;
            videoModelVM.ZoomCoefMax = 300;
            videoModelVM.ZoomCoefMin = 50;
            //Création de la liste de zoom
            double cran = 25.0;
            // Number of zoom steps. Example: (300 - 50) / 25 + 1 = 11 entries, from 50% to 300%.
            int nb = (int)((videoModelVM.ZoomCoefMax - videoModelVM.ZoomCoefMin) / cran) + 1; //Calcul du nombre d'élément
            int i = 0;
            for (i=0; i<nb; i++)  //Boucle selon le nombre d'éléement
            {
                int nbModif = (int)(videoModelVM.ZoomCoefMin + (i * cran));
                ZoomString zoomStringElem = new ZoomString
                {
                    zoomString = nbModif.ToString() + "%"
                };
                // Entries are appended to the existing list, so calling this method twice on the
                // same view model repeats them.
                videoModelVM.ListZoom.Add(zoomStringElem);
            }
            // Called last, once the window sizes are known, so that the zoom setter works from the
            // final 100% size.
            videoModelVM.SetHeightWidth100Percent(heightMdiChild, widthMdiChild);
            #endregion
        }
        #endregion
    }
}
