/*
 * Wraps an infrared image model (ImageIR) for the WPF UI. It exposes the image's temperature
 * statistics, palette bounds, isotherm settings, shapes, undo history, audio note and screenshot.
 * Most setters write through to imageIR, raise change notifications, recompute the bitmap and mark
 * the shapes screenshot as stale. The constructor casts the model, seeds the physical-quantities
 * cache, wraps existing shapes and builds the history and helper view models. A temperature
 * histogram (OxyPlot) is rebuilt whenever its property is read. Dragging its two red lines drives
 * AjustementMin/AjustementMax, and the instance listens to its own PropertyChanged to recolour or
 * regenerate that histogram.
 */
using Infralution.Localization.Wpf;
using Microsoft.Xaml.Behaviors;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using WeldaTix.Model.Images.Chunk;
using WeldaTix.View.ReleveView;
using WeldaTix.View.ReleveView.OutilsView;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.HistoriqueActions;
using WeldaTix.ViewModel.Rapport;
using WeldaTix.ViewModel.Releve.BluetoothViewModel;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WeldaTix.ViewModel.Releve.ImagesViewModel
{
    /// <summary>
    /// Almost all image state lives in imageIR; this class keeps only UI-side state such as the
    /// histogram, the audio player, sub-windows, the pointer text and the physical-quantities
    /// cache.
    /// </summary>
    class ImageIRViewModel : ImageModelViewModel, IMaterielViewModel
    {
        //Nombre de bâtonnets par défaut pour le diagramme de répartition thermique
        private int nbBars = 50;

        #region Les champs d'une ImageIRViewModel

        /// <summary>
        /// Built in the constructor from imageIR and exposed as GrandeursPhysiquesActuelles, which
        /// the property table binds through paths like "GrandeursPhysiquesActuelles.Emissivite".
        /// </summary>
        private GrandeursPhysiquesViewModel grandeursPhysiquesVM;
        /// <summary>
        /// Set once in the constructor; the constructor throws if the model is not an ImageIR, so
        /// this is non-null for any constructed instance.
        /// </summary>
        private ImageIR imageIR;

        //Les sous-vue
        private FenetreAjustementView fenetreAjustement = null;
        /// <summary>
        /// Closed and reset to null by MiseAJoursDeTout, like fenetreAjustement.
        /// </summary>
        private FenetreIsothermeView fenetreIsotherme = null;

        //Les ViewModel de formes
        private FormeCanvasViewModel formeCanvasViewModel;
        /// <summary>
        /// Kept in step with imageIR.Formes: AjouterForme and SupprimerForme update both, and the
        /// constructor fills it from the shapes already in the model.
        /// </summary>
        private ObservableCollection<FormeViewModel> listeFormeViewModel = new ObservableCollection<FormeViewModel>();

        //champs externes
        #region bluetooth
        ImageFusionneeViewModel imageFusionneeViewModel;
        /// <summary>
        /// Created as the last step of the constructor, after the calculation view model.
        /// </summary>
        TabBluetoothViewModel tabBluetooth;
        #endregion

        //Les champs utiles pour les commandes
        private ICommand bornesPaletteAutomatiques;
        /// <summary>
        /// Created lazily on first access of LecteurAudio, like the other command fields.
        /// </summary>
        private ICommand lecteurAudio;

        /// <summary>
        /// Only returned by PointeurVisibility when a pointer text exists and the release view
        /// allows the pointer; otherwise Hidden wins.
        /// </summary>
        private Visibility pointeurVisibility;
        /// <summary>
        /// Empty string means no reading under the mouse and hides the pointer.
        /// </summary>
        private String pointeur = "";
        /// <summary>
        /// A list holding a single PlotModel at index 0; null until PlotDistributionTemperature is
        /// first read and reset to null by MiseAJoursDeTout, so every user checks for null or runs
        /// only after a read.
        /// </summary>
        private List<PlotModel> plotDistributionTemperature;
        /// <summary>
        /// Pack URI of the icon returned by Icone; a new BitmapImage is built from it on every
        /// read.
        /// </summary>
        private string urlIcon;

        //Champs pour le player audio
        private MediaPlayer player;
        /// <summary>
        /// Set by DoLecteurAudio and cleared when playback ends; it decides whether the next
        /// command click plays or stops and which icon IconePlayer returns.
        /// </summary>
        private bool playerIsPlaying;
        //Champ historique
        private ObservableCollection<ligneTableau> listeProprieteAAfficher = new ObservableCollection<ligneTableau>();
        //historique
        UndoRedo historique;
        /// <summary>
        /// Undo and redo commands built lazily; each moves the history by one step and is enabled
        /// through IsUndoPossible / IsRedoPossible.
        /// </summary>
        ICommand precedent;
        ICommand suivant;


        // champs pour le cache des grandeurs physiques
        private bool screenshotImageFormesRefresh = true;
        /// <summary>
        /// True when imageIR.Origin &gt; 0; this decides whether the atmosphere temperature and
        /// window transmittance rows are added to the property table.
        /// </summary>
        private bool grandeursPhysiques1958;
        /// <summary>
        /// Maps a set of physical quantities to its temperature array; seeded in the constructor
        /// with a copy of the current temperatures and handed to
        /// CalculsGrandeursPhysiquesViewModel.
        /// </summary>
        Dictionary<GrandeursPhysiques, float[,]> cacheGrandeursPhysiques = new Dictionary<GrandeursPhysiques, float[,]>();
        /// <summary>
        /// Built at the end of the constructor from this instance, the cache, the initial
        /// quantities, the raw image chunk data and the camera min/max.
        /// </summary>
        CalculsGrandeursPhysiquesViewModel calculsGrandeursPhysiquesViewModel;
        /// <summary>
        /// Path of the sound note next to the image file, derived in the constructor; read by the
        /// audio command and its CanExecute.
        /// </summary>
        string wavPath;

        /// <summary>
        /// Toggle command for the isotherm overlay; always enabled.
        /// </summary>
        private ICommand isothermeOpacitySwitch;

        /// <summary>
        /// Stored and returned as is; nothing in this class reads it.
        /// </summary>
        ImageModelViewModel imageNumVM;
        #endregion

        #region Getters de Champs Autre
        public ImageFusionneeViewModel ImageFusionneeViewModel { get => imageFusionneeViewModel; set => imageFusionneeViewModel = value; }
        public TabBluetoothViewModel TabBluetooth => tabBluetooth;
        /// <summary>
        /// Raw temperatures; the histogram takes its width and height from this array but its
        /// values from TemperaturesAffiches, so both arrays must share one shape.
        /// </summary>
        public float[,] TemperaturesActuelles => imageIR.TemperaturesActuelles;
        public float[,] TemperaturesAffiches => imageIR.TemperaturesAffiches;

        //Temperatures actuelles
        public float TempMin => imageIR.TempMin;
        public float TempMax => imageIR.TempMax;
        /// <summary>
        /// Plain aliases of TempMin and TempMax, notified separately in UniteTemperatureMiseAJours.
        /// </summary>
        public float TempMinIso => TempMin;
        public float TempMaxIso => TempMax;
        public float TempMinCamera => imageIR.TempMinCamera;
        public float TempMaxCamera => imageIR.TempMaxCamera;
        public Point TempMinPoint => imageIR.TempMinPoint;
        public Point TempMaxPoint => imageIR.TempMaxPoint;

        public float TempMoy => imageIR.TempMoy;
        /// <summary>
        /// There is no equality check: every assignment, including each mouse move of the
        /// histogram's max line, notifies the palette bound and recomputes the bitmap.
        /// </summary>
        public float AjustementMax
        {
            get { return imageIR.AjustementMax; }
            set
            {
                imageIR.AjustementMax = value;
                OnPropertyChanged("AjustementMax");
                OnPropertyChanged("BorneSupPalette");
                OnPropertyChanged("BitmapPalette");
                // Recomputed after the notifications so the image shows the new palette range;
                // raising BitmapPalette also makes PropertyChangedFunction recolour the histogram
                // bars.
                RecalculerBitmap();
                ScreenshotImageFormesRefresh = true;
            }
        }
        /// <summary>
        /// Same path as AjustementMax, but for the lower bound, and refreshes BorneInfPalette;
        /// driven by the histogram's min line.
        /// </summary>
        public float AjustementMin
        {
            get { return imageIR.AjustementMin; }
            set
            {
                imageIR.AjustementMin = value;
                OnPropertyChanged("AjustementMin");
                OnPropertyChanged("BorneInfPalette");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
                ScreenshotImageFormesRefresh = true;
            }
        }
        /// <summary>
        /// Nullable upper isotherm bound; each assignment redraws the bitmap and palette preview.
        /// </summary>
        public float? IsothermeMax
        {
            get { return imageIR.IsothermeMax; }
            set
            {
                imageIR.IsothermeMax = value;
                OnPropertyChanged("IsothermeMax");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
                ScreenshotImageFormesRefresh = true;
            }
        }
        public float? IsothermeMin
        {
            get { return imageIR.IsothermeMin; }
            set
            {
                imageIR.IsothermeMin = value;
                OnPropertyChanged("IsothermeMin");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
                ScreenshotImageFormesRefresh = true;
            }
        }
        public float? IsothermeMaxAffichage => imageIR.IsothermeMaxAffichage;
        public float? IsothermeMinAffichage => imageIR.IsothermeMinAffichage;
        /// <summary>
        /// Nullable alpha of the isotherm overlay; 0 hides it, and DoIsothermeOpacitySwitch toggles
        /// between 0 and 255. It also notifies the switch label and angle, which are derived from
        /// it.
        /// </summary>
        public byte? IsothermeOpacity
        {
            get { return imageIR.IsothermeOpacity; }
            set
            {
                imageIR.IsothermeOpacity = value;
                OnPropertyChanged("IsothermeOpacity");
                OnPropertyChanged("IsothermeOpacitySwitchLabel");
                OnPropertyChanged("IsothermeOpacitySwitchAngle");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
                ScreenshotImageFormesRefresh = true;
            }
        }
        /// <summary>
        /// A null opacity compares as not greater than 0, so null shows the "Activer" label, the
        /// same as 0.
        /// </summary>
        public string IsothermeOpacitySwitchLabel => (IsothermeOpacity > 0) ? MainViewModel.RmReleve.GetString("Désactiver") : MainViewModel.RmReleve.GetString("Activer");
        /// <summary>
        /// 0 when the isotherm is active and 180 otherwise, so a bound icon can be rotated to show
        /// the switch state.
        /// </summary>
        public int IsothermeOpacitySwitchAngle => (IsothermeOpacity > 0) ? 0 : 180;
        public Couleur IsothermeColor
        {
            get { return imageIR.IsothermeColor; }
            set
            {
                imageIR.IsothermeColor = value;
                OnPropertyChanged("IsothermeColor");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
                ScreenshotImageFormesRefresh = true;
            }
        }
        /// <summary>
        /// Read-only here; their notifications come from the AjustementMax/AjustementMin setters
        /// and from CalculerStatMateriel.
        /// </summary>
        public float BorneSupPalette => imageIR.BorneSupPalette;
        public float BorneInfPalette => imageIR.BorneInfPalette;
        public Dictionary<GrandeursPhysiques, float[,]> CacheGrandeursPhysiques => cacheGrandeursPhysiques;
        public ChunkData ChunkData => imageIR.ChunkData;

        public ChunkImgc ChunkImgc => imageIR.ChunkImgc;

        public ChunkInfo ChunkInfo => imageIR.ChunkInfo;
        public GrandeursPhysiquesViewModel GrandeursPhysiquesActuelles => grandeursPhysiquesVM;
        public GrandeursPhysiques GrandeursPhysiquesInitiales => imageIR.GrandeursPhysiquesInitiales;

        public InformationsCampagne InformationsDeCampagne
        {
            get { return imageIR.InformationsDeCampagne; }
            set
            {
                imageIR.InformationsDeCampagne = value;
                OnPropertyChanged("InformationsDeCampagne");
            }
        }
        /// <summary>
        /// Notifies BitmapPalette, and PropertyChangedFunction reacts to both names by recolouring
        /// the histogram bars.
        /// </summary>
        public e_Palette NumeroPalette
        {
            get { return imageIR.NumeroPalette; }
            set
            {
                imageIR.NumeroPalette = value;
                OnPropertyChanged("NumeroPalette");
                OnPropertyChanged("BitmapPalette");
                ScreenshotImageFormesRefresh = true;
            }
        }

        public BitmapSource BitmapPalette => imageIR.BitmapPalette;

        public Palette Palettes => imageIR.Palettes;
        /// <summary>
        /// The getter rebuilds the whole plot (axes, bars, draggable lines) on every read, so each
        /// binding read replaces the previous PlotModel. The setter writes index 0 directly, which
        /// requires the list to have been created by an earlier read.
        /// </summary>
        public PlotModel PlotDistributionTemperature
        {
            get
            {
                GenererPlotDistributionTemperature();
                return plotDistributionTemperature[0];
            }
            set
            {
                plotDistributionTemperature[0] = value;
                OnPropertyChanged("PlotDistributionTemperature");
            }
        }

        /// <summary>
        /// Stored so MiseAJoursDeTout can close an open adjustment window.
        /// </summary>
        public FenetreAjustementView FenetreAjustement
        {
            get { return fenetreAjustement; }
            set
            {
                fenetreAjustement = value;
                OnPropertyChanged("FenetreAjustement");
            }
        }
        public FenetreIsothermeView FenetreIsotherme
        {
            get { return fenetreIsotherme; }
            set
            {
                fenetreIsotherme = value;
                OnPropertyChanged("FenetreIsotherme");
            }
        }
        /// <summary>
        /// Notifies only when a different instance is assigned.
        /// </summary>
        public FormeCanvasViewModel FormeCanvasViewModel
        {
            get { return formeCanvasViewModel; }
            set
            {
                if (formeCanvasViewModel != value)
                {
                    formeCanvasViewModel = value;
                    OnPropertyChanged("FormeCanvas");
                }
            }
        }

        public ImageIR ImageIR => imageIR;

        #endregion

        #region Commandes
        /// <summary>
        /// Enabled only while CanDoBornesPaletteAutomatiques finds the histogram lines away from
        /// the extreme bars.
        /// </summary>
        public ICommand BornesPaletteAutomatiques =>  bornesPaletteAutomatiques ?? (bornesPaletteAutomatiques = new RelayCommand(() => { DoBornesPaletteAutomatiques(); }, () => CanDoBornesPaletteAutomatiques()));
        public ICommand LecteurAudio => lecteurAudio ?? (lecteurAudio = new RelayCommand(() => { DoLecteurAudio(); }, () => CanDoLecteurAudio()));
        #endregion

        public ICommand IsothermeOpacitySwitch => isothermeOpacitySwitch ?? (isothermeOpacitySwitch = new RelayCommand(() => { DoIsothermeOpacitySwitch(); }, () => { return true; }));
        public bool GrandeursPhysiques1958
        {
            get { return grandeursPhysiques1958; }
            set
            {
                grandeursPhysiques1958 = value;
                OnPropertyChanged("GrandeursPhysiques1958");
            }
        }
        /// <summary>
        /// PointeurVisibility depends on this text, so both notifications are raised on each
        /// change.
        /// </summary>
        public String Pointeur
        {
            get { return pointeur; }
            set
            {
                if (pointeur != value)
                {
                    pointeur = value;
                    OnPropertyChanged("Pointeur");
                    OnPropertyChanged("PointeurVisibility");
                }
            }
        }
        /// <summary>
        /// The stored value is used only when there is pointer text and the release view allows the
        /// pointer; otherwise Hidden is returned.
        /// </summary>
        public Visibility PointeurVisibility
        {
            get
            {
                if ((Pointeur == "") || (!MainViewModel.RelViewModel.AutorisePointeur)) { return Visibility.Hidden; }
                return pointeurVisibility;
            }
            set
            {
                if (pointeurVisibility != value)
                {
                    pointeurVisibility = value;
                    OnPropertyChanged("PointeurVisibility");
                }
            }
        }
        /// <summary>
        /// The assigned value is ignored: Visible is always recomputed from imageIR.Origin, true
        /// when it is greater than 0.
        /// </summary>
        public Boolean TransmitanceEtTempHublot
        {
            get { return imageIR.Visible; }
            set
            {
                if (imageIR.Origin > 0) { imageIR.Visible = true; }
                else { imageIR.Visible = false; }
                OnPropertyChanged("TranmitanceEtTempHulbot");
            }
        }
        /// <summary>
        /// Writes and notifies only on a real change; MaxVisible below follows the same rule.
        /// </summary>
        public Boolean MinVisible
        {
            get { return imageIR.MinVisible; }
            set
            {
                if (MinVisible != value)
                {
                    imageIR.MinVisible = value;
                    OnPropertyChanged("MinVisible");
                }
            }
        }
        public Boolean MaxVisible
        {
            get { return imageIR.MaxVisible; }
            set
            {
                if (MaxVisible != value)
                {
                    imageIR.MaxVisible = value;
                    OnPropertyChanged("MaxVisible");
                }
            }
        }
        /// <summary>
        /// The new correction goes through RecalculerTempEtStat on the model rather than a plain
        /// assignment, then every temperature-bearing property is re-announced through
        /// UniteTemperatureMiseAJours.
        /// </summary>
        public float TempCorrection
        {
            get { return imageIR.TempCorrection; }
            set
            {
                imageIR.RecalculerTempEtStat(value);
                OnPropertyChanged("TemperaturesActuelles");
                this.UniteTemperatureMiseAJours();
            }
        }
        public ObservableCollection<FormeViewModel> ListeFormeViewModel { get => listeFormeViewModel; set { listeFormeViewModel = value; OnPropertyChanged("ListeFormeViewModel"); } }
        /// <summary>
        /// A new BitmapImage is created from urlIcon on every read.
        /// </summary>
        public BitmapImage Icone => new BitmapImage(new Uri(urlIcon));

        /// <summary>
        /// Shows the speaker icon while idle and the stop icon while playing; DoLecteurAudio and
        /// DoMediaEnded raise its notification after changing playerIsPlaying.
        /// </summary>
        public BitmapImage IconePlayer
        {
            get
            {
                if (!playerIsPlaying)
                {
                    return new BitmapImage(new Uri(@"pack://application:,,,/CamReport;component/Ressources/Icones/HautParleur25x20.png"));
                }
                else
                {
                    return new BitmapImage(new Uri(@"pack://application:,,,/CamReport;component/Ressources/Icones/Symbols_Stop_32xLG.png"));
                }
            }
        }
        /// <summary>
        /// Cached capture of the image with its shapes, produced by ScreenshotImagesIR.
        /// </summary>
        public BitmapSource ScreenshotImageFormes 
        { 
            get { return imageIR.ScreenshotImageFormes; }
            set
            {
                imageIR.ScreenshotImageFormes  = value;
                OnPropertyChanged(nameof(ScreenshotImageFormes));
            }
        }
        /// <summary>
        /// True means the cached screenshot is out of date; palette, isotherm, adjustment and shape
        /// changes set it, and ScreenshotImagesIR clears it.
        /// </summary>
        public Boolean ScreenshotImageFormesRefresh { get => screenshotImageFormesRefresh; set { screenshotImageFormesRefresh = value; OnPropertyChanged("ScreenshotImageFormesRefresh"); } }
        public UndoRedo Historique { get => historique; }
        public ObservableCollection<ligneTableau> ListeProprieteAAfficher { get => listeProprieteAAfficher; }
        /// <summary>
        /// Undo of a single step; the command is enabled only while the history reports an undo is
        /// possible.
        /// </summary>
        public ICommand Precedent => precedent ?? (precedent = new RelayCommand(() => { Historique.Undo(1); },() => Historique.IsUndoPossible()));
        public ICommand Suivant => suivant ?? (suivant = new RelayCommand(() => { Historique.Redo(1); }, () => Historique.IsRedoPossible()));
        public CalculsGrandeursPhysiquesViewModel CalculsGrandeursPhysiquesViewModel => calculsGrandeursPhysiquesViewModel;
        public string WavPath { get => wavPath; set { wavPath = value; OnPropertyChanged("WavPath"); } }

        #region getters setters sauvegarde
 
        /// <summary>
        /// Shape counters passed straight through to the model, with no change notification.
        /// </summary>
        public int NbEllipse { get => ImageIR.NbEllipse; set { ImageIR.NbEllipse = value; } }
        public int NbRectangle { get => ImageIR.NbRectangle; set { ImageIR.NbRectangle = value; } }
        public int NbPoint { get => ImageIR.NbPoint; set { ImageIR.NbPoint = value; } }
        public int NbPolygone { get => ImageIR.NbPolygone; set { ImageIR.NbPolygone = value; } }
        public int NbPolyline { get => ImageIR.NbPolyline; set { ImageIR.NbPolyline = value; } }

        public ImageModelViewModel ImageNumVM { get => imageNumVM; set { imageNumVM = value; } }

        #endregion

        #region Override De ImageModelViewModel
        /// <summary>
        /// Sizes the MDI window to the zoom percentage of the 100% display size. Only the image
        /// part is scaled; the palette width is added back unscaled. If MdiChild is null or the
        /// value is not positive, the field is kept and only the notification is raised.
        /// </summary>
        public override double ZoomCoef
        {
            get { return zoomCoef; }
            set
            {
                if (MdiChild != null && value > 0)
                {
                    zoomCoef = value;
                    //Pour éviter que L'image ne fasse toute la taille de la fenêtre
                    double heightSouhaitee = zoomCoef * height100PerDisplay / 100.0;
                    double widthSouhaitee = zoomCoef * ((width100PerDisplay) - RecupererTaillePalette()) / 100.0;

                    // Example: height100PerDisplay 400 and zoom 150 give a desired height of 600,
                    // so the window becomes 600 plus the caption height, provided the width test
                    // also passes.
                    if (MdiChild.MinHeight < heightSouhaitee && MdiChild.MinWidth - RecupererTaillePalette() < widthSouhaitee)
                    {
                        MdiChild.Height = heightSouhaitee + SystemParameters.CaptionHeight;
                        MdiChild.Width = widthSouhaitee + RecupererTaillePalette();
                    }
                    else
                    {
                        // When the target would be under the minimum size, the window is set to
                        // its minimum size and the zoom is recomputed from MinHeight: MinHeight
                        // 200 with height100PerDisplay 400 gives zoomCoef 50.
                        MdiChild.Height = MdiChild.MinHeight + SystemParameters.CaptionHeight;
                        MdiChild.Width = MdiChild.MinWidth;
                        zoomCoef = (MdiChild.MinHeight / height100PerDisplay) * 100;
                    }
                }
                OnPropertyChanged(nameof(ZoomCoef));
            }
        }
        /// <summary>
        /// Uses the same size test as the ZoomCoef setter without resizing anything; false above
        /// ZoomCoefMax, when there is no MDI window, or when the result would be under the minimum
        /// size.
        /// </summary>
        public override bool CanDoZoom(double zoom)
        {
            if (MdiChild != null)
            {
                if (zoom > ZoomCoefMax) { return false; }
                double heightSouhaitee = zoom * height100PerDisplay / 100.0;
                double widthSouhaitee = zoom * ((width100PerDisplay) - RecupererTaillePalette()) / 100.0;

                if ((MdiChild.MinHeight < heightSouhaitee) && (MdiChild.MinWidth - RecupererTaillePalette() < widthSouhaitee)) { return true; }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Stores the reference size for 100% and then applies zoom 100 through the property
        /// setter, so the window is resized to match.
        /// </summary>
        public override void SetHeightWidth100Percent(double height, double width)
        {
            height100PerDisplay = height;
            width100PerDisplay = width;
            zoomCoef = 100;
            ZoomCoef = 100;
        }

        #endregion

        #region Constructeurs
        /// <summary>
        /// Order matters: GrandeursPhysiques1958 must be set before CreeListeProprieteAAfficher,
        /// and the shape list must exist before the history and the report hook use it.
        /// </summary>
        public ImageIRViewModel(ImageModel image, MainViewModel mainVM) : base(image,mainVM)
        {
            imageIR = image as ImageIR;
            // Any other ImageModel subtype is rejected with a FormatException, so imageIR is never
            // null afterwards.
            if (imageIR == null)
            {
                throw new FormatException("image n'est pas au format ImageIR !");
            }

            // on crée l'objet grandeursPhysiquesVM pour permettre la récupération des informations sur les grandeurs physiques pour l'affichage
            this.grandeursPhysiquesVM = new GrandeursPhysiquesViewModel(imageIR);

            // Origin > 0 selects the extended set of physical quantities; this flag is read once
            // by CreeListeProprieteAAfficher.
            if (imageIR.Origin > 0)
            {
                GrandeursPhysiques1958 = true;
            }
            else
            {
                GrandeursPhysiques1958 = false;
            }

            // création des Temperatures
            float[,] temperatures1958ActuellesAjustees = new float[imageIR.TemperaturesActuelles.GetLength(0), imageIR.TemperaturesActuelles.GetLength(1)];
            // Array.Copy treats both 2-D arrays of the same rank as flat element sequences, so the
            // whole grid is copied and the cached array does not share storage with the model's
            // array.
            Array.Copy(imageIR.TemperaturesActuelles, temperatures1958ActuellesAjustees, imageIR.TemperaturesActuelles.Length);

            // The cache key is a separate GrandeursPhysiques built from the current quantities;
            // the copied temperatures are stored under it.
            GrandeursPhysiques grandeursPhysiques = new GrandeursPhysiques(this.imageIR.GrandeursPhysiquesActuelles);
            CacheGrandeursPhysiques.Add(grandeursPhysiques, temperatures1958ActuellesAjustees);

            // The instance listens to its own notifications so palette and temperature changes
            // update the histogram; the handler does nothing while no plot exists.
            PropertyChanged += PropertyChangedFunction;

            //initialisation de FormeCanvas
            formeCanvasViewModel = new FormeCanvasViewModel(this);

            // Pack URI of the generic image icon used by Icone.
            urlIcon = @"pack://application:,,,/CamReport;component/Ressources/Icones/image.png";

            // Replaces the image file's extension with ".wav": "C:\r\img.abc" becomes
            // "C:\r\img.wav". A path without an extension simply gets ".wav" appended, since
            // GetExtension then returns an empty string.
            wavPath = Uri.LocalPath.Substring(0, Uri.LocalPath.Length - Path.GetExtension(Uri.LocalPath).Length) + ".wav";
            // Any addition or removal in the shape list refreshes the graph list of the report's
            // resource tab, so MainViewModel.RapViewModel.RessourceTabViewModel must already
            // exist.
            ListeFormeViewModel.CollectionChanged += this.MainViewModel.RapViewModel.RessourceTabViewModel.UpdateBindingGrapheList;
            historique = new UndoRedo(this);
            // Builds the rows of the property table; the rows depend on GrandeursPhysiques1958
            // computed above.
            CreeListeProprieteAAfficher();

            // Shapes already stored in the model are wrapped here without being added to
            // imageIR.Formes again.
            if (imageIR.Formes.Count > 0)
            {
                CompleteListeForme(imageIR.Formes);
            }

            // An empty property name tells WPF bindings that every property of this instance may
            // have changed.
            OnPropertyChanged(String.Empty);

            // initialisation du cacheGrandeursPhysiques

            this.calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this, CacheGrandeursPhysiques, GrandeursPhysiquesInitiales, imageIR.ChunkImgc.Donnees, imageIR.TempMinCamera, imageIR.TempMaxCamera);
            // Created last, once the cache and the calculation view model are in place.
            this.tabBluetooth = new TabBluetoothViewModel(this);
        }
        /// <summary>
        /// Width of the palette strip in the hosting release window, used to exclude it from zoom
        /// scaling. It returns 0 when the window content is of another type or when any access
        /// fails, for example when MdiChild is still null.
        /// </summary>
        private double RecupererTaillePalette()
        {
            try
            {
                var fenetreReleve = MdiChild.Content as FenetreReleveView;
                if (fenetreReleve != null)
                {
                    return fenetreReleve.ZonePalette.ActualWidth;
                }
                return 0;
            }
            catch (Exception) { return 0; }
        }

        #endregion

        #region Complétion des Listes des Vues à partir des ImageModel

        /// <summary>
        /// Wraps each model shape in the view model matching its runtime type; shapes of any other
        /// type are skipped without error.
        /// </summary>
        private void CompleteListeForme(List<FormeModel> listFormeModel)
        {
            foreach (var forme in listFormeModel)
            {
                FormeViewModel tmp;
                if (forme is EllipseModel)
                {
                    tmp = new EllipseViewModel(this, forme);
                    ListeFormeViewModel.Add(tmp);
                }
                else if (forme is RectangleModel)
                {
                    tmp = new RectangleViewModel(this, forme);
                    ListeFormeViewModel.Add(tmp);
                }
                else if (forme is PolylineModel)
                {
                    tmp = new PolylineViewModel(this, forme);
                    ListeFormeViewModel.Add(tmp);
                }
                else if (forme is PolygoneModel)
                {
                    tmp = new PolygoneViewModel(this, forme);
                    ListeFormeViewModel.Add(tmp);
                }
                else if (forme is PointModel)
                {
                    tmp = new PointViewModel(this, forme);
                    ListeFormeViewModel.Add(tmp);
                }

            }
        }
        #endregion
        #region Constructeur pour la propriete listeProprieteAAfficher

        /// <summary>
        /// Each row binds a property path on this instance to a localized label and an optional
        /// unit converter; the atmosphere temperature and window transmittance rows exist only for
        /// images with Origin &gt; 0.
        /// </summary>
        private void CreeListeProprieteAAfficher()
        {
            listeProprieteAAfficher.Add(new ligneTableau { Path = "Nom", Nom = MainViewModel.RmReleve.GetString("NomDeLImage") });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "TempMin", Nom = MainViewModel.RmReleve.GetString("TempératureMinimale"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "TempMax", Nom = MainViewModel.RmReleve.GetString("TempératureMaximale"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "TempMoy", Nom = MainViewModel.RmReleve.GetString("TempératureMoyenne"), Converter = new TemperatureConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.Emissivite", Nom = MainViewModel.RmReleve.GetString("Emissivite"), Converter = new EmissiviteConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.Humidite", Nom = MainViewModel.RmReleve.GetString("Humidité"), Converter = new HumiditeConverter() });
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.TempAmbiante", Nom = MainViewModel.RmReleve.GetString("TempératureAmbiante"), Converter = new TemperatureConverter() });
            if (GrandeursPhysiques1958)
            {
                listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.TempAtm", Nom = MainViewModel.RmReleve.GetString("TempératureAtmosphère"), Converter = new TemperatureConverter() });
                listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.TransHublot", Nom = MainViewModel.RmReleve.GetString("TransmitanceDuHublot"), Converter = new TransmittanceConverter() });
            }
            listeProprieteAAfficher.Add(new ligneTableau { Path = "GrandeursPhysiquesActuelles.DistanceEffective", Nom = MainViewModel.RmReleve.GetString("DistanceEffective"), Converter = new DistanceConverter() });
        }
        #endregion
        #region Fonctions de ImageIRViewModel
        /// <summary>
        /// TempMin/TempMax changes trigger both branches: the bars are first recoloured and then
        /// the whole plot is regenerated, and the notification makes the bound view read, and so
        /// rebuild, the plot again.
        /// </summary>
        private void PropertyChangedFunction(object sender, PropertyChangedEventArgs e)
        {
            //Quand on change la palette, on change ecalement les couleurs des barres du diagrame de distributiont thermique
            if (plotDistributionTemperature != null && (e.PropertyName == "NumeroPalette" || e.PropertyName == "BitmapPalette" || e.PropertyName == "TempMin" || e.PropertyName == "TempMax"))
            {
                MAJColorsPlotDistributionTemperature();
            }

            //Quand on change les bornes on recalcule le diagramme de distributiont thermique
            if (plotDistributionTemperature != null && (e.PropertyName == "TempMin" || e.PropertyName == "TempMax"))
            {
                GenererPlotDistributionTemperature();
                OnPropertyChanged("PlotDistributionTemperature");
            }
        }

        /// <summary>
        /// The model rebuilds its bitmap, then ApercuImage is announced so the preview rebinds.
        /// </summary>
        public void RecalculerBitmap()
        {
            imageIR.RecalculerBitmap();
            OnPropertyChanged("ApercuImage");
        }

        /// <summary>
        /// Displayed temperatures are recomputed first, then statistics from them, then the bitmap
        /// from both; a wait cursor is shown for the duration.
        /// </summary>
        public void MAJTemperaturesActuelles()
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            imageIR.CalculTemperaturesAffiche();
            CalculerStatMateriel();
            RecalculerBitmap();
            Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Same sequence as MAJTemperaturesActuelles for a shape being dragged, without the wait
        /// cursor, as it runs during interaction.
        /// </summary>
        public void MAJTemperaturesActuellesFormeDragStarted(FormeViewModel formeVM)
        {
            imageIR.CalculTemperaturesAfficheFormeDragStarted(formeVM.FormeModel);
            CalculerStatMateriel();
            RecalculerBitmap();
        }
        /// <summary>
        /// Replaces the plot with a new one-slot list, then adds axes, bars and the two lines in
        /// that order; later code relies on annotation 0 being the min line and 1 the max line.
        /// </summary>
        public void GenererPlotDistributionTemperature()
        {
            plotDistributionTemperature = new List<PlotModel>();
            plotDistributionTemperature.Add(null);
            plotDistributionTemperature[0] = new PlotModel();
            GenererPlotDistributionTemperature_Axes();
            GenererPlotDistributionTemperature_Donnees();
            GenererPlotDistributionTemperature_Annotations();
        }
        /// <summary>
        /// Category axis with one label per bar, where only the first (TempMin) and last (TempMax)
        /// are filled: 1 + 48 blanks + 1 = 50 labels for nbBars = 50.
        /// </summary>
        private void GenererPlotDistributionTemperature_Axes()
        {
            plotDistributionTemperature[0].Axes.Clear();

            CategoryAxis axeTemp = new CategoryAxis
            {
                Title = MainViewModel.RmReleve.GetString("Temperature"),
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                GapWidth = 0,
                TickStyle = OxyPlot.Axes.TickStyle.None,
                Position = AxisPosition.Bottom,
                IsZoomEnabled = false,
                Key = "Temp"
            };
            TemperatureConverter tempConverter = new TemperatureConverter();
            // The converter is called with 2 as its parameter and the invariant culture, the same
            // call used for the pointer text.
            axeTemp.Labels.Add(tempConverter.Convert(imageIR.TempMin, null, 2, CultureInfo.InvariantCulture).ToString());
            for (int i = 1; i < nbBars - 1; i++)
            {
                axeTemp.Labels.Add("");
            }
            axeTemp.Labels.Add(tempConverter.Convert(imageIR.TempMax, null, 2, CultureInfo.InvariantCulture).ToString());

            plotDistributionTemperature[0].Axes.Add(axeTemp);

            // Value axis for the share of pixels per bar, in percent, starting at 0.
            LinearAxis axeData = new LinearAxis
            {
                Title = "%",
                AbsoluteMinimum = 0,
                MinimumPadding = 0,
                Position = AxisPosition.Left,
                TickStyle = OxyPlot.Axes.TickStyle.Outside,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                IsZoomEnabled = false,
                Key = "Data"
            };
            plotDistributionTemperature[0].Axes.Add(axeData);
        }
        /// <summary>
        /// Counts pixels of the displayed temperatures into nbBars equal-width bins between TempMin
        /// and TempMax, colours each bin from the palette at its centre, and turns counts into
        /// percentages.
        /// </summary>
        private void GenererPlotDistributionTemperature_Donnees()
        {
            this.plotDistributionTemperature[0].Series.Clear();
            // The axis keys tie the series to the two axes created in
            // GenererPlotDistributionTemperature_Axes.
            BarSeries serieBarres = new BarSeries { XAxisKey = "Data", YAxisKey = "Temp" };
            List<BarItem> data = new List<BarItem>();

            for (int i = 0; i < nbBars; i++)
            {
                data.Add(new BarItem { Value = 0 });
            }


            int taille_tab_x = TemperaturesActuelles.GetLength(1);
            int taille_tab_y = TemperaturesActuelles.GetLength(0);
            int nb_data = 0;
            for (int y = 0; y < taille_tab_y; y++)
            {
                for (int x = 0; x < taille_tab_x; x++)
                {
                    int place;
                    if (TempMax > TempMin)
                    {
                        // With TempMin 20, TempMax 30 and 50 bars, 25° lands in bin (5 × 50 / 10)
                        // = 25. When max equals min, every pixel goes to bin 0.
                        place = (int)((TemperaturesAffiches[y, x] - TempMin) * nbBars / (TempMax - TempMin));
                    }
                    else { place = 0; }
                    // A pixel exactly at TempMax computes bin 50, which does not exist, so it is
                    // folded into the last bin, 49.
                    place = (place == nbBars) ? place - 1 : place;
                    data[place].Value++;
                    nb_data++;
                }
            }
            int j = 0;
            foreach (BarItem bi in data)
            {
                // Colour is taken at the bin centre: with 20 to 30° and 50 bars, bin 0 uses 20 +
                // 0.2 × 0.5 = 20.1°.
                float tempMoyPlace = ((TempMax - TempMin) / nbBars) * (j + 0.5f) + TempMin;
                bi.Color = Palette.ConvertCouleurToOxyColor(Palettes.CouleurTemperaturePalette(TempMin, TempMax, BorneInfPalette, BorneSupPalette, tempMoyPlace, NumeroPalette, IsothermeMin, IsothermeMax, IsothermeOpacity, IsothermeColor));
                // Example: 100 of 400 pixels gives 25%. With an empty temperature array nb_data is
                // 0 and each value becomes NaN.
                bi.Value = (bi.Value / nb_data) * 100;
                serieBarres.Items.Add(bi);
                j++;
            }
            this.plotDistributionTemperature[0].Series.Add(serieBarres);
        }
        /// <summary>
        /// Places the two draggable red lines in bar-index units. With 20 to 30° and 50 bars (0.2°
        /// per bar), AjustementMin 22 gives X 10 and AjustementMax 28 gives 30 − 1 = 29, since the
        /// max line sits on the last bar inside the range.
        /// </summary>
        private void GenererPlotDistributionTemperature_Annotations()
        {
            int zoomOnFocus = 4;
            float differenceDeTempParBar = (TempMax - TempMin) / nbBars;
            int minLinePointX = (int)((AjustementMin - TempMin) / differenceDeTempParBar);
            int maxLinePointX = (int)((AjustementMax - TempMin) / differenceDeTempParBar) - 1;
            var lineAnnotationMin = new LineAnnotation
            {
                Color = OxyColors.Red,
                ClipByYAxis = false,
                X = minLinePointX,
                Text = MainViewModel.RmReleve.GetString("PaletteMinimum"),
                TextColor = OxyColors.Red,
                TextVerticalAlignment = OxyPlot.VerticalAlignment.Top,
                Type = LineAnnotationType.Vertical
            };
            var lineAnnotationMax = new LineAnnotation
            {
                Color = OxyColors.Red,
                ClipByYAxis = false,
                X = maxLinePointX,
                Text = MainViewModel.RmReleve.GetString("PaletteMaximum"),
                TextColor = OxyColors.Red,
                TextVerticalAlignment = OxyPlot.VerticalAlignment.Bottom,
                Type = LineAnnotationType.Vertical
            };
            //référence aux éléments de l'histogramme
            #region EventMinLine

            lineAnnotationMin.MouseDown += (s, e) =>
            {
                // Only a left-button press grabs the line; its stroke is thickened by zoomOnFocus
                // (×4) to show focus.
                if (e.ChangedButton == OxyMouseButton.Left)
                {
                    LineAnnotation la = lineAnnotationMin;
                    la.StrokeThickness *= zoomOnFocus;
                    this.plotDistributionTemperature[0].InvalidatePlot(false);
                    e.Handled = true;
                }

            };

            lineAnnotationMin.MouseMove += (s, e) =>
            {
                // The line is kept between bar 0 and one bar left of the max line, then converted
                // back to a temperature: X 10 gives 20 + 10 × 0.2 = 22°. The AjustementMin setter
                // recomputes the bitmap on every move.
                double xVal = lineAnnotationMin.InverseTransform(e.Position).X;
                xVal = Math.Max(0, Math.Min(xVal, lineAnnotationMax.X - 1));
                lineAnnotationMin.X = xVal;
                AjustementMin = (float)xVal * differenceDeTempParBar + TempMin;
                this.plotDistributionTemperature[0].InvalidatePlot(false);
                e.Handled = true;
            };

            // Restores the stroke by dividing by the same factor used on press.
            lineAnnotationMin.MouseUp += (s, e) =>
            {
                LineAnnotation la = lineAnnotationMin;
                la.StrokeThickness /= zoomOnFocus;
                this.plotDistributionTemperature[0].InvalidatePlot(false);
                e.Handled = true;
            };
            #endregion
            #region EventMaxLine

            lineAnnotationMax.MouseDown += (s, e) =>
            {
                if (e.ChangedButton == OxyMouseButton.Left)
                {
                    LineAnnotation la = lineAnnotationMax;
                    la.StrokeThickness *= zoomOnFocus;
                    this.plotDistributionTemperature[0].InvalidatePlot(false);
                    e.Handled = true;
                }
            };

            lineAnnotationMax.MouseMove += (s, e) =>
            {
                double xVal = lineAnnotationMax.InverseTransform(e.Position).X;
                // Kept between one bar right of the min line and the last bar. The +1 undoes the
                // −1 used when placing it: X 49 gives 50 × 0.2 + 20 = 30°, which is TempMax.
                xVal = Math.Max(lineAnnotationMin.X + 1, Math.Min(xVal, nbBars - 1));
                lineAnnotationMax.X = xVal;
                AjustementMax = (float)(xVal + 1) * differenceDeTempParBar + TempMin;
                this.plotDistributionTemperature[0].InvalidatePlot(false);
                e.Handled = true;
            };

            lineAnnotationMax.MouseUp += (s, e) =>
            {
                LineAnnotation la = lineAnnotationMax;
                la.StrokeThickness /= zoomOnFocus;
                this.plotDistributionTemperature[0].InvalidatePlot(false);
                e.Handled = true;
            };
            #endregion
            // Min is added first and max second; DoBornesPaletteAutomatiques and
            // CanDoBornesPaletteAutomatiques read them back by these indexes.
            this.plotDistributionTemperature[0].Annotations.Add(lineAnnotationMin);
            this.plotDistributionTemperature[0].Annotations.Add(lineAnnotationMax);
        }

        /// <summary>
        /// Recolours the existing bars without recounting pixels. The current items are copied, the
        /// series at index 0 (assumed to be the BarSeries) is replaced, and the plot is redrawn
        /// with data update. It uses the same bin-centre formula as
        /// GenererPlotDistributionTemperature_Donnees.
        /// </summary>
        private void MAJColorsPlotDistributionTemperature()
        {
            List<BarItem> data = new List<BarItem>(((BarSeries)this.plotDistributionTemperature[0].Series[0]).Items);
            this.plotDistributionTemperature[0].Series.RemoveAt(0);
            BarSeries serieBarres = new BarSeries { XAxisKey = "Data", YAxisKey = "Temp" };
            int j = 0;
            foreach (BarItem bi in data)
            {
                float tempMoyPlace = ((TempMax - TempMin) / nbBars) * (j + 0.5f) + TempMin;
                bi.Color = Palette.ConvertCouleurToOxyColor(Palettes.CouleurTemperaturePalette(TempMin, TempMax, BorneInfPalette, BorneSupPalette, tempMoyPlace, NumeroPalette, IsothermeMin, IsothermeMax, IsothermeOpacity, IsothermeColor));
                serieBarres.Items.Add(bi);
                j++;
            }
            this.plotDistributionTemperature[0].Series.Add(serieBarres);
            this.plotDistributionTemperature[0].InvalidatePlot(true);
        }

        #region Bornes Palettes Automatiques
        /// <summary>
        /// Resets the palette range to the full measured range and moves the lines to bars 0 and
        /// nbBars − 1. It needs an existing plot, which its CanExecute guarantees. Each setter also
        /// recomputes the bitmap and recolours the bars.
        /// </summary>
        private void DoBornesPaletteAutomatiques()
        {
            AjustementMax = TempMax;
            AjustementMin = TempMin;

            var lineAnnotationMax = this.plotDistributionTemperature[0].Annotations[1] as LineAnnotation;
            var lineAnnotationMin = this.plotDistributionTemperature[0].Annotations[0] as LineAnnotation;

            // Index 1 is removed before index 0 so the first removal does not shift the second;
            // re-adding keeps the min-then-max order.
            this.plotDistributionTemperature[0].Annotations.RemoveAt(1);
            this.plotDistributionTemperature[0].Annotations.RemoveAt(0);

            lineAnnotationMax.X = nbBars - 1;
            lineAnnotationMin.X = 0;

            this.plotDistributionTemperature[0].Annotations.Add(lineAnnotationMin);
            this.plotDistributionTemperature[0].Annotations.Add(lineAnnotationMax);

            this.plotDistributionTemperature[0].InvalidatePlot(true);
        }
        private Boolean CanDoBornesPaletteAutomatiques()
        {
            // The command is enabled only while the histogram holds both lines and at least one is
            // off its extreme bar; it stays disabled until the plot has been generated.
            if (this.plotDistributionTemperature != null && this.plotDistributionTemperature[0].Annotations.Count == 2)
            {
                // Indexes follow the add order in GenererPlotDistributionTemperature_Annotations:
                // 0 is the min line, 1 the max line.
                var lineAnnotationMax = this.plotDistributionTemperature[0].Annotations[1] as LineAnnotation;
                var lineAnnotationMin = this.plotDistributionTemperature[0].Annotations[0] as LineAnnotation;

                if (lineAnnotationMax.X != nbBars - 1 || lineAnnotationMin.X != 0)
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

        /// <summary>
        /// Converts the mouse position on the shapes canvas to array indexes by truncation,
        /// treating one canvas unit as one pixel. The text is the converted temperature followed by
        /// "[x, y]"; for example, position (12, 7) yields the temperature at [7, 12] and " [12, 7]
        /// ".
        /// </summary>
        public void CalculCoordonnees(object sender, MouseEventArgs e)
        {
            int positionX = (int)(Mouse.GetPosition(this.formeCanvasViewModel.FormeCanvas)).X;
            int positionY = (int)(Mouse.GetPosition(this.formeCanvasViewModel.FormeCanvas)).Y;
            TemperatureConverter tempConverter = new TemperatureConverter();
            // Truncation toward zero maps positions between −1 and 0 to index 0, so they still
            // pass the bounds test; positions outside the array clear the pointer.
            if (positionY < imageIR.TemperaturesAffiches.GetLength(0) && positionX < imageIR.TemperaturesAffiches.GetLength(1) && positionX >= 0 && positionY >= 0)
            {
                this.Pointeur = tempConverter.Convert(imageIR.TemperaturesAffiches[positionY, positionX], null, 2, CultureInfo.InvariantCulture)?.ToString() + " [" + positionX + ", " + positionY + "] ";
            }
            else
            {
                this.Pointeur = "";
            }
        }

        /// <summary>
        /// Leaving the canvas clears the text, which also hides the pointer through
        /// PointeurVisibility.
        /// </summary>
        public void LeaveCalculCoordonnees(object sender, MouseEventArgs e)
        {
            this.Pointeur = "";
        }

        /// <summary>
        /// Re-announces every temperature-bearing property so bound converters run again under the
        /// current unit, then passes the update to each shape view model.
        /// </summary>
        public void UniteTemperatureMiseAJours()
        {
            OnPropertyChanged("GrandeursPhysiquesActuelles");
            OnPropertyChanged("AjustementMax");
            OnPropertyChanged("AjustementMin");
            OnPropertyChanged("IsothermeMin");
            OnPropertyChanged("IsothermeMax");
            OnPropertyChanged("IsothermeMinAffichage");
            OnPropertyChanged("IsothermeMaxAffichage");
            OnPropertyChanged("BorneSupPalette");
            OnPropertyChanged("BorneInfPalette");
            OnPropertyChanged("TempMax");
            OnPropertyChanged("TempMin");
            OnPropertyChanged("TempMaxIso");
            OnPropertyChanged("TempMinIso");
            OnPropertyChanged("TempMoy");
            OnPropertyChanged("TempCorrection");
            foreach (FormeViewModel formeVM in ListeFormeViewModel)
            {
                formeVM.UniteTemperatureMiseAJours();
            }
        }

        /// <summary>
        /// Only the physical quantities show distances at image level; each shape refreshes its own
        /// values.
        /// </summary>
        public void UniteDistanceMiseAJours()
        {
            OnPropertyChanged("GrandeursPhysiquesActuelles");
            foreach (FormeViewModel formeVM in ListeFormeViewModel)
            {
                formeVM.UniteDistanceMiseAJours();
            }
        }
        #region fonction de commande

        /// <summary>
        /// Does nothing unless the image declares a sound note and the .wav file exists. The player
        /// and its MediaEnded handler are created once and reused, so the handler is attached only
        /// one time. Each call toggles between playing from the start and stopping.
        /// </summary>
        private void DoLecteurAudio()
        {
            if (ImageIR.ImageIRFileHasWaveFile(this.Uri) && System.IO.File.Exists(wavPath))
            {
                if (player == null)
                {
                    player = new MediaPlayer();
                    player.MediaEnded += DoMediaEnded;
                }
                try
                {
                    if (!playerIsPlaying)
                    {
                        Uri UriAudio = new Uri(wavPath);
                        player.Open(UriAudio);
                        player.Play();
                        playerIsPlaying = true;
                        OnPropertyChanged("IconePlayer");
                    }
                    else
                    {
                        player.Stop();
                        playerIsPlaying = false;
                        OnPropertyChanged("IconePlayer");
                    }
                }
                catch (Exception)
                {
                    // Exceptions raised while opening, playing or stopping are reported with a
                    // localized message, and the playing flag is left unchanged.
                    MessageBox.Show(MainViewModel.RmReleve.GetString("FormatFichierWAWNonPrisEnCharge"));
                }
            }
        }
        /// <summary>
        /// Called when playback reaches the end, so the next click starts over and the speaker icon
        /// returns.
        /// </summary>
        private void DoMediaEnded(object sender, EventArgs e)
        {
            playerIsPlaying = false;
            OnPropertyChanged("IconePlayer");
        }
        /// <summary>
        /// Same two conditions as the guard in DoLecteurAudio: the image declares a sound note and
        /// the .wav file is on disk.
        /// </summary>
        public Boolean CanDoLecteurAudio()
        {
            if (ImageIR.ImageIRFileHasWaveFile(this.Uri))
            {
                if (File.Exists(wavPath))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        #endregion

        #region Fonctions de changement dans le tableau
        //Ajoute une forme à l'image
        public void AjouterForme(FormeViewModel formeVM)
        {
            // float.Equals treats NaN as equal to NaN, unlike ==, so a shape whose mean
            // temperature is NaN is rejected silently and added to neither list.
            if (formeVM.TempMoy.Equals(float.NaN))
            {
                return;
            }
            // The view list and the model list are updated together so saving and display stay in
            // step; adding to the view list also fires the report graph refresh hooked in the
            // constructor.
            ListeFormeViewModel.Add(formeVM);
            ImageIR.Formes.Add(formeVM.FormeModel);
            ScreenshotImageFormesRefresh = true;

        }

        //supprime une forme à l'image
        public void SupprimerForme(FormeViewModel formeVM)
        {
            // Removes the shape from both lists, then from the graph list of every report
            // inspection bound to the same image view model.
            ListeFormeViewModel.Remove(formeVM);
            ImageIR.Formes.Remove(formeVM.FormeModel);

            //pour retirer la forme du diagramme linéaire

            foreach (InspectionViewModel insp in this.MainViewModel.RapViewModel.ListeInspectionViewModel)
            {
                // Reference comparison between the inspection's image view model and the shape's
                // owner.
                if (insp.ImageIRViewModel == formeVM.ImageIR)
                {
                    insp.Graphes.Remove(formeVM);
                }
            }
            ScreenshotImageFormesRefresh = true;

        }
        /// <summary>
        /// Full refresh after the temperatures change. It recomputes data, closes the adjustment
        /// and isotherm windows, and drops the plot so the next read rebuilds it. The isotherm is
        /// then reset to the range from the midpoint of TempMax and TempMoy up to TempMax (max 40,
        /// mean 30 gives 35 to 40) and disabled with opacity 0.
        /// </summary>
        public void MiseAJoursDeTout()
        {
            this.MAJTemperaturesActuelles();
            if (fenetreAjustement != null)
            {
                fenetreAjustement.Close();
            }
            fenetreAjustement = null;
            plotDistributionTemperature = null;
            if (fenetreIsotherme != null)
            {
                fenetreIsotherme.Close();
            }
            fenetreIsotherme = null;
            // Each of these three setters recomputes the bitmap, so the image is redrawn three
            // times here.
            IsothermeMax = TempMax;
            IsothermeMin = (TempMax + TempMoy) / 2;
            IsothermeOpacity = 0;
            OnPropertyChanged(String.Empty);
            ScreenshotImageFormesRefresh = true;
        }
        /// <summary>
        /// Recomputes min, max, mean and their positions in the model, then announces them. If the
        /// histogram exists, the TempMin/TempMax notifications make PropertyChangedFunction
        /// recolour and regenerate it.
        /// </summary>
        public void CalculerStatMateriel()
        {
            imageIR.CalculerStatImageIR();
            OnPropertyChanged("TempMax");
            OnPropertyChanged("TempMin");
            OnPropertyChanged("TempMoy");
            OnPropertyChanged("AjustementMin");
            OnPropertyChanged("AjustementMax");
            OnPropertyChanged("BorneSupPalette");
            OnPropertyChanged("BorneInfPalette");
            OnPropertyChanged("BitmapPalette");
            OnPropertyChanged("TempMaxPoint");
            OnPropertyChanged("TempMinPoint");
        }
        #endregion

        /// <summary>
        /// Shapes are deselected and the layout refreshed first so no selection handles appear in
        /// the capture. The scale is the data size over the rendered size, times 5. Example: 240
        /// rows shown 480 units high gives 0.5 × 5 = 2.5. The MDI content must be a
        /// FenetreReleveView, or the cast throws.
        /// </summary>
        public void ScreenshotImagesIR()
        {
            formeCanvasViewModel.FormeCanvas.UpdateLayout();
            formeCanvasViewModel.UnSelectAll();
            double h = TemperaturesActuelles.GetLength(0);
            double w = TemperaturesActuelles.GetLength(1);
            double heightMargin = ((FenetreReleveView)this.MdiChild.Content).GridImageFormes.RenderSize.Height;
            double widthMargin = ((FenetreReleveView)this.MdiChild.Content).GridImageFormes.RenderSize.Width;
            // A zero rendered size, as when the grid is not yet laid out, is replaced by 1 to
            // avoid a division by zero.
            if (heightMargin == 0)
            {
                heightMargin = 1;
            }
            if (widthMargin == 0)
            {
                widthMargin = 1;
            }
            double screenshotResolutionScaleHeight = h / heightMargin;
            double screenshotResolutionScaleWidth = w / widthMargin;
            screenshotResolutionScaleWidth = screenshotResolutionScaleWidth * 5;
            screenshotResolutionScaleHeight = screenshotResolutionScaleHeight * 5;
            ScreenshotImageFormes = Screenshot.SnapShotToBitmap(((FenetreReleveView)this.MdiChild.Content).GridImageFormes, screenshotResolutionScaleWidth, screenshotResolutionScaleHeight);
            ScreenshotImageFormesRefresh = false;
        }

        /// <summary>
        /// When the target selector in the release view is not on its first entry, the
        /// physical-quantities target is switched to this image. If requested, the group box
        /// background is then animated over 2 seconds between two fixed colours to draw attention
        /// to it.
        /// </summary>
        public void DoGrandeursPhysiques(Boolean annimation = true)
        {

            if (this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.selectionCible.SelectedIndex != 0)
            {
                this.MainViewModel.RelViewModel.DoChangerCibleGrandeursPhysiques(this);
            }
            if (annimation)
            {
                ColorAnimation colorAnimation = new ColorAnimation();

                colorAnimation.To = (Color)(ColorConverter.ConvertFromString("#f8fafc"));
                colorAnimation.From = (Color)(ColorConverter.ConvertFromString("#ffdfb1"));
                colorAnimation.Duration = TimeSpan.FromSeconds(2);
                this.MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.GroupBox.Background.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);

            }
        }
        /// <summary>
        /// Switches the isotherm off when its opacity is above 0 and fully on (255) otherwise; a
        /// null opacity counts as off and becomes 255.
        /// </summary>
        public void DoIsothermeOpacitySwitch()
        {
            if (IsothermeOpacity > 0)
            {
                IsothermeOpacity = 0;
            }
            else
            {
                IsothermeOpacity = 255;
            }
        }
        #endregion
    }
}
