/*
 * Plays back an infrared video frame by frame in a player view. Each frame is read from the
 * video's file stream at HeaderSize + frame × ImageSize and rendered through a palette with
 * adjustable bounds and isotherm settings. The view also shows the frame's min, max and mean
 * temperatures and a temperature readout under the mouse pointer. The playback position
 * _currentImageTotale indexes NumImgToPick, a timeline of slots where repeated entries mark gaps
 * that reuse a frame. The step methods, the play loop and the slider setter move that index,
 * reparse the frame, then redraw the bitmap, timer, statistics and min/max markers. Shapes drawn
 * on the canvas are kept in ListeFormeViewModel, mirrored into VideoIR.Formes, and recalculated
 * when the frame or the units change; a companion .wav can also be played.
 */
using WeldaTix.Model;
using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using WeldaTix.Model.Video;
using WeldaTix.Model.Video.Chunk;
using WeldaTix.View.ReleveView;
using WeldaTix.View.ReleveView.OutilsView;
using WeldaTix.View.ReleveView;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.HistoriqueActions;
using WeldaTix.ViewModel.Rapport;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using DataFormats = System.Windows.Forms.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using ListView = System.Windows.Controls.ListView;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using SystemColors = System.Drawing.SystemColors;
using TextBox = System.Windows.Controls.TextBox;
using TreeView = System.Windows.Controls.TreeView;
using Uri = System.Uri;

namespace WeldaTix.ViewModel.Releve.VideoViewModel
{
    /// <summary>
    /// Binds one VideoIR model to its VideoPlayerView. The model must already hold a parsed frame,
    /// because the constructor sizes the image control from it and renders it at once.
    /// </summary>
    class VideoIRViewModel : VideoIRModelViewModel, IMaterielViewModel
    {
        #region Attributs

        #region IMaterielViewModel

        private VideoPlayerView _videoPlayerView;
        private VideoIR _videoIR;
        private FormeCanvasViewModel _formeCanvasViewModel;
        /// <summary>
        /// Shape view models drawn over the video; AjouterForme and SupprimerForme keep this list
        /// and VideoIR.Formes in step.
        /// </summary>
        private ObservableCollection<FormeViewModel> listeFormeViewModel = new ObservableCollection<FormeViewModel>();
        private GrandeursPhysiquesViewModel _grandeursPhysiquesVM;
        /// <summary>
        /// Pointer readout text; an empty string makes PointeurVisibility report Hidden.
        /// </summary>
        private string _pointeur = "";
        private bool _grandeursPhysiques1958 = true;

        #endregion

        private FenetreIsothermeView _fenetreIsotherme;
        private FenetreAjustementVideoView _fenetreAjustementVideo;
        private CalculsGrandeursPhysiquesViewModel _calculsGrandeursPhysiquesViewModel;
        private string _urlIcon;
        private TemperatureUnitEnum _temperatureUnit;
        /// <summary>
        /// Index into NumImgToPick, so it counts timeline slots including gaps; after a step or a
        /// slider move it is left one past the slot just displayed.
        /// </summary>
        private int _currentImageTotale;
        /// <summary>
        /// While true, OnPlayChangeImage keeps scheduling itself; DoPauseVideo clears it to end the
        /// loop.
        /// </summary>
        private bool _isPlaying;

        /// <summary>
        /// The command fields below are built on first read of their matching property and reused
        /// afterwards.
        /// </summary>
        private ICommand _imageSuivanteVideo;
        private ICommand _imagePrecedenteVideo;
        private ICommand _imageStopVideo;
        private ICommand _isothermeOpacitySwitch;
        private ICommand _playPauseVideo;
        private ICommand _bornesPaletteAutomatiques;
        private ICommand _lecteurAudio;
        private ICommand precedent;
        private ICommand suivant;

        /// <summary>
        /// Created on the first audio toggle and then kept; its MediaEnded handler resets
        /// _audioPlayerIsPlaying.
        /// </summary>
        private MediaPlayer _audioPlayer;
        private bool _audioPlayerIsPlaying;
        /// <summary>
        /// Path of the companion audio file, derived in the constructor from the video path.
        /// </summary>
        private string _wavPath;
        /// <summary>
        /// Set to Visible only by CanDoLecteurAudio once the companion .wav is found.
        /// </summary>
        private Visibility _soundVisibility = Visibility.Collapsed;
        private bool screenshotImageFormesRefresh = true;
        #endregion Attributs

        #region Proprietes

        #region IMaterielViewModel
        /// <summary>
        /// Builds a new BitmapImage from the pack resource on every read.
        /// </summary>
        public BitmapImage Icone
        {
            get { return new BitmapImage(new Uri("pack://application:,,,/CamReport;component/Ressources/Icones/StatusAnnotations_Play_32xLG.png")); }
        }
        public VideoIR VideoIR { get { return _videoIR; } set { _videoIR = value; } }

        /// <summary>
        /// Forwards to the model's name and notifies so bindings refresh.
        /// </summary>
        public string Nom
        {
            get
            {
                return _videoIR.Nom;
            }
            set
            {
                _videoIR.Nom = value;
                OnPropertyChanged("Nom");
            }
        }
        public Palette Palettes { get => _videoIR.PaletteInformations.palettes; }

        public VideoPlayerView VideoPlayerView { get => _videoPlayerView; set { _videoPlayerView = value; } }

        public FormeCanvasViewModel FormeCanvasViewModel
        {
            get => _formeCanvasViewModel;
            set
            {
                if (_formeCanvasViewModel != value)
                {
                    _formeCanvasViewModel = value;
                    OnPropertyChanged("FormeCanvas");
                }
            }
        }
        public GrandeursPhysiquesViewModel GrandeursPhysiquesActuelles { get => _grandeursPhysiquesVM; }
        public FenetreIsothermeView FenetreIsotherme
        {
            get => _fenetreIsotherme;
            set
            {
                _fenetreIsotherme = value;
                OnPropertyChanged("FenetreIsotherme");
            }
        }
        public ObservableCollection<FormeViewModel> ListeFormeViewModel { get => listeFormeViewModel; set { listeFormeViewModel = value; OnPropertyChanged("ListeFormeViewModel"); } }

        #endregion

        // Booléens
        private bool _imgDisplayIsTrou;
        /// <summary>
        /// Set by the step commands just before they move the slider; the CurrentSliderPosVideo
        /// setter then only redraws and clears it instead of reloading a frame.
        /// </summary>
        private bool _actionPrecSuivantImage;
        public bool IsPlaying { get => _isPlaying; }
        public int CurrentImageTotale { get => _currentImageTotale; set => _currentImageTotale = value; }
        /// <summary>
        /// Frame number in the file for the current slot. Past the end of NumImgToPick it clamps to
        /// the last entry; an empty NumImgToPick makes the fallback index -1, which throws.
        /// </summary>
        public int CurrentImageFile
        {
            get
            {
                if (_videoIR.NumImgToPick.Length > _currentImageTotale)
                {
                    return _videoIR.NumImgToPick[_currentImageTotale];
                }
                return _videoIR.NumImgToPick[_videoIR.NumImgToPick.Length - 1];
            }
        }
        /// <summary>
        /// Sized to ImageNb in the constructor, which counts frames in the file rather than
        /// timeline slots.
        /// </summary>
        private float[] _temperatureGraphique;
        public float[] TemperatureGraphique { get => _temperatureGraphique; }
        #region affichageTemperature
        /// <summary>
        /// Reading these getters also stores the converted value in TempMax, TempMin or TempMoy,
        /// chosen by the index passed to AffichageTemperature.
        /// </summary>
        public string GetTempMaxImage
        {
            get
            {
                return AffichageTemperature(_videoIR.ImagesVideoIR.TempMax, 1);
            }
        }

