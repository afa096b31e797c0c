/*
 * Keeps an ImageFusionnee model that lays an ImageIR over an ImageNum, and exposes its settings to
 * a WPF window with change notifications. The key value is the offset of the IR image from the
 * top-left of the ImageNum. When the window loads, two candidate offsets are scored: the
 * calibration offset, and an offset saved for the same camera. Each is scored by normalized
 * cross-correlation of half-scale edge maps, and the better one is applied. A command runs a full
 * correlation search on a worker thread and writes the result to the
 * CorrespondanceNoSerieCameraPosition dictionary. That dictionary is shared with every other fused
 * view and supplies the saved candidate on the next load.
 */
using Fusion;
using WeldaTix.Model;
using WeldaTix.Model.Images;
using WeldaTix.View.ReleveView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit;

namespace WeldaTix.ViewModel.Releve.ImagesViewModel
{
    class ImageFusionneeViewModel : MdiChildViewModel
    {

        #region MEMBERS

        /// <summary>
        /// Both images are shrunk by this factor before edge detection and correlation, and each
        /// offset found is divided by it to return to full-size coordinates. A half-scale offset of
        /// (12, 7) becomes (24, 14).
        /// </summary>
        private static double cooefficientTailleMatrice = 0.5;

        /// <summary>
        /// Threshold used only for the contour overlay that is displayed; the byte matrices used
        /// for correlation are built without it.
        /// </summary>
        private static byte seuilAffichageContour = 30;

        /// <summary>
        /// Opaque light grey used to draw that contour overlay.
        /// </summary>
        private static Couleur couleurAffichageContour = new Couleur()
        {
            A = 255,
            R = 200,
            G = 200,
            B = 200
        };

        /// <summary>
        /// Holds all of the state: every property below reads from or writes to this object, so
        /// this view model keeps no copy of its own.
        /// </summary>
        private ImageFusionnee imageFusionnee;

        private ImageIRViewModel imageIRVM;

        private ImageModelViewModel imageNumVM;

        private MainViewModel mainViewModel;

        #endregion MEMBERS

        #region PROPERTIES
        public ImageFusionnee ImageFusionnee
        {
            get
            {
                return imageFusionnee;
            }
        }

        public ImageIR ImageIR
        {
            get { return ImageFusionnee.ImageIR; }
        }

        public Model.Images.ImageModel ImageNum
        {
            get { return ImageFusionnee.ImageNum; }
        }

        public ImageIRViewModel ImageIRVM
        {
            get { return imageIRVM; }
        }

        public ImageModelViewModel ImageNumVM
        {
            get { return imageNumVM; }
        }

        public float Opacity 
        { 
            get
            {
                return ImageFusionnee.Opacity;
            }
            set
            {
                ImageFusionnee.Opacity = value;
                OnPropertyChanged("Opacity");
            }
        }

        /// <summary>
        /// Raises the notification for PositionImageNumTopLeft as well, because that property is
        /// computed from this one and has no setter of its own.
        /// </summary>
        public System.Windows.Point PositionImgIRTopLeft
        {
            get
            {
                return ImageFusionnee.PositionImgIRTopLeft;
            }
            set
            {
                ImageFusionnee.PositionImgIRTopLeft = value;
                OnPropertyChanged("PositionImgIRTopLeft");
                OnPropertyChanged("PositionImageNumTopLeft");
            }
        }

        /// <summary>
        /// Mirror of the IR offset, which keeps the two images aligned when the ImageNum is drawn
        /// relative to the IR image. An IR offset of (30, -10) gives (-30, 10).
        /// </summary>
        public System.Windows.Point PositionImageNumTopLeft
        {
            get
            {
                return new System.Windows.Point(-ImageFusionnee.PositionImgIRTopLeft.X, -ImageFusionnee.PositionImgIRTopLeft.Y);
            }
          
        }

        public double LargeurImageIR
        {
            get
            {
                return ImageFusionnee.LargeurImageIR;
            }
            set
            {
                ImageFusionnee.LargeurImageIR = value;
                OnPropertyChanged("LargeurImageIR");
            }
        }

        public double HauteurImageIR
        {
            get
            {
                return ImageFusionnee.HauteurImageIR;
            }
            set
            {
                ImageFusionnee.HauteurImageIR = value;
                OnPropertyChanged("HauteurImageIR");
            }
        }

        public bool ContourNumActif
        {
            get
            {
                return ImageFusionnee.ContourNumActif;
            }
            set
            {
                ImageFusionnee.ContourNumActif = value;
                OnPropertyChanged("ContourNumActif");
            }
        }

