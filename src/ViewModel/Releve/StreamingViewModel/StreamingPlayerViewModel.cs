/*
 * Drives the live thermal-camera window: it connects a StreamingClient to the IP typed in four
 * view fields, then fetches images one at a time, either on demand or from a 5 ms WinForms timer
 * while streaming mode is on. Each fetched image is painted with the chosen palette and refreshes
 * the min/max labels, the mouse temperature pointer and every shape's tooltip and graph. Two
 * scores come from each fetch: the timeout score counts failures in a row and shows a warning or
 * forces a disconnect, while the fetch time and the client's error count pick the connection icon.
 * The flags chain the commands: connect before streaming, streaming before recording, and a
 * disconnect stops recording first, then streaming, then closes the flux. While recording, each
 * streamed image's bytes are appended to a .vid file whose 20-byte header is written when
 * recording stops.
 */
using Microsoft.Win32;
using OxyPlot;
using WeldaTix.Model;
using WeldaTix.Model.Formes;
using WeldaTix.Model.Images;
using WeldaTix.View.ReleveView;
using WeldaTix.ViewModel.HistoriqueActions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Converter;
using System.Configuration;
using WeldaTix.Model.Streaming;

namespace WeldaTix.ViewModel.Releve.StreamingViewModel
{
    /// <summary>
    /// Holds both the shared client state and direct references to named controls of
    /// StreamingPlayerView, so many methods write to controls instead of going through bindings;
    /// CalculerStatMateriel is the IMaterielViewModel entry point.
    /// </summary>
    class StreamingPlayerViewModel : StreamingPlayerModelViewModel, IMaterielViewModel
    {
        /// <summary>
        /// Same client passed to the base constructor; it owns the connection flag, the last image
        /// and its raw bytes, the palette and the shape models read throughout this class.
        /// </summary>
        private StreamingClient _streamingClient;

        // Vue
        private StreamingPlayerView _streamingPlayerView;
     
        // Données
        private TemperatureUnitEnum _temperatureUnit;
        /// <summary>
        /// WinForms timer whose ticks come through the UI message loop; only DoOnOffStreaming and
        /// the forced disconnect start or stop it.
        /// </summary>
        private System.Windows.Forms.Timer _timerStreaming;
        /// <summary>
        /// True means idle: it gates the connect command, and every exit path of DoConnectToCamera
        /// and DoDisconnectCamera sets it back to true.
        /// </summary>
        private bool _isConnectingDisconnecting = true;

        // 
        private bool _fluxPause = false;
        /// <summary>
        /// True from the moment the record file is created until its header is rewritten and
        /// closed; while true, the StreamingOnOff command cannot run.
        /// </summary>
        private bool _recordScreen = false;
        /// <summary>
        /// Mirrors whether the timer is running; DoOnOffStreaming flips it only after the view is
        /// updated.
        /// </summary>
        private bool _streamingMode = false;

        // Record file and var
        private System.IO.FileStream _fsRecord;
        /// <summary>
        /// Images appended to the open record file; written into header bytes 8-11 when recording
        /// stops, then reset.
        /// </summary>
        private int _imgSaveInFile = 0;

        // Streaming score
        private int _qualityFluxScore = 0;
        /// <summary>
        /// Failed fetches in a row: a success resets it to 0, 10 shows the timeout banner while
        /// streaming, 40 forces a disconnect.
        /// </summary>
        private int _timeoutScore = 0;

        /// <summary>
        /// Created in the constructor with this instance; CalculCoordonnees reads the mouse
        /// position relative to its FormeCanvas.
        /// </summary>
        private FormeCanvasViewModel _formeCanvasViewModel;

        // température point
        private string _pointeur = "";
        private GrandeursPhysiquesViewModel _grandeursPhysiquesVM;
        private ObservableCollection<FormeViewModel> _listeFormeViewModel = new ObservableCollection<FormeViewModel>();
        private UndoRedo _historique;
        private CalculsGrandeursPhysiquesViewModel _calculsGrandeursPhysiquesViewModel;
        /// <summary>
        /// Milliseconds taken by the last getImage call; it feeds LastTimeDone and the icon
        /// thresholds.
        /// </summary>
        private double _timeToDoneImg = 0;
        private bool _grandeursPhysiques1958 = true;
        private Visibility _pointeurVisibility;

        // status constant
        private const int ORANGE_LEVEL_CONNECTION = 10;
        /// <summary>
        /// Added, plus 5, to the quality score on every failed fetch, so a single failure adds 40.
        /// </summary>
        private const int RED_LEVEL_CONNECTION = 35;
        private const int WARNING_TIMEOUT_IMAGES = 10;
        private const int DISCONNECT_TIMEOUT_IMAGES = 40;
        /// <summary>
        /// A successful fetch that takes more than 150 ms or less than 10 ms adds 10 to the quality
        /// score; anything in between takes 3 off while the score is above 0.
        /// </summary>
        private const int MAX_TIME_TO_RECEIVE = 150;
        /// <summary>
        /// Icon thresholds on fetch time: see IconStatusConnectionCamera for how they combine with
        /// the error count.
        /// </summary>
        private const int ORANGE_LEVEL_CADENCE = 100;
        private const int RED_LEVEL_CADENCE = 500;

        #region Getters & Setters
        /// <summary>
        /// The three Get...Image getters return the text placeholder "00.00" until the connection
        /// is established, then format the last image's value through AffichageTemperature in the
        /// current unit.
        /// </summary>
        public string GetTempMoyImage
        {
            get
            {
                if (!_streamingClient.ConnectionEstablished) { return "00.00"; }
                return AffichageTemperature(_streamingClient.LastImage.TempMoy);
            }
        }
        public string GetTempMaxImage
        {
            get
            {
                if (!_streamingClient.ConnectionEstablished) { return "00.00"; }
                return AffichageTemperature(_streamingClient.LastImage.TempMax);
            }
        }
        public string GetTempMinImage {
            get
            {
                if (!_streamingClient.ConnectionEstablished) { return "00.00"; }
                return AffichageTemperature(_streamingClient.LastImage.TempMin);
            }
        }
        /// <summary>
        /// The numeric TempMin/TempMax/TempMoy read the client's own properties, not LastImage, and
        /// return 0 when not connected.
        /// </summary>
        public float TempMin {
            get 
            {
                if (!_streamingClient.ConnectionEstablished) { return 0; }
                return StreamingClient.TempMin;
            }
        }
        public float TempMax
        {
            get
            {
                if (!_streamingClient.ConnectionEstablished) { return 0; }
                return StreamingClient.TempMax;
            }
        }