        public string GetTempMinImage { get => AffichageTemperature(_videoIR.ImagesVideoIR.TempMin,2); }

        public string GetTempMoyImage { get => AffichageTemperature(_videoIR.ImagesVideoIR.TempMoy,3); }
        #endregion

        #region Temperatures
        /// <summary>
        /// Converted statistics of the current frame, written as a side effect of the GetTemp…Image
        /// getters.
        /// </summary>
        private float _tempMin;
        private float _tempMax;
        private float _tempMoy;
        public float TempMax
        {
            get => _tempMax;
            set
            {
                _tempMax = value;
                OnPropertyChanged("TempMax");
            }
        }
        public float TempMin
        {
            get => _tempMin;

            set
            {
                _tempMin = value;
                OnPropertyChanged("TempMin");
            }
        }
        public float TempMoy
        {
            get => _tempMoy;
            set
            {
                _tempMoy = value;
                OnPropertyChanged("TempMoy");
            }
        }
        public float TempMaxVideo { get => _videoIR.TempMaxVideo; }
        public float TempMinVideo { get => _videoIR.TempMinVideo; }
        public float TempMinVideoAffiche { get => _videoIR.TempMinVideoAffiche; }
        public float TempMaxVideoAffiche { get => _videoIR.TempMaxVideoAffiche; }
        private bool _minVisible;
        /// <summary>
        /// Turned on by AffichageCurseur when the database cursor type is 1.
        /// </summary>
        public bool MinVisible
        {
            get => _minVisible;
            set
            {
                if (_minVisible != value)
                {
                    _minVisible = value;
                    OnPropertyChanged("MinVisible");
                }
            }
        }
        private bool _maxVisible;
        public bool MaxVisible
        {
            get => _maxVisible;
            set
            {
                if (_maxVisible != value)
                {
                    _maxVisible = value;
                    OnPropertyChanged("MaxVisible");
                }
            }
        }
        #endregion

        #region Pointeur
        private Visibility _pointeurVisibility;
        /// <summary>
        /// The getter forces Hidden when the pointer text is empty or the pointer is not allowed by
        /// the main view model, and otherwise returns the stored value; the setter compares only
        /// the stored value.
        /// </summary>
        public Visibility PointeurVisibility
        {
            get => _pointeur == "" || !(MainViewModel.RelViewModel.AutorisePointeur) ? Visibility.Hidden : _pointeurVisibility;
            set
            {
                if (_pointeurVisibility != value)
                {
                    _pointeurVisibility = value;
                    OnPropertyChanged("PointeurVisibility");
                }
            }
        }
        #endregion

        /// <summary>
        /// Positions of the hottest and coldest pixels in the current frame, used for the min/max
        /// markers.
        /// </summary>
        public Point TempMinPoint { get => _videoIR.ImagesVideoIR.TempMinPoint; }
        public Point TempMaxPoint { get => _videoIR.ImagesVideoIR.TempMaxPoint; }

        #region Timer
        /// <summary>
        /// Duration of the whole timeline at 50 slots per second. Example: 3125 slots gives msec =
        /// 62500 % 1000 = 500, sec = (3125 - 25) / 50 = 62, min = 1, sec = 2, which displays
        /// "01:02.500".
        /// </summary>
        public string MaxDureeVideo
        {
            get
            {
                int msec = (_videoIR.ImageNbAvecTrou * 1000 / 50) % 1000;
                int sec = (_videoIR.ImageNbAvecTrou - _videoIR.ImageNbAvecTrou % 50) / 50;
                int min = (sec - sec % 60) / 60;
                sec -= min * 60;
                return $"{min:D2}:{sec:D2}.{msec:D3}";
            }
        }

        /// <summary>
        /// Same formula as MaxDureeVideo applied to the current slot. Example: slot 75 gives msec
        /// 500, sec 1, min 0, which displays "00:01.500".
        /// </summary>
        public string CurentTimerVideo
        {
            get
            {
                int msec = (_currentImageTotale * 1000 / 50) % 1000;
                int sec = (_currentImageTotale - _currentImageTotale % 50) / 50;
                int min = (sec - sec % 60) / 60;
                sec -= min * 60;
                return $"{min:D2}:{sec:D2}.{msec:D3}";
            }
        }