        public bool ImageNumActif
        {
            get
            {
                return ImageFusionnee.ImageNumActif;
            }
            set
            {
                ImageFusionnee.ImageNumActif = value;
                OnPropertyChanged("ImageNumActif");
            }
        }

        public BitmapSource ContoursImageNumerique 
        { 
            get
            {
                return ImageFusionnee.ContoursImageNumerique;
            }
            set
            {
                ImageFusionnee.ContoursImageNumerique = value;
                OnPropertyChanged("ContoursImageNumerique");
            }
        }

        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
        }

        private ICommand positionnerAutomatiquement;

        /// <summary>
        /// Created once on first read; its CanExecute reads CanPositionnerAutomatiquement, so the
        /// command is disabled while a search is running.
        /// </summary>
        public ICommand PositionnerAutomatiquement
        {
            get
            {
                if (positionnerAutomatiquement == null)
                {
                    positionnerAutomatiquement =
                        new RelayCommand(() => { DoPositionnerAutomatiquement(); },
                            () =>
                            {
                                return CanDoPositionnerAutomatiquement();
                            });
                }

                return positionnerAutomatiquement;
            }
        }

        private bool canPositionnerAutomatiquement = true;

        /// <summary>
        /// Acts as the busy flag for the background search: it is false while a search runs. The
        /// setter also notifies CalculEnCours, which is simply its inverse.
        /// </summary>
        public bool CanPositionnerAutomatiquement
        {
            get
            {
                return canPositionnerAutomatiquement;
            }
            set
            {
                canPositionnerAutomatiquement = value;
                OnPropertyChanged("CanPositionnerAutomatiquement");
                OnPropertyChanged("CalculEnCours");
            }
        }

        public bool CalculEnCours
        {
            get
            {
                return !canPositionnerAutomatiquement;
            }
        }

        public BitmapSource ScreenshotImageFusionnee
        {
            get
            {
                return imageFusionnee.ScreenshotImageFusionnee;
            }
            set
            {
                imageFusionnee.ScreenshotImageFusionnee = value;
                OnPropertyChanged("ScreenshotImageFusionnee");
            }
        }

        #region zoom

        /// <summary>
        /// Zoom is fixed for this view: the getter always returns 100 and the setter discards the
        /// value. The property is virtual, so a subclass can replace it.
        /// </summary>
        public virtual double ZoomCoef
        {
            get { return 100; }
            set
            {
            }
        }

        /// <summary>
        /// Each read builds a new collection with the single "100%" entry; assignments are ignored.
        /// </summary>
        public ObservableCollection<ZoomString> ListZoom
        {
            get
            {
                List<ZoomString> list = new List<ZoomString>()
                {
                  new ZoomString() {zoomString = "100%" }
                };
                return new ObservableCollection<ZoomString>(list);
            }
            set
            {
            }
        }

        #endregion zoom

        #endregion PROPERTIES

        #region CONSTRUCTOR

        /// <summary>
        /// Builds a new fused model from the two images and links it back onto the ImageIR. It also
        /// sets ScreenshotImageFormesRefresh on the IR view model.
        /// </summary>
        public ImageFusionneeViewModel(MainViewModel mainViewModel, ImageIRViewModel imageIRVM, ImageModelViewModel imageModelVM)
        {
            imageFusionnee = new ImageFusionnee(imageIRVM.ImageIR, imageModelVM.ImageModel);
            imageIRVM.ImageIR.ImageFusionnee = imageFusionnee;
            imageIRVM.ScreenshotImageFormesRefresh = true;
            this.mainViewModel = mainViewModel;
            this.imageIRVM = imageIRVM;
            this.imageNumVM = imageModelVM;
        }

        /// <summary>
        /// Reuses an existing fused model without relinking it to ImageIR. The empty property name
        /// notifies bindings that every property may have changed.
        /// </summary>
        public ImageFusionneeViewModel(MainViewModel mainViewModel, ImageFusionnee imageFusionnee, ImageIRViewModel imageIRVM, ImageModelViewModel imageModelVM)
        {
            this.imageFusionnee = imageFusionnee;
            this.mainViewModel = mainViewModel;
            this.imageIRVM = imageIRVM;
            this.imageNumVM = imageModelVM;

            OnPropertyChanged(String.Empty);
        }

        #endregion CONSTRUCTOR

        #region UTILS