        public float TempMoy
        {
            get
            {
                if (!_streamingClient.ConnectionEstablished) { return 0; }
                return StreamingClient.TempMoy;
            }
        }
        /// <summary>
        /// The getter hides the pointer whenever its text is empty or the relevé view model
        /// disallows it, whatever value was stored; only otherwise does the stored value count.
        /// </summary>
        public Visibility PointeurVisibility 
        {
            get
            {
                if (_pointeur == "" || !MainViewModel.RelViewModel.AutorisePointeur)
                {
                    return Visibility.Hidden;
                }
                return _pointeurVisibility;
            }
            set
            {
                if (_pointeurVisibility != value)
                {
                    _pointeurVisibility = value;
                    OnPropertyChanged(nameof(PointeurVisibility));
                }
            }
        }
        /// <summary>
        /// Below 1000 ms the time is padded to three digits with a space, e.g. 42.7 gives "043 ms";
        /// from 1000 it uses four digits and no space, e.g. 1234.4 gives "1234ms".
        /// </summary>
        public string LastTimeDone {
            get
            {
                if (_timeToDoneImg < 1000) { return $"{_timeToDoneImg:000} ms"; }
                else { return $"{_timeToDoneImg:0000}ms"; }
            }
        }
        /// <summary>
        /// Text comes from the relevé resources; connect and disconnect raise a change for it once
        /// they finish.
        /// </summary>
        public string ButtonConnectText { 
            get 
            {
                if (!_streamingClient.ConnectionEstablished) { return MainViewModel.RmReleve.GetString("Connexion"); }
                else { return MainViewModel.RmReleve.GetString("Deconnexion"); }
            } 
        }
        public bool IsStreamingModeOn { get { return _streamingMode; } }
        public bool IsRecordModeOn { get { return _recordScreen; }}
        public Model.Images.Palette Palettes { get { return _streamingClient.PaletteInformations.palettes; }}
        /// <summary>
        /// Green needs both a fetch under 100 ms and no image error; orange needs under 500 ms and
        /// fewer than 3 errors; anything else is red. For example 80 ms with 1 error is orange, and
        /// 600 ms with 0 errors is red. A new BitmapImage is built on each read.
        /// </summary>
        public BitmapImage IconStatusConnectionCamera{
            get
            {
                if (_timeToDoneImg < ORANGE_LEVEL_CADENCE && _streamingClient.NbErrorImage == 0) { return new BitmapImage(new Uri("pack://application:,,,/CAmReport;component/Ressources/Icones/wifi_service_green.png")); }
                else if (_timeToDoneImg < RED_LEVEL_CADENCE && _streamingClient.NbErrorImage < 3) { return new BitmapImage(new Uri("pack://application:,,,/CAmReport;component/Ressources/Icones/wifi_service_orange.png")); }
                return new BitmapImage(new Uri("pack://application:,,,/CAmReport;component/Ressources/Icones/wifi_service_red.png"));
            } 
        }
     
        public FormeCanvasViewModel FormeCanvasViewModel {
            get
            {
                return _formeCanvasViewModel;
            }
            set
            {
                if (_formeCanvasViewModel != value)
                {
                    _formeCanvasViewModel = value;
                    OnPropertyChanged("FormeCanvas");
                }
            }
        }
        
        public StreamingPlayerView StreamingPlayerView { get { return _streamingPlayerView; } }
        public StreamingClient StreamingClient { get { return _streamingClient; } }
        /// <summary>
        /// Forwards straight to the client; nothing is raised here.
        /// </summary>
        public int NbPoint
        {
            get
            {
                return StreamingClient.NbPoint;
            }
            set
            {
                StreamingClient.NbPoint = value;
            }
        }
        /// <summary>
        /// Set by CalculCoordonnees and cleared on mouse leave; PointeurVisibility is raised too
        /// because its result depends on whether this text is empty.
        /// </summary>
        public String Pointeur {
            get
            {
                return _pointeur;
            }
            set
            {
                if (_pointeur != value)
                {
                    _pointeur = value;
                    OnPropertyChanged(nameof(Pointeur));
                    OnPropertyChanged(nameof(PointeurVisibility));
                }
            }
        }
        /// <summary>
        /// Shape view models; AjouterForme and SupprimerForme keep this list and
        /// StreamingClient.Formes changed together.
        /// </summary>
        public ObservableCollection<FormeViewModel> ListeFormeViewModel { 
            get 
            {
                return _listeFormeViewModel;
            }
            set
            {
                _listeFormeViewModel = value;
                OnPropertyChanged(nameof(ListeFormeViewModel));
            }
        }

        #region getter setter grandeurs physique
        public bool GrandeursPhysiques1958
        {
            get
            {
                return _grandeursPhysiques1958;
            }
            set
            {
                _grandeursPhysiques1958 = value;
                OnPropertyChanged(nameof(GrandeursPhysiques1958));
            }
        }
        /// <summary>
        /// Raw grid of the last image, indexed [line, column]; there is no connection check, so
        /// LastImage must already exist.
        /// </summary>
        public float[,] TemperaturesActuelles
        {
            get {
                return _streamingClient.LastImage.Donnees;
            }
        }
        public GrandeursPhysiquesViewModel GrandeursPhysiquesActuelles
        {
            get
            {
                return _grandeursPhysiquesVM;
            }
            set
            {
                _grandeursPhysiquesVM = value;
            }
        }
       