        /// <summary>
        /// The getter returns the position as a 0..1 fraction of the last slot index. The float
        /// division yields NaN or Infinity, not an exception, when ImageNbAvecTrou is 1.
        /// </summary>
        public float CurrentSliderPosVideo
        {
            get
            {
                return (float)_currentImageTotale / (float)(_videoIR.ImageNbAvecTrou - 1);
            }
            set
            {
                // While playing on a real frame, the redraw is queued at Send priority; the queued
                // call also stops playback once the last slot has been shown.
                if (_isPlaying && !_imgDisplayIsTrou)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DoAfficherImageVideoPlaying();
                    }), DispatcherPriority.Send);
                }
                else if (_actionPrecSuivantImage)
                {
                    // The step method has already parsed the frame, so only the bitmap and labels
                    // are redrawn.
                    AffichageImageVideo();
                    _actionPrecSuivantImage = false;
                }
                else if (!_isPlaying)
                {
                    // User drag while paused: the slot is the rounded fraction of the last index.
                    // Example: 101 slots at value 0.5 gives slot 50.
                    _currentImageTotale = (int)Math.Round((_videoIR.ImageNbAvecTrou - 1) * value);
                    // The adjustment bounds are passed by ref so the ImageVideoIR constructor can
                    // update them; they are then written back to the model.
                    float AjustementMinTemp = _videoIR.AjustementMin;
                    float AjustementMaxTemp = _videoIR.AjustementMax;
                    ChunkDataVideo cde = _videoIR.Database;
                    PaletteInfo pif = _videoIR.PaletteInformations;
                    _videoIR.ImagesVideoIR = new ImageVideoIR(_videoIR.HeaderSize + (_videoIR.NumImgToPick[_currentImageTotale] * _videoIR.ImageSize), ref _videoIR.FsVideo, _videoIR.ImageSize, ref cde, ref pif, ref AjustementMinTemp, ref AjustementMaxTemp);
                    _videoIR.AjustementMin = AjustementMinTemp;
                    _videoIR.AjustementMax = AjustementMaxTemp;
                    AffichageImageVideo();
                    DisplayMinMaxPoint();
                    ShowPaletteVideo();
                    // Leaves the index one past the displayed slot, matching the step methods'
                    // convention.
                    _currentImageTotale++;
                    // Forces a collection after the previous frame object has been replaced.
                    GC.Collect();
                }
            }
        }
        #endregion


        #region Outils

        #region Ajustements
        /// <summary>
        /// Every palette-dependent property is notified, then the current frame is re-rendered with
        /// the new bound. The frame is not read from the file again.
        /// </summary>
        public float AjustementMax
        {
            get => _videoIR.AjustementMax;
            set
            {
                _videoIR.AjustementMax = value;
                OnPropertyChanged("AjustementMax");
                OnPropertyChanged("BorneSupPalette");
                OnPropertyChanged("BorneSupPaletteAffiche");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
            }
        }
        public float AjustementMin
        {
            get => _videoIR.AjustementMin;
            set
            {
                _videoIR.AjustementMin = value;
                OnPropertyChanged("AjustementMin");
                OnPropertyChanged("BorneInfPalette");
                OnPropertyChanged("BorneInfPaletteAffiche");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
            }
        }
        #endregion

        #region Isotherme
        /// <summary>
        /// The isotherm limits span the whole video's extremes, not just the current frame.
        /// </summary>
        public float TempMaxIso { get => _videoIR.TempMaxVideo; } 
        public float TempMinIso { get => _videoIR.TempMinVideo; } 
        /// <summary>
        /// A nullable value means no upper isotherm limit is set; changing it re-renders the
        /// current frame.
        /// </summary>
        public float? IsothermeMax
        {
            get => _videoIR.IsothermeMax;
            set
            {
                _videoIR.IsothermeMax = value;
                OnPropertyChanged("IsothermeMax");
                OnPropertyChanged("IsothermeMaxAffichage");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
            }
        }
        public float? IsothermeMin
        {
            get => _videoIR.IsothermeMin;
            set
            {
                _videoIR.IsothermeMin = value;
                OnPropertyChanged("IsothermeMin");
                OnPropertyChanged("IsothermeMinAffichage");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
            }
        }
        /// <summary>
        /// Both null and 0 count as inactive for the switch label and angle below.
        /// </summary>
        public byte? IsothermeOpacity
        {
            get => _videoIR.IsothermeOpacity;
            set
            {
                _videoIR.IsothermeOpacity = value;
                OnPropertyChanged("IsothermeOpacity");
                OnPropertyChanged("IsothermeOpacitySwitchLabel");
                OnPropertyChanged("IsothermeOpacitySwitchAngle");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
            }
        }
        public Couleur IsothermeColor
        {
            get => _videoIR.IsothermeColor;
            set
            {
                _videoIR.IsothermeColor = value;
                OnPropertyChanged("IsothermeColor");
                OnPropertyChanged("BitmapPalette");
                RecalculerBitmap();
            }
        }
        public float? IsothermeMaxAffichage
        {
            get => _videoIR.IsothermeMaxAffichage;
        }
        public float? IsothermeMinAffichage
        {
            get => _videoIR.IsothermeMinAffichage;
        }
        /// <summary>
        /// Localized text taken from the survey resource manager: "Désactiver" when the isotherm is
        /// visible, "Activer" otherwise.
        /// </summary>
        public string IsothermeOpacitySwitchLabel => (IsothermeOpacity.HasValue && IsothermeOpacity > 0) ?
                MainViewModel.RmReleve.GetString("Désactiver") :
                MainViewModel.RmReleve.GetString("Activer");
        /// <summary>
        /// Rotation of the switch icon: 0 when the isotherm is active, 180 otherwise.
        /// </summary>
        public int IsothermeOpacitySwitchAngle => (IsothermeOpacity.HasValue && IsothermeOpacity > 0) ?
                                                  0 : 180;
        #endregion

        /// <summary>
        /// Builds a new BitmapImage from the icon URL set in the constructor on every read.
        /// </summary>
        public BitmapImage BorneSupPalette
        {
            get => new BitmapImage(new Uri(_urlIcon));
        }
        public float BorneInfPalette
        {
            get => _videoIR.BorneInfPalette;
        }
        public float BorneInfPaletteAffiche
        {
            get => _videoIR.BorneInfPaletteAffiche;
        }
        public float BorneSupPaletteAffiche
        {
            get => _videoIR.BorneSupPaletteAffiche;
        }
        public BitmapSource BitmapPalette
        {
            get => _videoIR.BitmapPalette;
        }
        public bool GrandeursPhysiques1958 
        { 
            get => _grandeursPhysiques1958; 
            set 
            { 
                _grandeursPhysiques1958 = value; //true 1958, false 1990
                OnPropertyChanged("GrandeursPhysiques1958");
            }
        }
        #endregion

        /// <summary>
        /// The unit stored here is applied in AffichageTemperature when formatting the min, max and
        /// mean strings.
        /// </summary>
        public TemperatureUnitEnum TemperatureUnit
        {
            get => _temperatureUnit;
            set
            {
                _temperatureUnit = value; 
                OnPropertyChanged("ChangerUnitTemperature");
            }
        }

        /// <summary>
        /// Also notifies PointeurVisibility, because that getter depends on whether the text is
        /// empty.
        /// </summary>
        public string Pointeur
        {
            get => _pointeur;
            set
            {
                if (_pointeur != value)
                {
                    _pointeur = value;
                    OnPropertyChanged("Pointeur");
                    OnPropertyChanged("PointeurVisibility");
                }
            }
        }

        public Visibility SoundVisibility { get => _soundVisibility; }

        /// <summary>
        /// Undo/redo history created in the constructor; the Precedent and Suivant commands act on
        /// it one step at a time.
        /// </summary>
        UndoRedo historique;

        public UndoRedo Historique { get => historique; }

        public FenetreAjustementVideoView FenetreAjustementVideo
        {
            get => _fenetreAjustementVideo;
            set
            {
                _fenetreAjustementVideo = value;
                OnPropertyChanged("FenetreAjustementVideo");
            }
        }

        /// <summary>
        /// Shows the speaker icon when idle and the stop icon while audio plays; DoLecteurAudio and
        /// DoMediaEnded raise the change.
        /// </summary>
        public BitmapImage IconePlayer
        {
            get
            {
                if (!_audioPlayerIsPlaying)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/CamReport;component/Ressources/Icones/HautParleur25x20.png"));
                }
                return new BitmapImage(new Uri("pack://application:,,,/CamReport;component/Ressources/Icones/Symbols_Stop_32xLG.png"));
            }
        }

        /// <summary>
        /// Shape counters stored on the model itself, so they persist with the video.
        /// </summary>
        public int NbEllipse { get => VideoIR.NbEllipse; set => VideoIR.NbEllipse = value; }
        public int NbRectangle { get => VideoIR.NbRectangle; set => VideoIR.NbRectangle = value; }
        public int NbPoint { get => VideoIR.NbPoint; set => VideoIR.NbPoint = value; }
        public int NbPolygone { get => VideoIR.NbPolygone; set => VideoIR.NbPolygone = value; }
        public int NbPolyline { get => VideoIR.NbPolyline; set => VideoIR.NbPolyline = value; }

        public BitmapSource ScreenshotImageFormes
        {
            get => _videoIR.ScreenshotImageFormes;
            set
            {
                _videoIR.ScreenshotImageFormes = value;
                OnPropertyChanged("ScreenshotImageFormes");
            }
        }

        public bool ScreenshotImageFormesRefresh
        {
            get => screenshotImageFormesRefresh;
            set
            {
                screenshotImageFormesRefresh = value;
                OnPropertyChanged("ScreenshotImageFormesRefresh");
            }
        }

        /// <summary>
        /// Values that are zero or negative, or a missing window, are ignored, but change is still
        /// notified. Example: with a 100% height of 600, control height 100 and zoom 50, height =
        /// 50 × 500 / 100 = 250. The window then becomes 250 + caption + 100 tall. When either
        /// dimension falls below the window minimum, the window is clamped to its minimum size and
        /// the zoom is recomputed from MinHeight.
        /// </summary>
        public override double ZoomCoef
        {
            get => _zoomCoef;
            set
            {
                if (MdiChild != null && value > 0)
                {
                    _zoomCoef = value;
                    double height = _zoomCoef * (Height100PerDisplay - RecupererTailleControl()) / 100;
                    double width = _zoomCoef * (Width100PerDisplay - RecupererTaillePalette()) / 100;
                    if (MdiChild.MinHeight - RecupererTailleControl() < height && MdiChild.MinWidth - RecupererTaillePalette() < width)
                    {
                        MdiChild.Height = height + SystemParameters.CaptionHeight + RecupererTailleControl();
                        MdiChild.Width = width + RecupererTaillePalette();
                    }
                    else
                    {
                        MdiChild.Height = MdiChild.MinHeight + SystemParameters.CaptionHeight;
                        MdiChild.Width = MdiChild.MinWidth;
                        _zoomCoef = MdiChild.MinHeight / Height100PerDisplay * 100;
                    }
                }
                OnPropertyChanged(nameof(ZoomCoef));
            }
        }

        public string WavPath
        {
            get => _wavPath;
            set
            {
                _wavPath = value;
                OnPropertyChanged("WavPath");
            }
        }

        #region Actions liés aux boutons
        #region Ajustements
        /// <summary>
        /// Undoes one history step; enabled only while the history reports an undo is possible.
        /// </summary>
        public ICommand Precedent
        {
            get
            {
                if (precedent == null)
                {
                    precedent = new RelayCommand(
                        () => historique.Undo(1)
                    ,  () => historique.IsUndoPossible());
                }
                return precedent;
            }
        }
        public ICommand Suivant
        {
            get
            {
                if (suivant == null)
                {
                    suivant = new RelayCommand(
                        () => historique.Redo(1)
                    , () => historique.IsRedoPossible());
                }
                return suivant;
            }
        }
        #endregion

        #region Video
        /// <summary>
        /// Jumps 250 slots (5 s at 50 slots per second) while playing, and steps one frame while
        /// paused. The flag is set first so the slider update that follows only redraws.
        /// </summary>
        public ICommand ImageSuivanteVideo
        {
            get
            {
                if (_imageSuivanteVideo == null)
                {
                    _imageSuivanteVideo = new RelayCommand(
                        () => { _actionPrecSuivantImage = true; DoImageSuivanteVideo((_isPlaying ? 250 : 0)); },
                        () => CanDoImageSuivanteVideo((_isPlaying ? 250 : 0))
                    );
                }
                return _imageSuivanteVideo;
            }
        }

        /// <summary>
        /// Mirror of ImageSuivanteVideo: it goes back 250 slots while playing, or one distinct
        /// frame while paused.
        /// </summary>
        public ICommand ImagePrecedenteVideo
        {
            get
            {
                if (_imagePrecedenteVideo == null)
                {
                    _imagePrecedenteVideo = new RelayCommand(
                        () => { _actionPrecSuivantImage = true; DoImagePrecedenteVideo((_isPlaying ? 250 : 0)); },
                        () => CanDoImagePrecedenteVideo((_isPlaying ? 250 : 0))
                    );
                }
                return _imagePrecedenteVideo;
            }
        }

        public ICommand ImageStopVideo
        {
            get
            {
                if (_imageStopVideo == null)
                {
                    _imageStopVideo = new RelayCommand(
                        () => DoStopVideo(),
                        () => true
                    );
                }
                return _imageStopVideo;
            }
        }

        /// <summary>
        /// Toggles between DoPlayVideo and DoPauseVideo according to _isPlaying.
        /// </summary>
        public ICommand PlayPauseVideo
        {
            get
            {
                if (_playPauseVideo == null)
                {
                    _playPauseVideo = new RelayCommand(
                        () => DoPlayPauseVideo(),
                        () => true
                    );
                }
                return _playPauseVideo;
            }
        }
        #endregion

        #region Isotherme
        public ICommand IsothermeOpacitySwitch
        {
            get
            {
                if (_isothermeOpacitySwitch == null)
                {
                    _isothermeOpacitySwitch = new RelayCommand(
                        () => DoIsothermeOpacitySwitch(),
                        () => true
                    );
                }
                return _isothermeOpacitySwitch;
            }
        }
        #endregion

        #region Ajustements
        /// <summary>
        /// Resets the palette adjustment bounds to the whole video's minimum and maximum; each
        /// assignment re-renders the frame.
        /// </summary>
        public ICommand BornesPaletteAutomatiques
        {
            get
            {
                if (_bornesPaletteAutomatiques == null)
                {
                    _bornesPaletteAutomatiques = new RelayCommand(
                        () => DoBornesPaletteAutomatiques(),
                        () => true
                    );
                }
                return _bornesPaletteAutomatiques;
            }
        }
        #endregion

        #region Son
        /// <summary>
        /// Its CanExecute check also switches the sound button to Visible as a side effect.
        /// </summary>
        public ICommand LecteurAudio
        {
            get
            {
                if (_lecteurAudio == null)
                {
                    _lecteurAudio = new RelayCommand(
                        () => DoLecteurAudio(),
                        () => CanDoLecteurAudio()
                    );
                }
                return _lecteurAudio;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Raw temperature grid of the currently parsed frame.
        /// </summary>
        public float[,] TemperaturesActuelles { get => _videoIR.ImagesVideoIR.Donnees; }

        #endregion Proprietes

        #region Constructeur
        /// <summary>
        /// Order matters here: the frame must be parsed before sizing the image control, and the
        /// canvas view model must exist before AffichageCurseur and the shape rebuild.
        /// </summary>
        public VideoIRViewModel(VideoIR video, VideoPlayerView player, MainViewModel mainVM, TemperatureUnitEnum temperatureUnit) : base(video, player, mainVM)
        {
            _videoIR = video;
            _videoPlayerView = player;
            _currentImageTotale = 0;
            _isPlaying = false;
            _actionPrecSuivantImage = false;
            _imgDisplayIsTrou = false;
            _temperatureUnit = temperatureUnit;
            _grandeursPhysiquesVM = new GrandeursPhysiquesViewModel(_videoIR);
            // The shared calculation view model is created with a -100 to 500 range.
            _calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this,-100, 500);
            _urlIcon = "pack://application:,,,/CamReport;component/Ressources/Icones/StatusAnnotations_Play_32xLG.png";
            // Replaces the extension of the video's local path with .wav. Example: …\clip.abc
            // becomes …\clip.wav.
            _wavPath = Uri.LocalPath.Substring(0, Uri.LocalPath.Length - Path.GetExtension(Uri.LocalPath).Length) + ".wav";
            // The image control is capped at the frame's pixel size, so the frame shows at native
            // size at most.
            _videoPlayerView.ImageVideoIR.MaxHeight = _videoIR.ImagesVideoIR.Height;
            _videoPlayerView.ImageVideoIR.Height = _videoIR.ImagesVideoIR.Height;
            _videoPlayerView.ImageVideoIR.MaxWidth = _videoIR.ImagesVideoIR.Width;
            _videoPlayerView.ImageVideoIR.Width = _videoIR.ImagesVideoIR.Width;
            _formeCanvasViewModel = new FormeCanvasViewModel(this);
            AffichageCurseur();
            _temperatureGraphique = new float[_videoIR.ImageNb];
            // Hooked before the saved shapes are rebuilt, so the report's graph list also sees
            // those additions.
            ListeFormeViewModel.CollectionChanged += MainViewModel.RapViewModel.RessourceTabViewModel.UpdateBindingGrapheList;
            historique = new UndoRedo(this);//le ressource doit etre cree avant
            // Rebuilds view models for shapes already stored on the model, without adding them to
            // the model again.
            if (_videoIR.Formes.Count > 0) { CompleteListeForme(_videoIR.Formes); }

            // Renders the first frame; the index stays 0 here, unlike after a step.
            AffichageImageVideo();
        }
        #endregion

        #region Private Methode

        /// <summary>
        /// Re-notifies every temperature-dependent binding after a unit change. Each shape then
        /// recalculates, and its graph is refreshed only when one exists.
        /// </summary>
        public void UniteTemperatureMiseAJours()
        {
            OnPropertyChanged("GrandeursPhysiquesActuelles");
            OnPropertyChanged("TempMaxVideo");
            OnPropertyChanged("TempMinVideo");
            OnPropertyChanged("AjustementMax");
            OnPropertyChanged("AjustementMin");
            OnPropertyChanged("IsothermeMin");
            OnPropertyChanged("IsothermeMax");
            OnPropertyChanged("IsothermeMaxAffichage");
            OnPropertyChanged("IsothermeMinAffichage");
            OnPropertyChanged("TempMaxVideoAffiche");
            OnPropertyChanged("TempMinVideoAffiche");
            OnPropertyChanged("BorneSupPalette");
            OnPropertyChanged("BorneSupPaletteAffiche");
            OnPropertyChanged("BorneInfPalette");
            OnPropertyChanged("BorneInfPaletteAffiche");
            OnPropertyChanged("TemperaturesActuelles");
            foreach (FormeViewModel forme in ListeFormeViewModel)
            {
                forme.UniteTemperatureMiseAJours();
                if (forme.ModelGraphiqueForme != null)
                {
                    forme.MAJGraphiqueTemperatureVideo();
                }
            }
        }
        /// <summary>
        /// Uses the same size formula as the ZoomCoef setter. It returns true only when the window
        /// exists, the zoom is at most ZoomCoefMax, and both resulting dimensions exceed the window
        /// minimums.
        /// </summary>
        public override Boolean CanDoZoom(double zoom)
        {
            if (MdiChild != null)
            {
                if (zoom > ZoomCoefMax) { return false; }
                double Height = zoom * (Height100PerDisplay - RecupererTailleControl())/ 100;
                double Width = zoom * (Width100PerDisplay - RecupererTaillePalette()) / 100;
                if (MdiChild.MinHeight - RecupererTailleControl() < Height && MdiChild.MinWidth - RecupererTaillePalette() < Width) return true;
                return false;
            }
            return false;
        }

        /// <summary>
        /// The field is set before the property so the zoom reads 100 even when the setter skips
        /// resizing for lack of a window; the property call then resizes the window.
        /// </summary>
        public override void SetHeightWidth100Percent(double height, double width)
        {
            _height100PerDisplay = height;
            _width100PerDisplay = width;
            _zoomCoef = 100;
            ZoomCoef = 100;
        }

        /// <summary>
        /// Width of the palette area, which is excluded from the zoomed width. It returns 0 when
        /// the window content is not a VideoPlayerView or when any exception occurs, such as a
        /// missing window.
        /// </summary>
        private double RecupererTaillePalette()
        {
            try
            {
                VideoPlayerView viewZoom = MdiChild.Content as VideoPlayerView;
                if (viewZoom != null)
                {
                    return viewZoom.ZonePalette.ActualWidth;
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Height of the player control grid, which is excluded from the zoomed height. It falls
        /// back to 0 the same way as RecupererTaillePalette.
        /// </summary>
        private double RecupererTailleControl()
        {
            try
            {
                VideoPlayerView viewZoom = MdiChild.Content as VideoPlayerView;
                if (viewZoom != null)
                {
                    return viewZoom.gridPlayer.ActualHeight;
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Removing the old markers before recreating and re-adding them keeps a single min/max
        /// pair on the canvas across repeated calls.
        /// </summary>
        public void DisplayMinMaxPoint()
        {
            _formeCanvasViewModel.FormeCanvas.Children.Remove(_formeCanvasViewModel.MaxVideo);
            _formeCanvasViewModel.FormeCanvas.Children.Remove(_formeCanvasViewModel.MinVideo);
            _formeCanvasViewModel.createMinMaxVideo();
            _formeCanvasViewModel.FormeCanvas.Children.Add(_formeCanvasViewModel.MaxVideo);
            _formeCanvasViewModel.FormeCanvas.Children.Add(_formeCanvasViewModel.MinVideo);
        }

        /// <summary>
        /// Refreshes distance-dependent bindings and lets every shape recompute its distances after
        /// a unit change.
        /// </summary>
        public void UniteDistanceMiseAJours()
        {
            OnPropertyChanged("GrandeursPhysiquesActuelles");
            foreach (FormeViewModel forme in ListeFormeViewModel)
            {
                forme.UniteDistanceMiseAJours();
            }
        }

        /// <summary>
        /// Playback loop. Each round queues one step on the UI dispatcher from a pool task and
        /// sleeps 18 ms in a parallel task. Queueing returns at once, so each round lasts at least
        /// the sleep. Because each call awaits before recursing, the stack does not grow, and the
        /// loop ends after the first round in which _isPlaying is false.
        /// </summary>
        private async void OnPlayChangeImage(object sender = null, EventArgs e = null)
        {
            List<Task> tasks = new List<Task>();
            tasks.Add(Task.Factory.StartNew(() => 
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DoImageSuivanteVideo();
                }), DispatcherPriority.Send);
            }));
            tasks.Add(Task.Factory.StartNew(() =>
            {
                Thread.Sleep(18);
            }));
            await Task.WhenAll(tasks);
            if (_isPlaying)
            {
                OnPlayChangeImage();
            }
        }

        /// <summary>
        /// Re-renders the current frame from its already parsed data with the current palette and
        /// bounds. It does not read the file, which makes it suited to palette and isotherm
        /// changes.
        /// </summary>
        public void RecalculerBitmap()
        {
            BitmapSource temp = _videoIR.ImagesVideoIR.CalculerBitmapLive(_videoIR.PaletteInformations, TempMinVideo, TempMaxVideo, _videoIR.AjustementMin, _videoIR.AjustementMax);
            _videoIR.ApercuImage = temp;//Pour les aperçu dans import image
            _videoPlayerView.ImageVideoIR.Source = temp;
            ShowPaletteVideo();
            OnPropertyChanged("ApercuImage");
        }
        #endregion

        #region Actions

        /// <summary>
        /// Three modes: a timed jump, a paused step that skips gap slots, and a playing step that
        /// marks gaps. When the check fails, playback is stopped and rewound. Afterwards the
        /// slider, index, timer and markers are updated, and the pointer readout is recalculated if
        /// visible.
        /// </summary>
        private void DoImageSuivanteVideo(int jumpTimeFrame = 0)
        {
            _imgDisplayIsTrou = false;
            if (CanDoImageSuivanteVideo(jumpTimeFrame))
            {
                if (jumpTimeFrame > 0)
                {
                    // The index is already one past the shown slot, so adding jump-1 lands jump
                    // slots ahead. Example: shown slot 10, index 11, plus 249 gives slot 260.
                    _currentImageTotale += jumpTimeFrame - 1;
                    _videoIR.ParserImagesVideoUnique(_videoIR.HeaderSize + _videoIR.NumImgToPick[_currentImageTotale] * _videoIR.ImageSize);
                }
                else if (!_isPlaying)
                {
                    // From a fresh start or stop, index 0 still shows slot 0, so the next slot is
                    // 1.
                    if (_currentImageTotale <= 0)
                    {
                        _currentImageTotale++;
                        _videoIR.ParserImagesVideoUnique(_videoIR.HeaderSize + _videoIR.NumImgToPick[_currentImageTotale] * _videoIR.ImageSize);
                    }
                    else
                    {
                        // Skips slots that repeat the frame just shown. Example: with NumImgToPick
                        // [0,1,1,1,2] and slot 1 shown (index 2), slots 2 and 3 also map to 1 and
                        // are skipped. Slot 4 loads frame 2, and the index ends at 5.
                        int trouBlanc = _videoIR.NumImgToPick[_currentImageTotale - 1];
                        bool end = false;
                        // The loop never moves past the last slot, even if that slot is still a
                        // repeat.
                        while (!end && (_currentImageTotale + 1) < _videoIR.ImageNbAvecTrou)
                        {
                            if (trouBlanc == _videoIR.NumImgToPick[_currentImageTotale])
                            {
                                _currentImageTotale++;
                            }
                            else
                            {
                                end = true;
                            }
                        }
                        _videoIR.ParserImagesVideoUnique(_videoIR.HeaderSize + (_videoIR.NumImgToPick[_currentImageTotale]) * _videoIR.ImageSize);
                    }
                }
                else
                {
                    // While playing, a slot that repeats the previous slot's frame is not parsed
                    // and is flagged as a gap so the slider setter skips its redraw.
                    if (((_currentImageTotale - 1) >= 0) && (_videoIR.NumImgToPick[_currentImageTotale - 1] != _videoIR.NumImgToPick[_currentImageTotale])) { _videoIR.ParserImagesVideoUnique(_videoIR.HeaderSize + (_videoIR.NumImgToPick[_currentImageTotale]) * _videoIR.ImageSize); }
                    else { _imgDisplayIsTrou = true; }
                }
                _videoPlayerView.sliderVideo.Value = (float)_currentImageTotale / ((float)_videoIR.ImageNbAvecTrou - 1);
                _currentImageTotale++;
                if (_isPlaying) {_videoPlayerView.timerVideo.Text = CurentTimerVideo; }
                DisplayMinMaxPoint();
                if (PointeurVisibility == Visibility.Visible) { CalculCoordonnees(null, null); }
            }
            else
            {
                DoStopVideo();
            }
        }
        /// <summary>
        /// The first decrement returns to the shown slot, the check runs from there, and the second
        /// moves to the slot before. The index is restored to one past the new slot at the end.
        /// Example with jump 250: index 601 becomes 600, then 599, then 349.
        /// </summary>
        private void DoImagePrecedenteVideo(int jumpTimeFrame = 0)
        {
            _currentImageTotale -= 1;
            if (CanDoImagePrecedenteVideo(jumpTimeFrame))
            {
                _currentImageTotale -= 1;
                if (jumpTimeFrame > 0)
                {
                    _currentImageTotale -= jumpTimeFrame;
                    _videoIR.ParserImagesVideoUnique(_videoIR.HeaderSize + _videoIR.NumImgToPick[_currentImageTotale] * _videoIR.ImageSize);
                }
                else if (!_isPlaying)
                {
                    // Walks back to the first slot of the preceding distinct frame. Example:
                    // [0,1,1,1,2] with slot 4 shown (index 5) reaches index 3 and sets trouBlanc =
                    // 2 - 1 = 1. Slots 3 and 2 repeat their predecessor, so the walk stops at slot
                    // 1 and frame 1 loads.
                    int trouBlanc = _videoIR.NumImgToPick[_currentImageTotale + 1] - 1;
                    bool end = false;
                    while (!end && _currentImageTotale > 0)
                    {
                        if (trouBlanc < _videoIR.NumImgToPick[_currentImageTotale])
                        {
                            _currentImageTotale--;
                        }
                        else if (_videoIR.NumImgToPick[_currentImageTotale - 1] == _videoIR.NumImgToPick[_currentImageTotale])
                        {
                            _currentImageTotale--;
                        }
                        else
                        {
                            end = true;
                        }
                    }
                    _videoIR.ParserImagesVideoUnique(_videoIR.HeaderSize + _videoIR.NumImgToPick[_currentImageTotale] * _videoIR.ImageSize);
                }
                else if (_videoIR.NumImgToPick[_currentImageTotale + 1] != _videoIR.NumImgToPick[_currentImageTotale])
                {
                    _videoIR.ParserImagesVideoUnique(_videoIR.HeaderSize + _videoIR.NumImgToPick[_currentImageTotale] * _videoIR.ImageSize);
                }
                _videoPlayerView.sliderVideo.Value = (float)_currentImageTotale / ((float)_videoIR.ImageNbAvecTrou - 1);
                _videoPlayerView.timerVideo.Text = CurentTimerVideo;
                _currentImageTotale += 1;
                DisplayMinMaxPoint();
            }
            
        }

        /// <summary>
        /// Rewinds to slot 0 and parses the frame at offset HeaderSize, the first in the file. It
        /// then redraws and pauses, which lets the play loop end.
        /// </summary>
        private void DoStopVideo()
        {
            _currentImageTotale = 0;
            _videoPlayerView.sliderVideo.Value = 0;
            _videoPlayerView.sliderVideo.IsEnabled = true;
            _imgDisplayIsTrou = false;
            _videoIR.ParserImagesVideoUnique(_videoIR.HeaderSize);
            AffichageImageVideo();
            DoPauseVideo();
        }

        private void DoPlayPauseVideo()
        {
            if (_isPlaying) { DoPauseVideo(); }
            else { DoPlayVideo(); }
        }

        /// <summary>
        /// Clearing _isPlaying stops OnPlayChangeImage after its current wait; the slider is
        /// re-enabled for dragging.
        /// </summary>
        private void DoPauseVideo()
        {
            _isPlaying = false;
            _videoPlayerView.sliderVideo.IsEnabled = true;
            _imgDisplayIsTrou = false;
            _videoPlayerView.PlayPauseImgButton.Source = new BitmapImage(new Uri("pack://application:,,,/CamReport;component/Ressources/Icones/Symbols_Play_32xLG.png"));
            DisplayMinMaxPoint();
        }

        /// <summary>
        /// The slider is disabled during playback so user drags cannot reach the paused branch of
        /// the slider setter.
        /// </summary>
        private void DoPlayVideo()
        {
            _isPlaying = true;
            _formeCanvasViewModel.FormeCanvas.Children.Remove(_formeCanvasViewModel.MaxVideo);
            _formeCanvasViewModel.FormeCanvas.Children.Remove(_formeCanvasViewModel.MinVideo);
            DisplayMinMaxPoint();
            _videoPlayerView.sliderVideo.IsEnabled = false;
            _videoPlayerView.PlayPauseImgButton.Source = new BitmapImage(new Uri("pack://application:,,,/CamReport;component/Ressources/Icones/Symbols_Pause_32xLG.png"));
            OnPlayChangeImage();
        }

        /// <summary>
        /// A null opacity compares as not greater than 0, so it switches to fully opaque (255).
        /// </summary>
        public void DoIsothermeOpacitySwitch()
        {
            if (IsothermeOpacity > 0) { IsothermeOpacity = 0; }
            else { IsothermeOpacity = 255; }
        }
        private void DoBornesPaletteAutomatiques()
        {
            AjustementMax = TempMaxVideo;
            AjustementMin = TempMinVideo;
        }
        /// <summary>
        /// Acts only when the video declares a wave file and that file exists. Each start reopens
        /// the file, so playback restarts from the beginning. Any exception from opening, playing
        /// or stopping shows a localized message and leaves the playing flag unchanged.
        /// </summary>
        private void DoLecteurAudio()
        {

            if (VideoIR.VideoIRFileHasWaveFile(Uri) && File.Exists(_wavPath))
            {
                if (_audioPlayer == null)
                {
                    _audioPlayer = new MediaPlayer();
                    _audioPlayer.MediaEnded += DoMediaEnded;
                }
                try
                {
                    if (!_audioPlayerIsPlaying)
                    {
                        Uri wavUri = new Uri(_wavPath);
                        _audioPlayer.Open(wavUri);
                        _audioPlayer.Play();
                        _audioPlayerIsPlaying = true;
                        OnPropertyChanged("IconePlayer");
                    }
                    else
                    {
                        _audioPlayer.Stop();
                        _audioPlayerIsPlaying = false;
                        OnPropertyChanged("IconePlayer");
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(MainViewModel.RmReleve.GetString("FormatFichierWAWNonPrisEnCharge"));
                }
			}
        }

        /// <summary>
        /// Raised by the player at the end of the audio; it resets the flag so the icon returns to
        /// the speaker.
        /// </summary>
        private void DoMediaEnded(object sender, EventArgs e)
        {
            _audioPlayerIsPlaying = false;
            OnPropertyChanged("IconePlayer");
        }

        #endregion

        #region Can
        /// <summary>
        /// True while the target slot lies inside the timeline. Example: 100 slots and index 99
        /// with jump 0 gives true, and index 100 gives false. With a jump of 250 the index must
        /// stay below 100 - 250.
        /// </summary>
        private bool CanDoImageSuivanteVideo(int jumpTimeFrame = 0)
        {
            return (_currentImageTotale + jumpTimeFrame <  _videoIR.ImageNbAvecTrou );
        }

        /// <summary>
        /// Strictly greater than zero, so there is no step back from slot 0.
        /// </summary>
        private bool CanDoImagePrecedenteVideo(int jumpTimeFrame = 0)
        {
            return (_currentImageTotale - jumpTimeFrame > 0);
        }
        /// <summary>
        /// Requires both the wave flag on the video and an existing file; on success it also makes
        /// the sound button visible.
        /// </summary>
        public bool CanDoLecteurAudio()
        {
            if (VideoIR.VideoIRFileHasWaveFile(Uri))
            {
                if (File.Exists(_wavPath))
                {
                    _soundVisibility = Visibility.Visible;
                    return true;
                }
                else return false;
            }
            else return false;
        }
        #endregion

        #region Utilitaire
        /// <summary>
        /// Runs on the dispatcher during playback; after drawing it stops once the index has
        /// reached the end of the timeline.
        /// </summary>
        private void DoAfficherImageVideoPlaying()
        {
            AffichageImageVideo();
            if (!CanDoImageSuivanteVideo())
            {
                DoStopVideo();
            }
        }
        /// <summary>
        /// Renders the current frame, updates the timer text, recomputes the frame and shape
        /// statistics, and redraws the palette. Unlike RecalculerBitmap, it does not store
        /// ApercuImage.
        /// </summary>
        public void AffichageImageVideo()
        {
            _videoPlayerView.ImageVideoIR.Source = _videoIR.ImagesVideoIR.CalculerBitmapLive(_videoIR.PaletteInformations, TempMinVideo, TempMaxVideo, _videoIR.AjustementMin, _videoIR.AjustementMax);
            _videoPlayerView.timerVideo.Text = CurentTimerVideo;
            CalculerStatMateriel();
            ShowPaletteVideo();
        }
        /// <summary>
        /// The palette bar covers the overlap of the frame's and the video's ranges. Example: a
        /// frame spanning 20..80 in a video spanning 10..60 gives a 20..60 bar.
        /// </summary>
        public void ShowPaletteVideo()
        {
            _videoPlayerView.PaletteImageVideoIR.Source = _videoIR.PaletteInformations.palettes.GetPalette(_videoIR.PaletteInformations,
                Math.Min(_videoIR.ImagesVideoIR.TempMax, _videoIR.TempMaxVideo),
                Math.Max(_videoIR.ImagesVideoIR.TempMin, _videoIR.TempMinVideo),
                _videoIR.BorneInfPalette, _videoIR.BorneSupPalette);
            OnPropertyChanged("BitmapPalette");
        }
        /// <summary>
        /// Truncates the mouse position on the canvas to whole pixels. The displayed temperature
        /// grid is indexed [row, column], that is [y, x]. The text is the converted temperature
        /// followed by "[x, y]". DoImageSuivanteVideo also calls this with null arguments to
        /// refresh the readout after a step.
        /// </summary>
        public void CalculCoordonnees(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int posX = (int)Mouse.GetPosition(_formeCanvasViewModel.FormeCanvas).X;
            int posY = (int) Mouse.GetPosition(_formeCanvasViewModel.FormeCanvas).Y;
            var temperatureConverter = new TemperatureConverter();
            if (posY < _videoIR.ImagesVideoIR.Height && posX < _videoIR.ImagesVideoIR.Width && posX >= 0 && posY >= 0)
            {
                float temperatureConvertie = 0;
                GrandeursPhysiques.CalculerValeurTemperature1958(_videoIR.GrandeursPhysiquesActuelles,ref _videoIR.ImagesVideoIR.TemperaturesAffiches[posY, posX], ref temperatureConvertie);
                Pointeur = $"{temperatureConverter.Convert(temperatureConvertie, null, 2, CultureInfo.InvariantCulture)?.ToString()} [{posX.ToString()}, {posY.ToString()}] ";
            }
            else { Pointeur = ""; }
        }

        /// <summary>
        /// Maps each stored model to its view model by type; models of any other type are skipped.
        /// </summary>
        private void CompleteListeForme(List<FormeModel> listFormeModel)
        {
            foreach (FormeModel forme in listFormeModel)
            {
                FormeViewModel formeViewModel;
                if (forme is EllipseModel)
                {
                    formeViewModel = new EllipseViewModel(this, forme);
                    ListeFormeViewModel.Add(formeViewModel);
                }
                else if (forme is RectangleModel)
                {
                    formeViewModel = new RectangleViewModel(this, forme);
                    ListeFormeViewModel.Add(formeViewModel);
                }
                else if (forme is PolylineModel)
                {
                    formeViewModel = new PolylineViewModel(this, forme);
                    ListeFormeViewModel.Add(formeViewModel);
                }
                else if (forme is PolygoneModel)
                {
                    formeViewModel = new PolygoneViewModel(this, forme);
                    ListeFormeViewModel.Add(formeViewModel);
                }
                else if (forme is PointModel)
                {
                    formeViewModel = new PointViewModel(this, forme);
                    ListeFormeViewModel.Add(formeViewModel);
                }
            }
        }

        /// <summary>
        /// Adds to both the view list and the model list; the CollectionChanged hook informs the
        /// report view model.
        /// </summary>
        public void AjouterForme(FormeViewModel formeVM)
        {
            ListeFormeViewModel.Add(formeVM);
            VideoIR.Formes.Add(formeVM.FormeModel);
        }

        /// <summary>
        /// Also removes the shape from the graphs of every inspection whose image view model
        /// matches the shape's image.
        /// </summary>
        public void SupprimerForme(FormeViewModel formeVM)
        {
            ListeFormeViewModel.Remove(formeVM);
            VideoIR.Formes.Remove(formeVM.FormeModel);
            foreach (InspectionViewModel inspectionVM in MainViewModel.RapViewModel.ListeInspectionViewModel)
            {
                if (inspectionVM.ImageIRViewModel == formeVM.ImageIR) { inspectionVM.Graphes.Remove(formeVM); }
            }
        }

        public void DoGrandeursPhysiques(Boolean annimation = true)
        {
            // A cible selection other than the first entry is retargeted to this video.
            if (MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.selectionCible.SelectedIndex != 0) { MainViewModel.RelViewModel.DoChangerCibleGrandeursPhysiques(this); }

            if (annimation)
            {
                ColorAnimation colorAnimation = new ColorAnimation();
                //Couleurs de l'utilisation du widget dans la section grandeur physique
                colorAnimation.To = (Color)ColorConverter.ConvertFromString("#f8fafc");
                colorAnimation.From = (Color)ColorConverter.ConvertFromString("#ffdfb1");
                colorAnimation.Duration = TimeSpan.FromSeconds(2);
                // Two-second fade of the group box background from the highlight colour back to
                // the base colour.
                MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.GroupBox.Background.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
            }
        }
        /// <summary>
        /// Shows the wait cursor while statistics and the bitmap are recomputed; setting null
        /// restores the normal cursor.
        /// </summary>
        public void MAJTemperaturesActuelles()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            CalculerStatMateriel();
            RecalculerBitmap(); 
            Mouse.OverrideCursor = null;
        }

        public void LeaveCalculCoordonnees(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Pointeur = "";
        }

        /// <summary>
        /// Converts a raw value with the 1958 routine and stores it in TempMax (index 1), TempMin
        /// (2) or TempMoy (3); other indexes store nothing. Example: 25 gives "77.00 °F", "298.15
        /// K" or "25.00 °C". The decimal separator follows the current culture.
        /// </summary>
        private string AffichageTemperature(float temp, int index = 0)
        {
            float newTemp = 0;
            GrandeursPhysiques.CalculerValeurTemperature1958(_videoIR.GrandeursPhysiquesActuelles, ref temp, ref newTemp);
            switch (index)
            {
                case 1: TempMax = newTemp; break;
                case 2: TempMin = newTemp; break;
                case 3: TempMoy = newTemp; break;
            }
            switch (_temperatureUnit)
            {
                case TemperatureUnitEnum.F: return ((newTemp) * 1.8 + 32).ToString("0.00") + " °F";
                case TemperatureUnitEnum.K: return (newTemp + 273.15f).ToString("0.00") + " K";
                default:                    return (newTemp).ToString("0.00") + " °C";
            }
        }

        public void CalculerStatMateriel()
        {
            _videoPlayerView.TempMaxVideoIR.Text = GetTempMaxImage;
            _videoPlayerView.TempMinVideoIR.Text = GetTempMinImage;
            // The text is discarded; the getter is read only so that TempMoy gets updated.
            _ = GetTempMoyImage;
            if (ListeFormeViewModel != null)
            {
                for (int i = 0; i < ListeFormeViewModel.Count; i++)
                {
                    if (ListeFormeViewModel[i].modelGraphiqueForme != null)
                    {
                        // Shapes with a graph first refresh their annotations, then every shape
                        // recomputes its statistics on the current frame.
                        ListeFormeViewModel[i].MAJGraphiqueTemperatureVideo_Annotations(true);
                    }
                    ListeFormeViewModel[i].CalculerStatMaterielVideo();
                }
            }
        }

        /// <summary>
        /// Recomputes the model's frame statistics, re-notifies the dependent bindings and
        /// refreshes shape graphs. It then closes the adjustment and isotherm windows and drops
        /// their references.
        /// </summary>
        public void MiseAJoursDeTout()
        {
            _videoIR.CalculerStatImageIR();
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

            foreach (FormeViewModel forme in ListeFormeViewModel)
            {
                if (forme.modelGraphiqueForme != null)
                {
                    forme.MAJGraphiqueTemperatureVideo();
                }
            }
            if (_fenetreAjustementVideo != null) { _fenetreAjustementVideo.Close(); _fenetreAjustementVideo = null; }
            if (_fenetreIsotherme != null) { _fenetreIsotherme.Close(); _fenetreIsotherme = null; }
        }

        /// <summary>
        /// Type 0 leaves both markers hidden, type 1 shows both, and any other value leaves the
        /// current visibility as it is.
        /// </summary>
        private void AffichageCurseur()
        {
            if (_videoIR.Database.CursType == 0) { return; }
            else if (_videoIR.Database.CursType == 1)
            {
                MinVisible = true;
                MaxVisible = true;
            }
        }
        #endregion
    }
}