        /// <summary>
        /// Effectue les opérations nécessaires sur un nouveau MdiChild (ajout à l'arborescence, ...)
        /// Renseigne les paramètres de l'objet en sortie heightMdiChild et widthMdiChild, de la taille de la fenêtre à ouvrir pour permettre à l'image fusionnée d'être affichée à la bonne taille
        /// </summary>
        /// <param name="contenuMdiChild"></param>
        /// <param name="imageFusionneeVM"></param>
        /// <param name="heightMdiChild"></param>
        /// <param name="widthMdiChild"></param>
        public static void ConfigureMdiChildImageFusionnee(ref UIElement contenuMdiChild, ImageFusionneeViewModel imageFusionneeVM, out double heightMdiChild, out double widthMdiChild,
                                                           out double minheightMdiChild, out double minwidthMdiChild)
        {
            const int taille_min = 80;

            // The max(300, …) term is at least 300, and the outer cap is 240. So the result is 240
            // unless the container height is smaller. With a 1000 x 600 container: max(300, 450) =
            // 450, min(450, 600) = 450, min(450, 240) = 240.
            double largeurReference = Math.Min(Math.Min(Math.Max(300, ((FrameworkElement)imageFusionneeVM.MainViewModel.MainWindow.Releve.Container).ActualWidth / 2 - ((FrameworkElement)imageFusionneeVM.MainViewModel.MainWindow.Releve.Container).ActualWidth * 0.05), ((FrameworkElement)imageFusionneeVM.MainViewModel.MainWindow.Releve.Container).ActualHeight), 240);

            FenetreImageFusionneeView window;
            window = new FenetreImageFusionneeView();
            contenuMdiChild = window;

            // prise en compte du rapport d'affichage hauteur largeur
            double coef_largeur_visu_cam = 1.0;
            double coef_largeur_minimal = 1.0;
            // Window proportions depend on the IR image height. Any height other than 80, 160 or
            // 240 keeps both coefficients at 1.0.
            switch (imageFusionneeVM.ImageIRVM.ChunkImgc.Hauteur)
            {
                case 80:
                    coef_largeur_visu_cam = 1.5;
                    break;

                case 160:
                    coef_largeur_visu_cam = 1.5;
                    coef_largeur_minimal = 0.75;
                    break;

                case 240:
                    coef_largeur_visu_cam = 2;
                    coef_largeur_minimal = 1.325;
                    break;
            }

            // With a reference of 240 and an IR height of 160, the width is 240 × 1.5 = 360.
            widthMdiChild = ((largeurReference)) * coef_largeur_visu_cam;
            // Height follows the visible photo's aspect ratio, plus the fixed control panel. For
            // largeurReference 240, a 640 x 480 photo and coefficient 2: 240 / 640 * 480 * 2 = 360, plus
            // the panel height.
            heightMdiChild = largeurReference / imageFusionneeVM.imageNumVM.ApercuImage.PixelWidth * imageFusionneeVM.imageNumVM.ApercuImage.PixelHeight * coef_largeur_visu_cam + window.PanelControl.Height.Value;
            // The minimum size always keeps the control panel fully visible, plus 80 px for the
            // image. At a height of 160 the minimum width is 80 × 0.75 = 60.
            minheightMdiChild = taille_min + window.PanelControl.Height.Value;
            minwidthMdiChild = taille_min * coef_largeur_minimal;
        }

        private void DoPositionnerAutomatiquement()
        {
            LancerCalculPositionnementImageIRsurImageNum();
        }

        private bool CanDoPositionnerAutomatiquement()
        {
            return CanPositionnerAutomatiquement;
        }

        /// <summary>
        /// Defers positioning until the child window has loaded, so MdiChild must already be set
        /// when this is called. Each call attaches another Loaded handler.
        /// </summary>
        public void PositionnerImageFusionneeOuvertureMdiChild()
        {
            ((FrameworkElement)MdiChild).Loaded += (s, e) =>
            {
                // When this flag is set, the offset is reset to zero and no correlation is run.
                if (imageIRVM.GrandeursPhysiques1958)
                {
                    PositionImgIRTopLeft = new Point(0, 0);
                }
                else
                {
                    PointInt positionSauvegardee = null;
                    // Calibration candidate, in half-scale coordinates: half of
                    // CamVisibleSaveBorder on both axes, using integer division. A border of 41
                    // gives (20, 20), which is applied as (40, 40).
                    PointInt positionCalibration = new PointInt(ImageIR.ChunkData.CamVisibleSaveBorder / 2, ImageIR.ChunkData.CamVisibleSaveBorder / 2);

                    // Start at -1 so that a missing saved offset keeps the lowest score.
                    double intercorrélationPositionSauvegardee = -1;
                    double intercorrélationCalibration = -1;

                    // The displayed contour overlay is computed once and cached on the model;
                    // later loads reuse it.
                    if (ContoursImageNumerique == null)
                    {
                        ContoursImageNumerique = DetectionContours.DetectionCoutoursBitmapSource(imageNumVM.ApercuImage, seuilAffichageContour, couleurAffichageContour);
                    }
                    CalculCorrelationPositionSauvegardeePositionCalibration(ref positionSauvegardee, positionCalibration, ref intercorrélationCalibration,
                        ref intercorrélationPositionSauvegardee);

                    // With no saved offset the calibration offset is always taken. On equal scores
                    // the saved offset wins.
                    if (positionSauvegardee == null || intercorrélationCalibration > intercorrélationPositionSauvegardee)
                    {
                        PositionImgIRTopLeft = new Point((double)positionCalibration.X / cooefficientTailleMatrice, (double)positionCalibration.Y / cooefficientTailleMatrice);
                    }
                    else
                    {
                        PositionImgIRTopLeft = new Point((double)positionSauvegardee.X / cooefficientTailleMatrice, (double)positionSauvegardee.Y / cooefficientTailleMatrice);
                    }
                }
            };
        }