        #endregion
 
        public UndoRedo Historique
        {
            get
            {
                return _historique;
            }
        }

        /// <summary>
        /// Read by AffichageTemperature on every format; the setter raises the name
        /// "ChangerUnitTemperature".
        /// </summary>
        public TemperatureUnitEnum TemperatureUnit { 
            get 
            {
                return _temperatureUnit; 
            }
            set 
            {
                _temperatureUnit = value;
                OnPropertyChanged("ChangerUnitTemperature");
            } 
        }
        public BitmapImage Icone { get { return new BitmapImage(new Uri("pack://application:,,,/CamReport;component/Ressources/Icones/thermal_camera.png")); } }
        #endregion

        #region commandes

        ICommand _connectDisconnectCamera;
        /// <summary>
        /// Created once; runnable only while no connect or disconnect is in progress.
        /// </summary>
        public ICommand ConnectDisconnectCamera
        {
            get
            {
                if (_connectDisconnectCamera == null)
                {
                    _connectDisconnectCamera = new RelayCommand(() => DoConnectDisconnectCamera(),
                    () => _isConnectingDisconnecting == true);
                }
                return _connectDisconnectCamera;
            }
        }
        ICommand _recordScreenOnOff;
        /// <summary>
        /// Needs a connection and streaming mode, because images are only written to the file as
        /// GetNextImageFromCamera fetches them.
        /// </summary>
        public ICommand RecordScreenOnOff
        {
            get
            {
                if (_recordScreenOnOff == null)
                {
                    _recordScreenOnOff = new RelayCommand(() => DoOnOffRecordScreen(), ()=> _streamingClient.ConnectionEstablished == true && _streamingMode == true);
                }
                return _recordScreenOnOff;
            }
        }
        ICommand _streamingOnOff;
        /// <summary>
        /// Blocked while recording, so streaming cannot be paused under an open record file.
        /// </summary>
        public ICommand StreamingOnOff
        {
            get
            {
                if (_streamingOnOff== null)
                {
                    _streamingOnOff = new RelayCommand(() => DoOnOffStreaming(), () => _streamingClient.ConnectionEstablished == true && _recordScreen == false);
                }
                return _streamingOnOff;
            }
        }
        ICommand _requireImageAction;
        /// <summary>
        /// One manual fetch, allowed only when the timer is not running, so it never runs alongside
        /// the streaming ticks.
        /// </summary>
        public ICommand RequireImageAction
        {
            get
            {
                if (_requireImageAction == null)
                {
                    _requireImageAction = new RelayCommand(() => GetNextImageFromCamera(),
                    () => _streamingClient.ConnectionEstablished == true && _streamingMode == false);
                }
                return _requireImageAction;
            }
        }
        ICommand _openStreamingWindow;
        /// <summary>
        /// Opens the streaming MDI child or focuses the existing one; CanDoStreaming always returns
        /// true.
        /// </summary>
        public ICommand Capture
        {
            get
            {
                if (_openStreamingWindow == null)
                {
                    _openStreamingWindow = new RelayCommand(() => DoStreaming(),
                    () => CanDoStreaming());
                }
                return _openStreamingWindow;
            }
        }
        ICommand precedent;
        /// <summary>
        /// Undo and redo move one step on the history created in the constructor, and each is
        /// enabled by that history's own check.
        /// </summary>
        public ICommand Precedent
        {
            get
            {
                if (precedent == null)
                {
                    precedent = new RelayCommand(() => _historique.Undo(1) , () => _historique.IsUndoPossible());
                }

                return precedent;
            }
        }
        ICommand suivant;
        public ICommand Suivant
        {
            get
            {
                if(suivant == null)
                {
                    suivant = new RelayCommand(() => _historique.Redo(1), ()=> _historique.IsRedoPossible());
                }
                return suivant;
            }
        }

        #endregion

        #region Constructeur
        /// <summary>
        /// The palette index is set to 0 before the SelectionChanged handler is attached, so this
        /// first selection does not run DoChangerPalette. The timer is set up but not started. The
        /// IP fields are filled from the config, and any point shapes already held by the client
        /// get view models.
        /// </summary>
        public StreamingPlayerViewModel(StreamingClient streamingClient, StreamingPlayerView streamingPlayerView, MainViewModel mainVM, TemperatureUnitEnum tempEnumUnit)
            :base(streamingClient, streamingPlayerView, mainVM)
        {
            _streamingPlayerView = streamingPlayerView;
            _streamingClient = streamingClient;
            _streamingClient.Nom = MainViewModel.RmRubban.GetString("Capture");
            _formeCanvasViewModel = new FormeCanvasViewModel(this);
            _historique = new UndoRedo(this);
            _temperatureUnit = tempEnumUnit;
            _isConnectingDisconnecting = true;

            _recordScreen = false;
            _streamingMode = false;
            _qualityFluxScore = 0;
            _timerStreaming = new System.Windows.Forms.Timer();
            // Each tick runs DoGetNextImageFromCamera; the real rate is bounded by how long each
            // fetch takes on the UI thread.
            _timerStreaming.Interval = 5;
            _timerStreaming.Tick += DoGetNextImageFromCamera;

            _streamingPlayerView.SelectionPalette.SelectedIndex = 0;
            _streamingPlayerView.SelectionPalette.SelectionChanged += DoChangerPalette;
            
            // Runs after the view is assigned because it writes the IP fields and may show a
            // warning and rewrite the config.
            loadIpAddressInConfigFile();

            if(streamingClient.Formes.Count > 0)
            {
                CompleteListeForme(streamingClient.Formes);
            }
        }

        #endregion