        /// <summary>
        /// Builds half-scale edge matrices of both images and scores the calibration offset. If the
        /// camera has a saved offset, that offset is scored too. positionSauvegardee comes back
        /// unchanged when no entry exists. Each score is the correlation divided by the product of
        /// the two norms, both taken about the matrix means.
        /// </summary>
        private void CalculCorrelationPositionSauvegardeePositionCalibration(ref PointInt positionSauvegardee, PointInt positionCalibration, ref double intercorrélationCalibration,
            ref double intercorrélationPositionSauvegardee)
        {
            // The target width also applies AdjRationVisibleIr, so the IR pixels match the
            // ImageNum scale. A width of 320 with a ratio of 1.5 gives 320 × 0.5 × 1.5 = 240.
            BitmapImage imageIRbmp = Screenshot.BitmapImageFromBitmapSourceResized(ImageIRVM.ImageIR.ScreenshotImageInitialeNoirEtBlanc,
                (int)(ImageIRVM.ImageIR.ScreenshotImageInitialeNoirEtBlanc.PixelWidth * cooefficientTailleMatrice * ImageIRVM.ImageIR.ChunkData.AdjRationVisibleIr));
            byte[,] contoursImageNum = DetectionContours.DetectionContoursBytesArray(Screenshot.BitmapImageFromBitmapSourceResized(ImageNum.ApercuImage, (int)(ImageNum.ApercuImage.PixelWidth * cooefficientTailleMatrice)));
            // The means are computed once and passed to both the correlation and the norms, so
            // both are centred on the same values.
            double moyenne_contoursImageNum = ImagesIntercorrelation.MoyenneMatricielle(ref contoursImageNum);

            byte[,] contoursImageIR = DetectionContours.DetectionContoursBytesArray(imageIRbmp);
            double moyenne_contoursImageIR = ImagesIntercorrelation.MoyenneMatricielle(ref contoursImageIR);

            intercorrélationCalibration = ImagesIntercorrelation.Intercorrelation2Matrices(ref contoursImageNum, ref contoursImageIR, positionCalibration, moyenne_contoursImageNum, moyenne_contoursImageIR) / (Fusion.CalculsMatriciels.NormeMatricielle(ref contoursImageNum, moyenne_contoursImageNum) * Fusion.CalculsMatriciels.NormeMatricielle(ref contoursImageIR, moyenne_contoursImageIR));

            // The camera key is the expression IDENT_ + SENSID_. The search result is stored under
            // the same expression, so the saved offset is found here.
            if (mainViewModel.RelViewModel.GestionImageFusionneeViewModel.CorrespondanceNoSerieCameraPosition.ContainsKey(ImageIR.ChunkInfo.IDENT_ + ImageIR.ChunkInfo.SENSID_))
            {
                positionSauvegardee = mainViewModel.RelViewModel.GestionImageFusionneeViewModel.CorrespondanceNoSerieCameraPosition[ImageIR.ChunkInfo.IDENT_ + ImageIR.ChunkInfo.SENSID_];
            }

            if (positionSauvegardee != null)
            {
                intercorrélationPositionSauvegardee = ImagesIntercorrelation.Intercorrelation2Matrices(ref contoursImageNum, ref contoursImageIR, positionSauvegardee, moyenne_contoursImageNum, moyenne_contoursImageIR) / (Fusion.CalculsMatriciels.NormeMatricielle(ref contoursImageNum, moyenne_contoursImageNum) * Fusion.CalculsMatriciels.NormeMatricielle(ref contoursImageIR, moyenne_contoursImageIR));
            }
        }