        #region Do Method
        /// <summary>
        /// Toggles recording. Stopping rewrites the header over the 20 zero bytes reserved at the
        /// start, closes the file, reports the count and resets it. Starting asks for a path,
        /// creates the file and writes the placeholder header, the client's chunk-info bytes and
        /// its database bytes. Each image is then appended by GetNextImageFromCamera.
        /// </summary>
        public void DoOnOffRecordScreen()
        {
            // Si l'enregistrement est fini
            if (_recordScreen)
            {
                // Modifier l'entete du fichier pour connaitre le nombre d'image enregistrer
                byte[] ENTETE_NOMBRE_IMAGE_ENREGISTREMENT = new byte[20];
                // Header layout: bytes 0-5 hold the ASCII marker, byte 6 stays 0, byte 7 is 1,
                // then three Int32 values in machine byte order at 8, 12 and 16: image count,
                // database length and the length of one image.
                Array.Copy(System.Text.Encoding.ASCII.GetBytes(".IRVID"), 0, ENTETE_NOMBRE_IMAGE_ENREGISTREMENT, 0, 6);
                ENTETE_NOMBRE_IMAGE_ENREGISTREMENT[7] = 1;
                Array.Copy(BitConverter.GetBytes(_imgSaveInFile), 0, ENTETE_NOMBRE_IMAGE_ENREGISTREMENT, 8, BitConverter.GetBytes(_imgSaveInFile).Length);
                Array.Copy(BitConverter.GetBytes(_streamingClient.DatabaseByte.Length), 0, ENTETE_NOMBRE_IMAGE_ENREGISTREMENT, 12, BitConverter.GetBytes(_streamingClient.DatabaseByte.Length).Length);
                // The single image length is taken from the last image at stop time; a reader
                // sizes every record with it.
                Array.Copy(BitConverter.GetBytes(_streamingClient.LastImageByte.Length), 0, ENTETE_NOMBRE_IMAGE_ENREGISTREMENT, 16, BitConverter.GetBytes(_streamingClient.LastImageByte.Length).Length);
                // The stream sits at the end after the appended images, so it must go back to
                // offset 0 to overwrite the placeholder rather than add a second header.
                _fsRecord.Seek(0, System.IO.SeekOrigin.Begin);
                _fsRecord.Write(ENTETE_NOMBRE_IMAGE_ENREGISTREMENT, 0, ENTETE_NOMBRE_IMAGE_ENREGISTREMENT.Length);
                // The stream is closed but the field is kept; the next start creates a new stream.
                _fsRecord.Close();

                // MessageBox
                MessageBox.Show(string.Format(MainViewModel.RmReleve.GetString("EnregistrementEffectueAvecSucces"), _imgSaveInFile),
                    "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                _recordScreen = false;
                _streamingPlayerView.RecordScreeenBtnImg.Source = new BitmapImage(new Uri("pack://application:,,,/CAmReport;component/Ressources/Icones/screen-recording-on.png"));
                _imgSaveInFile = 0;
            }
            else
            {
                // Faire apparaître une fenetre de sauvegarde
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = ".vid";
                saveFileDialog.Filter = ("(.vid)|*.vid");
                // A cancelled dialog leaves recording off and creates no file.
                if (saveFileDialog.ShowDialog() == true)
                {
                    
                    // Récupérer l'adresse
                    Uri fileUri = new Uri(saveFileDialog.FileName);
                    // FileMode.Create truncates any existing file at that path.
                    _fsRecord = new System.IO.FileStream(fileUri.LocalPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);

                    //Ecrire l'entête
                    _fsRecord.Seek(0, System.IO.SeekOrigin.Begin);
                    _imgSaveInFile = 0;
                    // Reserves the 20 header bytes; their real values are only known when
                    // recording stops.
                    _fsRecord.Write(new byte[20],0,20);
                    // Chunk info and database go first, once, before any image bytes.
                    _fsRecord.Write(_streamingClient.ChunkInFOByte, 0, _streamingClient.ChunkInFOByte.Length);
                    _fsRecord.Write(_streamingClient.DatabaseByte, 0, _streamingClient.DatabaseByte.Length);
                    _recordScreen = true;
                    _streamingPlayerView.RecordScreeenBtnImg.Source = new BitmapImage(new Uri("pack://application:,,,/CAmReport;component/Ressources/Icones/Symbols_Stop_32xLG.png"));
                }
            }
            
        }
        /// <summary>
        /// Starting shows the wifi logo and frame-time label and swaps the button to pause;
        /// stopping hides them and swaps it back to play. The flag flips last, so the command
        /// checks that read it only see the new mode after the view is updated.
        /// </summary>
        public void DoOnOffStreaming()
        {
            if (_streamingMode)
            {
                _timerStreaming.Stop() ;
                _streamingPlayerView.LogoWifi.Visibility = Visibility.Hidden;
                _streamingPlayerView.Cadence.Visibility = Visibility.Hidden;
                _streamingPlayerView.StreamingModeBtnImg.Source = new BitmapImage(new Uri("pack://application:,,,/CAmReport;component/Ressources/Icones/Symbols_Play_32xLG.png"));
            }
            else 
            { 
                _timerStreaming.Start();
                _streamingPlayerView.LogoWifi.Visibility = Visibility.Visible;
                _streamingPlayerView.Cadence.Visibility = Visibility.Visible;
                _streamingPlayerView.StreamingModeBtnImg.Source = new BitmapImage(new Uri("pack://application:,,,/CAmReport;component/Ressources/Icones/Symbols_Pause_32xLG.png"));
            }
            _streamingMode = !_streamingMode;
        }

        private void DoConnectDisconnectCamera()
        {
            if (_streamingClient.ConnectionEstablished) 
            { 
                DoDisconnectCamera();
            }
            else
            {
                DoConnectToCamera();
            }
        }
        /// <summary>
        /// Blocks the UI thread while it connects: after validating the IP and opening the flux, it
        /// fetches until a first image arrives, sleeping 250 ms between tries. tentatives is
        /// incremented before the compare, so the sixth failed try throws, about 1.5 s of sleep in
        /// all. The image area is then sized to that first image and the connection flag is set.
        /// </summary>
        public void DoConnectToCamera()
        {
            _isConnectingDisconnecting = false;

            // An empty field becomes 0 and is then judged by setIpAddress.
            int ipAddress1 = _streamingPlayerView.IpAddr1.Value.GetValueOrDefault();
            int ipAddress2 = _streamingPlayerView.IpAddr2.Value.GetValueOrDefault();
            int ipAddress3 = _streamingPlayerView.IpAddr3.Value.GetValueOrDefault();
            int ipAddress4 = _streamingPlayerView.IpAddr4.Value.GetValueOrDefault();

            // A rejected address stops here, before any control is disabled, so only the busy flag
            // needs restoring.
            if (!_streamingClient.setIpAddress(ipAddress1, ipAddress2, ipAddress3, ipAddress4))
            {
                MessageBox.Show("Pas la bonne ip");
                _isConnectingDisconnecting = true;
                return;
            }

            _streamingPlayerView.InfoConnectionText.Text = MainViewModel.RmReleve.GetString("AttenteDeConnexion");
            _streamingPlayerView.IpAddr1.IsEnabled = false;
            _streamingPlayerView.IpAddr2.IsEnabled = false;
            _streamingPlayerView.IpAddr3.IsEnabled = false;
            _streamingPlayerView.IpAddr4.IsEnabled = false;

            // Lets the catch close the flux only if OpenFlux succeeded; DoDisconnectCamera will
            // not close it, since the connection flag is still false at that point.
            bool fluxOuvert = false;
            int tentatives = 0;
            try
            {

                _streamingClient.OpenFlux();
                fluxOuvert = true;
                ShowPaletteVideo();
                // The fetches here run with ConnectionEstablished still false, so the temperature
                // labels show placeholders, and a failure shows the timeout banner because
                // streaming mode is off.
                while (_streamingClient.LastImage == null)
                {
                    GetNextImageFromCamera();
                    System.Threading.Thread.Sleep(250);
                    if (_timeoutScore > 5 || ++tentatives > 5)
                    {
                        // Throw l'exeption
                        throw new Exception(MainViewModel.RmReleve.GetString("ConnexionPerdueAvecLaCamera"));
                    }
                }
            }catch(Exception e)
            {
                if (fluxOuvert) { _streamingClient.CloseFlux(); }
                DoDisconnectCamera();
                MessageBox.Show(e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
                _isConnectingDisconnecting = true;
                return;
            }
            
            // The image control is locked to the first image's pixel size, so mouse positions on
            // the canvas map one to one onto data cells.
            _streamingPlayerView.ImageVideoIR.MaxHeight = _streamingClient.LastImage.Height;
            _streamingPlayerView.ImageVideoIR.Height = _streamingClient.LastImage.Height;
            _streamingPlayerView.ImageVideoIR.MaxWidth = _streamingClient.LastImage.Width;
            _streamingPlayerView.ImageVideoIR.Width = _streamingClient.LastImage.Width;
            // If this index differs from the current one, SelectionChanged fires and
            // DoChangerPalette repaints the first image with the camera's palette.
            _streamingPlayerView.SelectionPalette.SelectedIndex = (int)_streamingClient.PaletteInformations.paletteCouleur;
            _streamingPlayerView.WaitingToConnectScreen.Visibility = Visibility.Hidden;
            _streamingPlayerView.StreamFluxScreen.Visibility = Visibility.Visible;

            _isConnectingDisconnecting = true;
            // Set only after the first image and the view are ready; from here the getters return
            // real values and the stream, record and fetch commands can run.
            _streamingClient.ConnectionEstablished = true;
            // The address is saved only once a connection has worked.
            saveIpAddressInConfigFile(_streamingClient.IpServerAddress);

            // Initialiser les nouvelles grandeurs physiques
            _grandeursPhysiquesVM = new GrandeursPhysiquesViewModel(_streamingClient);
            _calculsGrandeursPhysiquesViewModel = new CalculsGrandeursPhysiquesViewModel(this, -100, 500);

            OnPropertyChanged(nameof(ButtonConnectText));
            MiseAJoursConnect();
        }
        /// <summary>
        /// Order matters: recording is finished first, because its header reads the client's
        /// database and last-image bytes; streaming is stopped next so no tick fetches during
        /// teardown; the flux is closed only if it was connected. Then the waiting screen, the IP
        /// fields and both scores are reset.
        /// </summary>
        public void DoDisconnectCamera()
        {
            _isConnectingDisconnecting = false;
            if(_recordScreen) { DoOnOffRecordScreen(); }
            if(_streamingMode) { DoOnOffStreaming(); }
            if (_streamingClient.ConnectionEstablished) 
            { 
                _streamingClient.CloseFlux(); 
            }
            _streamingPlayerView.WaitingToConnectScreen.Visibility = Visibility.Visible;
            _streamingPlayerView.StreamFluxScreen.Visibility = Visibility.Hidden;
            _streamingPlayerView.CommunicationTimeout.Visibility = Visibility.Hidden;
            _streamingPlayerView.InfoConnectionText.Text = MainViewModel.RmReleve.GetString("SaisirUneIPEtCliquezSurConnecter");
            _timeoutScore = 0;
            _qualityFluxScore = 0;
            _streamingPlayerView.IpAddr1.IsEnabled = true;
            _streamingPlayerView.IpAddr2.IsEnabled = true;
            _streamingPlayerView.IpAddr3.IsEnabled = true;
            _streamingPlayerView.IpAddr4.IsEnabled = true;
            _isConnectingDisconnecting = true;
            OnPropertyChanged(nameof(ButtonConnectText));
        }
        
        /// <summary>
        /// _fluxPause makes any fetch reached during the switch return at once. The combo index is
        /// cast to e_Palette, so item order must match the enum. Outside streaming mode the last
        /// image is repainted at once; while streaming, the next tick repaints it.
        /// </summary>
        public void DoChangerPalette(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox comboBox = sender as System.Windows.Controls.ComboBox;
            if(comboBox != null)
            {
                _fluxPause = true;
                _streamingClient.ChangerPaletteStreaming((e_Palette)comboBox.SelectedIndex);
                ShowPaletteVideo();
                if (!_streamingMode) { SwitchImageStream(); }
                _fluxPause = false;
            }
        }

        /// <summary>
        /// Tick handler with optional arguments so it can also be called bare. Dispatcher.Invoke at
        /// Send priority runs the fetch synchronously on the UI thread before returning.
        /// </summary>
        private void DoGetNextImageFromCamera(object sender = null, EventArgs e = null)
        {
            // Update the UI from the dispatcher and send tasks to the GUI thread
            Application.Current.Dispatcher.Invoke(new Action(() => {
                System.Threading.Thread.CurrentThread.IsBackground = true;
                GetNextImageFromCamera();
         }), System.Windows.Threading.DispatcherPriority.Send);
        }

        public void DoStreaming()
        {
            if (this.MdiChild == null)
            {
                OuvrirFenetreStreaming();
            }
            else
            {
                this.MdiChild.Focus();
            }
        }
        #endregion

        #region UniteMiseAJours

        /// <summary>
        /// Raises the temperature bindings again, then lets each shape reformat its values; only
        /// shapes that have a graph model redraw their graph.
        /// </summary>
        public void UniteTemperatureMiseAJours()
        {
            OnPropertyChanged(nameof(GrandeursPhysiquesActuelles));
            OnPropertyChanged(nameof(TempMax));
            OnPropertyChanged(nameof(TempMin));
            OnPropertyChanged(nameof(TempMoy));
            OnPropertyChanged(nameof(TemperaturesActuelles));

            foreach (FormeViewModel formeVM in ListeFormeViewModel)
            {
                formeVM.UniteTemperatureMiseAJours();
                if (formeVM.ModelGraphiqueForme != null)
                {
                    formeVM.MAJGraphiqueTemperatureVideo();
                }
            }
        }
        /// <summary>
        /// Distance units only touch the physical-quantity binding and each shape.
        /// </summary>
        public void UniteDistanceMiseAJours()
        {
            OnPropertyChanged(nameof(GrandeursPhysiquesActuelles));

            foreach (FormeViewModel formeVM in ListeFormeViewModel)
            {
                formeVM.UniteDistanceMiseAJours();
            }
        }
        #endregion

        public bool CanDoStreaming()
        {
            return true;
        }
        public void OuvrirFenetreStreaming()
        {
            MainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenMdiChildStreaming(this);
        }
        /// <summary>
        /// The mouse position on the canvas is truncated to whole pixels, e.g. (12.7, 30.2) reads
        /// Donnees[30, 12], row first. A cast of -0.4 gives 0, so a point just outside the left or
        /// top edge still maps to row or column 0. The position must fall within both the header's
        /// line/column counts and the data array's bounds. The raw value goes through the 1958
        /// calculation and TemperatureConverter, and the result is shown with "[x, y]". The event
        /// arguments are not read, which lets SwitchImageStream call it with nulls.
        /// </summary>
        public void CalculCoordonnees(object sender, MouseEventArgs e)
        {
            // Mettre dans la position actuelle de l'image la température actuelle
            int positionX, positionY;
            positionX = (int)Mouse.GetPosition(_formeCanvasViewModel.FormeCanvas).X;
            positionY = (int)Mouse.GetPosition(_formeCanvasViewModel.FormeCanvas).Y;

            var tempConvert = new TemperatureConverter();

            // Chargement du pointeur et des couleurs
            if (positionY < _streamingClient.LastImage.HeaderImg.NbLine && positionX < _streamingClient.LastImage.HeaderImg.NbCol && positionX >= 0 && positionY >= 0)
            {
                if (positionY < _streamingClient.LastImage.Donnees.GetLength(0) && positionX < _streamingClient.LastImage.Donnees.GetLength(1))
                {
                    float valeurRetournee = 0;
                    GrandeursPhysiques.CalculerValeurTemperature1958(_streamingClient.GrandeursPhysiquesActuelles, ref _streamingClient.LastImage.Donnees[positionY, positionX], ref valeurRetournee);
                    Pointeur = $"{tempConvert.Convert(valeurRetournee, null, 2, System.Globalization.CultureInfo.InvariantCulture)}" + " [" + positionX + ", " + positionY + "] ";
                }
                else
                {
                    Pointeur = "";
                }
            }
            else
            {
                Pointeur = "";
            }
            
        }
        /// <summary>
        /// Clearing the text also hides the pointer through PointeurVisibility.
        /// </summary>
        public void LeaveCalculCoordonnees(object sender, MouseEventArgs e)
        {
            Pointeur = "";
        }
        #region Streaming Method
        /// <summary>
        /// One fetch cycle. A false result or a SocketException adds 40 to the quality score and 1
        /// to the timeout score; any other exception adds 5 only. On success the image is painted,
        /// timed, possibly recorded and added to the scores. Then the quality score is capped at
        /// 105; the timeout banner shows from 10 failures while streaming, or after any failure in
        /// manual mode; 40 failures disconnect. For example, three failed fetches in a row give a
        /// timeout score of 3 and a quality score of 105 after the cap.
        /// </summary>
        private void GetNextImageFromCamera()
        {
            try
            {
                // Set only by DoChangerPalette; the early return skips the timing, the scores and
                // the refreshes below because it is outside the try body's later steps.
                if (_fluxPause) { return; }
                var startNow = DateTime.Now;

                // Get Next Image
                var recuperationCorrect = _streamingClient.getImage();

                _timeToDoneImg = (DateTime.Now - startNow).TotalMilliseconds;

                if (!recuperationCorrect)
                {
                    _qualityFluxScore += RED_LEVEL_CONNECTION + 5;
                    _timeoutScore += 1;
                }
                else
                {
                    // Afficher L'image
                    SwitchImageStream();

                    //*** Score de timeout ***//
                    if (_timeToDoneImg > MAX_TIME_TO_RECEIVE || _timeToDoneImg < 10) { _qualityFluxScore += 10; }
                    else { if (_qualityFluxScore > 0) { _qualityFluxScore -= 3; } }

                    // Record des images
                    if (_recordScreen)
                    {
                        // Appends the raw image bytes right after the previous image, with no
                        // per-image header.
                        _fsRecord.Write(_streamingClient.LastImageByte, 0, _streamingClient.LastImageByte.Length);
                        _imgSaveInFile += 1;

                        //*** Durée max de l'enregistrement ***//
                        if (_imgSaveInFile > 6985)
                        {
                            DoOnOffRecordScreen();
                        }

                    }

                    //*** Score de qualité d'image ***//
                    _qualityFluxScore += _streamingClient.NbErrorImage;

                    //*** changer l'indicateur de connexion ***//
                    if (_timeoutScore > 0) { _timeoutScore = 0; }
                    _streamingPlayerView.CommunicationTimeout.Visibility = Visibility.Hidden;

                }
                OnPropertyChanged(nameof(LastTimeDone));
            }
            catch (SocketException)
            {
                _qualityFluxScore += RED_LEVEL_CONNECTION + 5;
                _timeoutScore += 1;
            }
            catch (Exception)
            {
                _qualityFluxScore += 5;
            }

            //*** Vérification connexion ***//
            _qualityFluxScore = _qualityFluxScore > 105 ? 105 : _qualityFluxScore;

            // Affichage d'un message en cas d'avertissement
            if (_timeoutScore >= WARNING_TIMEOUT_IMAGES || (_timeoutScore > 0 && !_streamingMode))
            {
                DisplayTimeoutMessage();
            }
            // The timer is stopped before the disconnect and its message box, so no tick fetches
            // again meanwhile. DoDisconnectCamera still sees streaming mode on and turns it off
            // through DoOnOffStreaming.
            if (_timeoutScore >= DISCONNECT_TIMEOUT_IMAGES)
            {
                //Déconnexion avec la caméra
                _timerStreaming.Stop();
                DoDisconnectCamera();
                MessageBox.Show(MainViewModel.RmReleve.GetString("ConnexionPerdueAvecLaCamera"), "", MessageBoxButton.OK, MessageBoxImage.Warning);

            }
            // Fin d'affiche d'erreur.....
           
            OnPropertyChanged(nameof(IconStatusConnectionCamera));
            // Runs after failures too, so labels and tooltips are refreshed on every tick.
            MiseAJoursDeTout();
        }
        private void DisplayTimeoutMessage()
        {
            _streamingPlayerView.CommunicationTimeout.Visibility = Visibility.Visible;
            // Shows the current number of failures in a row.
            _streamingPlayerView.InfoTimeoutText.Text = string.Format(MainViewModel.RmReleve.GetString("AucuneConnexionDepuisXImages"), _timeoutScore);
        }
        /// <summary>
        /// Renders the last image with the client's palette settings, refreshes the statistics and,
        /// if the pointer is showing, recomputes it so its value follows the new frame while the
        /// mouse stays still.
        /// </summary>
        public void SwitchImageStream()
        {
            _streamingPlayerView.ImageVideoIR.Source = _streamingClient.LastImage.CalculerBitmapLive(_streamingClient.PaletteInformations);

            // Afficher le stat materiel
            CalculerStatMateriel();
            if (PointeurVisibility == Visibility.Visible)
            {
                CalculCoordonnees(null,null);
            }
        }
        private void ShowPaletteVideo()
        {
            _streamingPlayerView.PaletteImageVideoIR.Source = _streamingClient.PaletteInformations.palettes.GetPalette(_streamingClient.PaletteInformations);
        }
        #endregion

        #region Annotation et Tooltip mise a jour

        #region annotation Materiel physique
        /// <summary>
        /// The raw value goes through the 1958 calculation, then the unit conversion. A result of
        /// 25.00 gives "25.00 °C", "77.00 °F" or "298.15 K"; an unknown unit falls back to Celsius.
        /// </summary>
        private string AffichageTemperature(float temp)
        {
            float temperatureTraite = 0;
            GrandeursPhysiques.CalculerValeurTemperature1958(_streamingClient.GrandeursPhysiquesActuelles, ref temp, ref temperatureTraite);
            switch(_temperatureUnit)
            {
                case TemperatureUnitEnum.C:
                    return $"{temperatureTraite:0.00} °C";
                case TemperatureUnitEnum.F:
                    return $"{((temperatureTraite * 1.8) + 32.0):0.00} °F";
                case TemperatureUnitEnum.K:
                    return $"{(temperatureTraite + 273.15f):0.00} K";
                default:
                    return $"{temperatureTraite:0.00} °C";
            }
        }
        #endregion
        #region méthode Modification liste de forme(Point et Zone)
        /// <summary>
        /// Adds to the view list and to the client's model list together; CanPlacePoint is raised
        /// once the list holds at least 2 shapes after the add.
        /// </summary>
        public void AjouterForme(FormeViewModel formeVM)
        {
            ListeFormeViewModel.Add(formeVM);
            StreamingClient.Formes.Add(formeVM.FormeModel);
            if (_listeFormeViewModel.Count >= 2)
            {
                OnPropertyChanged("CanPlacePoint");
            }
        }
        /// <summary>
        /// Removes from both lists; CanPlacePoint is raised while at least 1 shape remains.
        /// </summary>
        public void SupprimerForme(FormeViewModel formeVM)
        {
            ListeFormeViewModel.Remove(formeVM);
            StreamingClient.Formes.Remove(formeVM.FormeModel);
            if (_listeFormeViewModel.Count >= 1)
            {
                OnPropertyChanged("CanPlacePoint");
            }
        }
        #endregion

        /// <summary>
        /// When the target selector on the main relevé view is not at index 0, the
        /// physical-quantity target is switched to this stream. Unless animation is set to false,
        /// that group box's background brush then runs a two-second colour animation between two
        /// fixed colours.
        /// </summary>
        public void DoGrandeursPhysiques(bool annimation = true)
        {

            // Si rien n'est selectionné
            if (MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.selectionCible.SelectedIndex != 0)
            {
                MainViewModel.RelViewModel.DoChangerCibleGrandeursPhysiques(this);
            }

            if (annimation)
            {
                // couleur de l'annimation
                ColorAnimation animation = new ColorAnimation();
                animation.To = (Color)ColorConverter.ConvertFromString("#f8fafc");
                animation.From = (Color)ColorConverter.ConvertFromString("#ffdfb1");
                animation.Duration = TimeSpan.FromSeconds(2);


                MainViewModel.MainWindow.Releve.GrandeurPhysiqueReleveView.GroupBox.Background.BeginAnimation(SolidColorBrush.ColorProperty,
                animation);
            }
        }
        /// <summary>
        /// Only PointModel entries get a view model; other shape models stay in the client's list
        /// without one here.
        /// </summary>
        private void CompleteListeForme(List<FormeModel> listFormeModel)
        {
            foreach(FormeModel formeModel in listFormeModel)
            {
                if (formeModel is PointModel)
                {
                    FormeViewModel pointVM = new PointViewModel(this, formeModel);
                    ListeFormeViewModel.Add(pointVM);
                }
            }
        }

        #endregion

        #region Streaming connexion config file
        private void loadIpAddressInConfigFile()
        {
            try
            {
                string[] _splitConfigIp = System.Configuration.ConfigurationManager.AppSettings["IPAddress"].Split('.');
                if (_splitConfigIp.Length != 4)
                {
                    throw new Exception(MainViewModel.RmReleve.GetString("AdresseIPIncorrecteDansFichierConfig"));
                }
                // Check if it's a valid address
                int ad1, ad2, ad3, ad4;
                int.TryParse(_splitConfigIp[0], out ad1);
                int.TryParse(_splitConfigIp[1], out ad2);
                int.TryParse(_splitConfigIp[2], out ad3);
                int.TryParse(_splitConfigIp[3], out ad4);

                // Check if it's a Valid IpAddress
                if (!_streamingClient.IsValidIpAddress(ad1, ad2, ad3, ad4))
                {
                    throw new Exception(MainViewModel.RmReleve.GetString("AdresseIPIncorrecteDansFichierConfig"));
                }

                _streamingPlayerView.IpAddr1.Value = ad1;
                _streamingPlayerView.IpAddr2.Value = ad2;
                _streamingPlayerView.IpAddr3.Value = ad3;
                _streamingPlayerView.IpAddr4.Value = ad4;
            }
            catch
            {
                MessageBox.Show(MainViewModel.RmReleve.GetString("AdresseIPIncorrecteDansFichierConfig"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                saveIpAddressInConfigFile(IPAddress.Parse("127.0.0.1"));
                _streamingPlayerView.IpAddr1.Value = 127;
                _streamingPlayerView.IpAddr2.Value = 0;
                _streamingPlayerView.IpAddr3.Value = 0;
                _streamingPlayerView.IpAddr4.Value = 1;
                return;
            }
        }
        /// <summary>
        /// Replaces the key in the executable's configuration, saves only the changed settings, and
        /// refreshes the appSettings section so the next AppSettings read sees the new value.
        /// </summary>
        private void saveIpAddressInConfigFile(IPAddress ipServer)
        {
            // save IPAddress in the Config App
            Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);

            config.AppSettings.Settings.Remove("IPAddress");
            config.AppSettings.Settings.Add("IPAddress", ipServer.ToString());

            config.Save(System.Configuration.ConfigurationSaveMode.Modified);

            // Refresh AppSetting Change
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }
        #endregion

        #region IMaterielViewModel
        /// <summary>
        /// Writes the max and min straight into the view's text blocks. For each shape it refreshes
        /// the graph annotations when a graph exists, and always refreshes the streaming tooltip
        /// statistics.
        /// </summary>
        public void CalculerStatMateriel()
        {
            _streamingPlayerView.TempMaxVideoIR.Text = GetTempMaxImage;
            _streamingPlayerView.TempMinVideoIR.Text = GetTempMinImage;
            _ = GetTempMoyImage;
            if (ListeFormeViewModel != null)
            {
                for (int i = 0; i < ListeFormeViewModel.Count; i++)
                {
                    // MAJ GRAPHIQUE
                    if (ListeFormeViewModel[i].modelGraphiqueForme != null)
                    {
                        ListeFormeViewModel[i].MAJGraphiqueTemperatureVideo_Annotations(true);
                    }
                    // MAJ TOOLTIP
                    ListeFormeViewModel[i].CalculerStatMaterielStreaming();
                }
            }
        }
        /// <summary>
        /// Called after every fetch; it recomputes the statistics, then raises change for the
        /// temperature bindings and for the palette and point names.
        /// </summary>
        public void MiseAJoursDeTout()
        {
            // MAJ TOOLTIP
            CalculerStatMateriel();
            // MAJ Textblock

            OnPropertyChanged(nameof(TempMax));
            OnPropertyChanged(nameof(TempMin));
            OnPropertyChanged(nameof(TempMoy));
            OnPropertyChanged("BitmapPalette");
            OnPropertyChanged("TempMaxPoint");
            OnPropertyChanged("TempMinPoint");
        }

        /// <summary>
        /// Runs once after a successful connection to refresh the temperatures, the campaign info
        /// and the min/max text; it also sets the base class's IsFichierIR to true.
        /// </summary>
        private void MiseAJoursConnect()
        {
            // MAJ temperatures
            OnPropertyChanged(nameof(GrandeursPhysiquesActuelles));
            OnPropertyChanged(nameof(TempMax));
            OnPropertyChanged(nameof(TempMin));
            OnPropertyChanged(nameof(TempMoy));

            // MAJ Legendes
            OnPropertyChanged("InformationsDeCampagne");
            _streamingPlayerView.TempMaxVideoIR.Text = GetTempMaxImage;
            _streamingPlayerView.TempMinVideoIR.Text = GetTempMinImage;

            IsFichierIR = true;
        }
        #endregion
    }
}