        /// <summary>
        /// The flag makes a second click during a search do nothing. MdiChild.Content must be a
        /// FenetreImageFusionneeView, because its progress bar and ImageNum source are used.
        /// </summary>
        private void LancerCalculPositionnementImageIRsurImageNum()
        {
            if (CanPositionnerAutomatiquement)
            {
                CanPositionnerAutomatiquement = false;
                FenetreImageFusionneeView window = MdiChild.Content as FenetreImageFusionneeView;
                window.ProgressBar.Visibility = Visibility.Visible;

                if (ContoursImageNumerique == null)
                {
                    // Builds the overlay from the ImageNum shown in the window if no overlay has
                    // been cached yet.
                    ContoursImageNumerique = DetectionContours.DetectionCoutoursBitmapSource((BitmapSource)window.ImageNum.Source, seuilAffichageContour, couleurAffichageContour);
                }

                // Both images are prepared on the UI thread, at the same scales used in
                // CalculCorrelationPositionSauvegardeePositionCalibration.
                var imageIRbmp = Screenshot.BitmapImageFromBitmapSourceResized(ImageIRVM.ImageIR.ScreenshotImageInitialeNoirEtBlanc,
                    (int)(ImageIRVM.ImageIR.ScreenshotImageInitialeNoirEtBlanc.PixelWidth * cooefficientTailleMatrice * ImageIRVM.ImageIR.ChunkData.AdjRationVisibleIr));
                var imageNumbmp = Screenshot.BitmapImageFromBitmapSourceResized(ImageNum.ApercuImage, (int)(ImageNum.ApercuImage.PixelWidth * cooefficientTailleMatrice));

                // Frozen bitmaps can be read from the worker thread. Without freezing them, WPF
                // throws when another thread accesses them.
                imageIRbmp.Freeze();
                imageNumbmp.Freeze();

                System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                 {
                     // Runs the bounded search with bounds 40 and 40 off the UI thread. The
                     // progress bar is passed in so the search can report progress.
                     var position = ImagesIntercorrelation.IntercorrelationMaxBorned2ImagesAcceleree(imageNumbmp, imageIRbmp, 40, 40, window.ProgressBar);

                     // When no WPF Application object exists, the UI cannot be updated, so the
                     // thread ends itself instead.
                     if (System.Windows.Application.Current != null)
                     {
                         // Results are applied on the UI thread, where the bound properties and
                         // the progress bar may be changed.
                         System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             // Re-enables the command first. The half-scale offset is then
                             // converted to full scale, as on load.
                             CanPositionnerAutomatiquement = true;
                             PositionImgIRTopLeft = new Point((double)position.X / cooefficientTailleMatrice, (double)position.Y / cooefficientTailleMatrice);
                             // The IR display size is the preview size times AdjRationVisibleIr. A
                             // 320 x 240 preview with a ratio of 1.5 gives 480 x 360.
                             LargeurImageIR = ImageIR.ApercuImage.PixelWidth * ImageIR.ChunkData.AdjRationVisibleIr;
                             HauteurImageIR = ImageIR.ApercuImage.PixelHeight * ImageIR.ChunkData.AdjRationVisibleIr;

                             window.ProgressBar.Visibility = Visibility.Collapsed;
                             window.ProgressBar.Value = 0;

                             // Stores the half-scale offset for this camera, replacing any earlier
                             // one. It becomes the saved candidate the next time a fused window
                             // for this camera loads.
                             if (mainViewModel.RelViewModel.GestionImageFusionneeViewModel.CorrespondanceNoSerieCameraPosition.ContainsKey(ImageIR.ChunkInfo.IDENT_ + ImageIR.ChunkInfo.SENSID_))
                             {
                                 mainViewModel.RelViewModel.GestionImageFusionneeViewModel.CorrespondanceNoSerieCameraPosition[ImageIR.ChunkInfo.IDENT_ + ImageIR.ChunkInfo.SENSID_] = position;
                             }
                             else
                             {
                                 mainViewModel.RelViewModel.GestionImageFusionneeViewModel.CorrespondanceNoSerieCameraPosition.Add(ImageIR.ChunkInfo.IDENT_ + ImageIR.ChunkInfo.SENSID_, position);
                             }
                         }));
                     }
                     else
                     {
                         System.Threading.Thread.CurrentThread.Abort();
                     }
                 }));
                t.Start();
            }
        }

        #endregion UTILS
    }
}
