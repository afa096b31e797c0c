/*
 * Manages the windows of the survey workspace. It opens digital images, IR images, IR videos and
 * live streams, sizes and places their windows, tracks which one is active, and runs the commands
 * that act on that active window: screenshots, zoom, temperature export, adjustment and isotherm
 * windows, and palette changes. Files arrive through the open dialog or a drop on the container;
 * OpenFile sends each one by type to an Open* method, which builds a view model, passes it to one
 * of the OpenMdiChild* methods and places the window using the shared cascade offsets. Each window
 * gets DoFermer, DoFocusFenetre and OnRenderSizeChanged as handlers, so focusing a window makes
 * its view model RelViewModel.MdiChildActive, and every command except Ouvrir and Capture branches
 * on that view model's Type. The cascade offsets are static, so all instances share them: they
 * move 25 right and 25 down after each image or video window opened on its own, and FermerFenetre
 * moves them back, never below zero.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using WPF.MDI;
using System.Windows.Media;
using WeldaTix.View.ReleveView;
using System.ComponentModel;
using System.Windows.Shapes;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.Model.Images;
using WeldaTix.Model.Streaming;
using WeldaTix.View.ReleveView;
using WeldaTix.Model;
using WeldaTix.Model.Video;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using WeldaTix.ViewModel.Releve.StreamingViewModel;
using WeldaTix.ViewModel.Converter;
using WeldaTix.View.ReleveView.OutilsView;
using System.Windows.Threading;
using WeldaTix.Model.Rapport;
using WeldaTix.ViewModel.Releve;

namespace WeldaTix.ViewModel
{
    class GestionImageEtVideoViewModel : ViewModelBase
    {
        #region Attributs
        /// <summary>
        /// Root view model through which everything else is reached: the window list and the active
        /// window in RelViewModel, the report side in RapViewModel, the palette, the localized
        /// strings and the main window's controls. Only the constructor sets it, and the methods
        /// use it without a null check.
        /// </summary>
        private MainViewModel mainViewModel;
        #endregion

        #region Proprietes
        public MainViewModel MainViewModel { get => mainViewModel; set => mainViewModel = value; }
        #endregion

        #region Commande

        #region GestionImageVideo
        /// <summary>
        /// Liste tous les fichiers valides pour l'ouverture (image numérique, video, image IR, image fusion, image comparaison, video streaming, querrytable, querryhtml, graphique)
        /// </summary>
        private ICommand ouvrir;
        /// <summary>
        /// Built on first read and reused after that. Its CanExecute is the constant true, so a
        /// file can be opened even when no window is open.
        /// </summary>
        public ICommand Ouvrir
        {
            get
            {
                if (ouvrir == null)
                {
                    ouvrir = new RelayCommand(
                        () => DoOuvrir(),
                        () => true);
                }
                return ouvrir;
            }
        }

        /// <summary>
        /// Screenshot des images (sauvegardes en .png)
        ///     Image numerique : screenshot de l'image sans formes graphiques
        ///     Image IR : screenshot de l'image avec formes graphiques
        ///     Image fusionnee : screenshot de l'image avec formes graphiques
        ///     Video IR : screenshot de l'image
        ///     Graphe : screenshot du graphe
        /// </summary>
        private ICommand screenshot;
        /// <summary>
        /// Enabled through CanDoScreenshot: for any image-type window, for a paused video, or for a
        /// connected stream that is not in streaming mode. When executed, it asks for a .png path
        /// first and does nothing if the dialog is cancelled.
        /// </summary>
        public ICommand Screenshot
        {
            get
            {
                if (screenshot == null)
                {
                    screenshot = new RelayCommand(
                        () => DoScreenshot(),
                        () => CanDoScreenshot());
                }
                return screenshot;
            }
        }
        /// <summary>
        /// Exporter image : exporte l'image contenu dans le presse papier
        ///     Exporter image numerique : exporte l'image numérique central sans les formes graphiques
        ///     Exporter image IR : exporte l'image IR sans les formes graphiques
        ///     Exporter image fusionnée : exporte l'image fusionnée avec les formes graphiques
        ///     Exporter video IR : exporte l'image video IR centrale
        ///     Exporter graphe : exporte le graphe uniquement
        /// </summary>
        private ICommand copierScreenshot;
        /// <summary>
        /// Uses the same CanExecute as Screenshot. DoCopierScreenshot calls SnapShotMdiChild
        /// without a Uri, which selects the clipboard branches instead of writing a file.
        /// </summary>
        public ICommand CopierScreenshot
        {
            get
            {
                if (copierScreenshot == null)
                {
                    copierScreenshot = new RelayCommand(
                        () => DoCopierScreenshot(),
                        () => CanDoScreenshot());
                }
                return copierScreenshot;
            }
        }

        /// <summary>
        /// Zoom en pourcentage en fonction de la fenetre mdi actuelle
        /// </summary>
        private ICommand zoomPourcentage;
        /// <summary>
        /// The parameter is expected as a percent string such as "150%". CanDoZoomPourcentage reads
        /// the number before the '%' and asks the CanDoZoom of the active view model.
        /// </summary>
        public ICommand ZoomPourcentage
        {
            get
            {
                if (zoomPourcentage == null)
                {
                    zoomPourcentage = new RelayCommand1Parameter(
                       (parameter) => DoZoomPourcentage(parameter),
                       (parameter) => CanDoZoomPourcentage(parameter));
                }
                return zoomPourcentage;
            }
        }
        /// <summary>
        /// Zoom avec l'incrément de zoom en fonction de la fenetre mdi actuelle
        /// </summary>
        private ICommand zoomPlusMoins;
        /// <summary>
        /// The parameter is "+" or "-". Each step moves ZoomCoef by ZoomIncre (25); for example,
        /// 100 becomes 125 or 75. Any other string leaves the command disabled, because
        /// CanDoZoomPlusMoins then keeps false.
        /// </summary>
        public ICommand ZoomPlusMoins
        {
            get
            {
                if (zoomPlusMoins == null)
                {
                    zoomPlusMoins = new RelayCommand1Parameter(
                       (parameter) => DoZoomPlusMoins(parameter),
                       (parameter) => CanDoZoomPlusMoins(parameter));
                }
                return zoomPlusMoins;
            }
        }

        /// <summary>
        /// Exporter température en .CSV (image IR ou video IR)
        /// </summary>
        private ICommand exporterTemperaturesCSV;
        /// <summary>
        /// Does the same export as ExporterTemperaturesTXT. The true flag only makes .csv the
        /// default extension and the first filter entry; the content written to the file is the
        /// same.
        /// </summary>
        public ICommand ExporterTemperaturesCSV
        {
            get
            {
                if (exporterTemperaturesCSV == null)
                {
                    exporterTemperaturesCSV = new RelayCommand(
                        () => DoExporterTemperatures(true),
                        () => CanDoExporterTemperatures());
                }
                return exporterTemperaturesCSV;
            }
        }
        /// <summary>
        /// Exporter température en .TXT (image IR ou video IR)
        /// </summary>
        private ICommand exporterTemperaturesTXT;
        /// <summary>
        /// Passes false, so .txt becomes the default extension and the first filter entry. Both the
        /// .txt and .csv filters stay available in the dialog.
        /// </summary>
        public ICommand ExporterTemperaturesTXT
        {
            get
            {
                if (exporterTemperaturesTXT == null)
                {
                    exporterTemperaturesTXT = new RelayCommand(
                        () => DoExporterTemperatures(false),
                        () => CanDoExporterTemperatures());
                }
                return exporterTemperaturesTXT;
            }
        }

        /// <summary>
        /// Ajustement (GrilleAjustement) pour les images IR ou video IR
        /// </summary>
        private ICommand ajustement;
        /// <summary>
        /// Enabled only while the active IR image or IR video has no adjustment window. Each view
        /// model therefore has at most one such window at a time, and the Closing handlers enable
        /// the command again.
        /// </summary>
        public ICommand Ajustement
        {
            get
            {
                if (ajustement == null)
                {
                    ajustement = new RelayCommand(
                        () => DoAjustement(),
                        () => CanDoAjustement());
                }
                return ajustement;
            }
        }
        /// <summary>
        /// Isotherme pour les images IR ou video IR
        /// </summary>
        private ICommand isotherme;
        /// <summary>
        /// Enabled only while the active IR image or IR video has no isotherm window. Before
        /// showing the window, DoIsotherme fills in default thresholds, opacity and colour for any
        /// value that is still unset.
        /// </summary>
        public ICommand Isotherme
        {
            get
            {
                if (isotherme == null)
                {
                    isotherme = new RelayCommand(
                        () => DoIsotherme(),
                        () => CanDoIsotherme());
                }
                return isotherme;
            }
        }
        #endregion

        #region GestionStreaming
        /// <summary>
        /// Acquisition live d'image via le streaming de la caméra, si toutefois la connection avec la caméra est établie
        /// </summary>
        private ICommand capture;
        /// <summary>
        /// Enabled through CanBeginStreaming, which blocks a second stream while any window of type
        /// _VIDEOSTREAMING is in MdiChildren.
        /// </summary>
        public ICommand Capture
        {
            get
            {
                if(capture == null)
                {
                    capture = new RelayCommand(
                        () => BeginStreaming(),
                        () => CanBeginStreaming());
                }
                return capture;
            }
        }
        #endregion

        #endregion
        #region Constructeur
        public GestionImageEtVideoViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
            // Every file dropped on the workspace container goes to DoOuvrirDrop. The handler is
            // attached here and never detached, so MainWindow.Releve.Container must already exist
            // when this view model is built.
            mainViewModel.MainWindow.Releve.Container.Drop += DoOuvrirDrop;
        }
        #endregion

        #region Méthodes
        #region Outils images / videos
        #region General
        /// <summary>
        /// Determine si le streaming n'est pas déjà ouvert (un seul streaming limité pour l'instant)
        /// </summary>
        /// <returns></returns>
        private bool CanBeginStreaming()
        {
            bool ret = true;
            // Scans all open windows and returns false on the first streaming window found. An
            // empty list, or a list without a stream, returns true.
            foreach(MdiChildViewModel mdiChildViewModel in mainViewModel.RelViewModel.MdiChildren)
            {
                if(mdiChildViewModel.Type==MdiChildViewModel._VIDEOSTREAMING)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Demarre l'opération de streaming 
        /// </summary>
        private void BeginStreaming()
        {
            // Each call builds a new view and a new client. The client gets the current palette,
            // and the view model gets the application's temperature unit. DoStreaming runs only
            // when CanDoStreaming returns true; otherwise the new objects are not used further
            // here.
            StreamingPlayerView streamingPlayerView = new StreamingPlayerView();
            StreamingPlayerViewModel streamingPlayerViewModel = new StreamingPlayerViewModel(new StreamingClient(mainViewModel.Palette), streamingPlayerView, mainViewModel, ((App)Application.Current).TemperatureUnit);
            if(streamingPlayerViewModel.CanDoStreaming())
            {
                streamingPlayerViewModel.DoStreaming();
            }
        }

        /// <summary>
        ///Ouvrir un fichier valide image / video. La fonction OpenFile s'occupera d'ouvrir un fichier correctement
        /// </summary>
        private void DoOuvrir()
        {
            // Modal dialog. On cancel, ShowDialog returns false or null, the comparison with true
            // fails, and nothing is opened.
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // Définitions des propriétés de la fenêtre d'ouverture 
            openFileDialog.DefaultExt = ".bmp";
            // Builds one filter entry. The localized label comes before the '|', and after it a
            // single pattern list that joins the report extension, the image patterns from
            // ImageModel.extensionConcatenation and *.vid, so all supported kinds are listed
            // together.
            openFileDialog.Filter = MainViewModel.RmReleve.GetString("ImagesEtFichiersRap") + "|*" + RapportModel.ExtensionRap + ";" + ImageModel.extensionConcatenation() + "*.vid";
            bool result = openFileDialog.ShowDialog() == true;
            if (result)// On s'occupe d'ouverture le fichier si l'utilisateur a bien fourni le fichier à ouvrir
            {
                // récupération du fichier à ouvrir
                string url = openFileDialog.FileName;
                // Ouverture du fichier
                OpenFile(new Uri(url), true);
            }
        }
        /// <summary>
        /// Ouverture de fichier par drop dans l'espace de travail
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"><see cref="DragEventArgs"/></param>
        private void DoOuvrirDrop(object sender, DragEventArgs e)
        {
            // Handles only DataObject payloads that carry a file drop list; any other drop is
            // ignored without a message. Each dropped path is opened in list order with navigation
            // on, so dropping several files opens them one after another.
            if(e.Data is DataObject)
            {
                DataObject data = e.Data as DataObject;
                if (data != null && data.ContainsFileDropList())
                {
                    foreach (string file in data.GetFileDropList())
                    {
                        OpenFile(new Uri(file), true);
                    }
                }
            }
        }
        /// <summary>
        /// Ouverture de fichier à partir de son uri dans imageNumerique, imageIR, imageFusionnée, video ou videostreaming
        /// </summary>
        /// <param name="uri"></param>
        public void OpenFile(Uri uri, bool navigation = true, ImageIRViewModel imageIRVM = null)
        {
            // On vérifie que le chemin d'accès vers le fichier est bien écrit (on s'assure que l'adresse d'accès permet d'accéder à un fichier bien formé)
            if (uri.IsFile)
            {
                // on vérifie si le fichier à ouvrir est une image (cad de format .jpg, .bmp, .png)
                if (ImageModel.IsImageFile(uri))
                {
                    // s'il s'agit d'une image IR
                    if (ImageIR.IsImageIRFile(uri))
                    {
                        // alors on ouvre l'image IR
                        OpenImageIR(uri, navigation);
                    }
                    else // sinon il s'agit d'une image numérique
                    {
                        // on ouvre une image Numérique
                        OpenImageNumerique(uri, imageIRVM);
                    }
                }
                else if (VideoIR.IsVideoIRFile(uri))// si c'est une video
                {
                    // on ouvre la video
                    OpenVideoIR(uri, navigation);
                }
                else if (RapportModel.IsRapFile(uri))// si c'est un fichier .rap
                {
                    // on ouvre le fichier .rap
                    mainViewModel.RapViewModel.OpenSaveRapViewModel.OpenRapport(uri);
                }
                else // sauvegarde par defaut (si le fichier est corrompu ou non valide)
                {
                    // Reached for a local file that is none of the tested kinds. The tests above
                    // run in this order: image file (then IR or digital), IR video, report. An IR
                    // image must therefore first pass ImageModel.IsImageFile. MessageBox.Show with
                    // text only offers a single OK button, so the loop normally ends after one
                    // pass, and the same message then goes to the status bar.
                    MessageBoxResult messageBoxResult;
                    do
                    {
                        messageBoxResult = MessageBox.Show(MainViewModel.RmReleve.GetString("FichierChoisiNonValide"));
                    }
                    while (messageBoxResult != MessageBoxResult.OK);
                    mainViewModel.StatusBarViewModel.AfficherMessageTemporaire(MainViewModel.RmReleve.GetString("FichierChoisiNonValide"), 3);
                }
                // navigation d'affichage vers l'onglet relevé si on est en mode image / vidéo
                if (navigation)
                {
                    // When navigation is true, this runs after the file is handled, even for an
                    // unrecognised one. OpenImageIR calls OpenFile again for the companion digital
                    // image with the same flag, so one IR file can trigger this switch twice.
                    mainViewModel.DoOuvrirModeReleveCommand();
                }
                // Both the survey explorer and the report explorer move to the file's folder. This
                // also happens when the file kind was not recognised, because this code sits
                // inside the IsFile branch. Path.GetDirectoryName returns null for a root path.
                MainViewModel.RelViewModel.ExplorerViewModel.UrlParcourir = System.IO.Path.GetDirectoryName(uri.LocalPath);
                MainViewModel.RapViewModel.ExplorerViewModel.UrlParcourir = System.IO.Path.GetDirectoryName(uri.LocalPath);
            }
            else // sauvegarde par defaut (si le fichier est corrompu ou non valide)
            {
                // URIs that do not point to a local file end here. They get the same message loop
                // and status-bar text, but no navigation and no explorer change.
                MessageBoxResult messageBoxResult;
                do
                {
                    messageBoxResult = MessageBox.Show(MainViewModel.RmReleve.GetString("FichierChoisiNonValide"));
                }
                while (messageBoxResult != MessageBoxResult.OK);
                mainViewModel.StatusBarViewModel.AfficherMessageTemporaire(MainViewModel.RmReleve.GetString("FichierChoisiNonValide"), 3);
            }
        }

        /// <summary>
        /// Ouvrir une image numérique
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="imageIRVM"><see cref="ImageIRViewModel"/> dans le cas ou on ouvre l'image via une image IR</param>
        private void OpenImageNumerique(Uri uri, ImageIRViewModel imageIRVM)
        {
            // When imageIRVM is given, the digital picture is the companion of that IR image. The
            // link is set on both levels, view model and model, whether the picture is newly
            // opened or already open.
            ImageModelViewModel imageModelVM;
            try
            {
                // When IsImageOpen finds a window with the same Uri, it already focuses that
                // window, so opening the same file again never creates a second window.
                imageModelVM = IsImageOpen(uri, mainViewModel.RelViewModel.MdiChildren);
                if (imageModelVM == null)
                {
                    // Anything that throws from here to the end of the try, including the window
                    // creation and positioning, is caught below and reported as an invalid image.
                    ImageModel img = new ImageModel(uri);
                    imageModelVM = new ImageModelViewModel(img, mainViewModel);
                    // cas ou on ouvre l'image numérique via l'image IR :
                    if (imageIRVM != null)
                    {
                        imageIRVM.ImageNumVM = imageModelVM;
                        imageIRVM.ImageIR.ImageNum = imageModelVM.ImageModel;
                    }
                    // Must run before the position is set, because OpenMdiChild is what creates
                    // imageModelVM.MdiChild.
                    OpenMdiChild(imageModelVM);
                    // Définition de la position de la fenetre mdichild sur l'espace de travail :
                    Point position = new Point(offsetGauche, offsetHauteur);
                    // dans le cas ou on ouvre une image numerique via une image IR :
                    if (imageIRVM != null)
                    {
                        // Décale l'image à sa droite
                        position.X = imageIRVM.MdiChild.Width + imageIRVM.MdiChild.Position.X;
                        // Companion case: the new window starts at the IR window's right edge (its
                        // X plus its width) and at the same top. For example, an IR window at
                        // (25,25) with width 500 gives (525,25). The cascade is not advanced here;
                        // OpenImageIR advances it once for the pair.
                        position.Y = imageIRVM.MdiChild.Position.Y;
                        // attends que son mdichild soit chargé pour lui donner le focus à l'image IR
                        imageModelVM.MdiChild.Loaded += delegate { imageIRVM.MdiChild.Focus(); };
                    }
                    else // cas normal : on incrémente l'emplacement de la future image pour celle d'après
                    {
                        // A standalone picture takes the current cascade slot, then moves the slot
                        // 25 right and 25 down for the next window: (0,0), then (25,25), then
                        // (50,50).
                        offsetHauteur += decalageHautCascade;
                        offsetGauche += decalageGaucheCascade;
                    }
                    imageModelVM.MdiChild.Position = position;
                }
                else // sinon on associe l'image IR a l'image numérique du tableau
                {
                    // Already open: only the link to the IR image is refreshed. The window keeps
                    // its place and no cascade step is taken.
                    if (imageIRVM != null)
                    {
                        imageIRVM.ImageNumVM = imageModelVM;
                        imageIRVM.ImageIR.ImageNum = imageModelVM.ImageModel;
                    }
                }
            }
            catch
            {
                // The catch has no filter, so every failure in the try, including linking or
                // positioning, shows the same localized message and leaves the cascade unchanged.
                MessageBox.Show(MainViewModel.RmReleve.GetString("ImageNonValide"));
            }
        }
        /// <summary>
        /// Ouvrir une image IR
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="navigation"></param>
        private void OpenImageIR(Uri uri, bool navigation)
        {
            //on verifie que l'image n'est pas déjà ouverte
            ImageModelViewModel imageIRVM = IsImageOpen(uri, mainViewModel.RelViewModel.MdiChildren);
            // IsImageOpen returns an ImageModelViewModel. ImageIRViewModel is assignable to that
            // type, which is why the variable has the base type and is cast back to
            // ImageIRViewModel before the companion is opened.
            if (imageIRVM == null)
            {
                //gestion du chargement de l'image
                try
                {
                   // The image is built with the main palette. Origin decides visibility: 0 hides
                   // the IR image and any other value shows it. DoFocusFenetre later checks Origin
                   // == 1 to decide whether the temperature columns are shown.
                   ImageIR imageIR = new ImageIR(uri, mainViewModel.Palette);
                    // on rend l'image IR invisible si elle associé à une image IR
                    if (imageIR.Origin == 0)
                        imageIR.Visible = false;
                    else
                        imageIR.Visible = true;
                    // on declare l'image IR en mode imageIRVM avec son image numerique associé
                    imageIRVM = new ImageIRViewModel(imageIR, mainViewModel);
                    // The window is opened and registered before the report's resource explorer
                    // entry is generated. Both steps are inside the try, so a failure in either
                    // one returns early with the invalid-image message and without a cascade step.
                    OpenMdiChild(imageIRVM);
                    // on génère l'explorer de l'image IR dans la partie ressource du rapport
                    mainViewModel.RapViewModel.RessourceTabViewModel.GenererExplorerImageIR((ImageIRViewModel)imageIRVM, false);
                }
                catch
                {
                    MessageBox.Show(MainViewModel.RmReleve.GetString("ImageNonValide"));
                    return;
                }

                // The IR window takes the current cascade slot. The slot is advanced only after
                // the companion has been tried, so the companion is placed relative to this window
                // instead of using a slot of its own.
                imageIRVM.MdiChild.Position = new Point(offsetGauche, offsetHauteur);

                // on ouvre ensuite l'image numérique associé a l'image IR
                // on recupere l'extension du fichier IR (doit être de type .fir.irb)
                string extension = System.IO.Path.GetExtension(uri.LocalPath);
                // on recupere l'image numérique associé
                try
                {
                    // The companion path is derived from the IR path. Here, extension is what
                    // Path.GetExtension returns, which is only the part from the last dot. A
                    // missing file is skipped without a message, and any exception during lookup
                    // or opening is swallowed, so the IR window stays open either way.
                    string path = GetLocalPathImageNum(uri, extension);
                    // on ouvre l'image si elle existe
                    if (System.IO.File.Exists(path))
                        OpenFile(new Uri(path), navigation, imageIRVM as ImageIRViewModel);
                }
                catch { }
                // One cascade step per newly opened IR image, whether or not a companion was found
                // and opened.
                offsetHauteur += decalageHautCascade;
                offsetGauche += decalageGaucheCascade;
            }
            else
            {
                // on ouvre l'image numérique associé à l'image IR
                // on recupere l'image numérique associé
                string path = GetLocalPathImageNum(uri, ImageModel.ExtensionImageNum);
                // Already-open IR image: this branch builds the companion path with
                // ImageModel.ExtensionImageNum instead of the IR file's extension. If the
                // companion is not open and exists on disk, it is opened and linked. If it is
                // already open, IsImageOpen focuses it first and the IR window is focused after
                // it.
                Uri uriImageNum = new Uri(path);
                if (IsImageOpen(uriImageNum, mainViewModel.RelViewModel.MdiChildren) == null)
                {
                    try
                    {
                        // on ouvre l'image si elle existe
                        if (System.IO.File.Exists(path))
                        {
                            ImageIRViewModel imageIRViewModel = imageIRVM as ImageIRViewModel;
                            OpenFile(uriImageNum, navigation, imageIRViewModel);
                        }
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        // Focus exceptions are ignored. The first IsImageOpen call has already
                        // tried to focus this same window.
                        imageIRVM.MdiChild.Focus();
                    }
                    catch (Exception) { }
                }
            }
        }
        /// <summary>
        /// Ouvrir une video
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="navigation"></param>
        private void OpenVideoIR(Uri uri, bool navigation)
        {
            // Reopening a video that is already open only focuses its window through IsVideoOpen;
            // nothing else happens.
            if (IsVideoOpen(uri, mainViewModel.RelViewModel.MdiChildren) == null)
            {
                // The wait cursor covers loading and window creation. It is reset to null on both
                // paths, the failure return and the normal end.
                Mouse.OverrideCursor = Cursors.Wait;
                VideoIRViewModel videoIRVM = null;
                VideoPlayerView videoPlayerView = new VideoPlayerView();
                try
                {
                    // The video model takes the main palette, and the view model takes the
                    // application temperature unit. The player view is created before and handed
                    // in, and ConfigureMdiChildVideoIR later reads it back from the view model.
                    videoIRVM = new VideoIRViewModel(new VideoIR(uri,mainViewModel.Palette), videoPlayerView, mainViewModel, ((App)Application.Current).TemperatureUnit);
                    OpenMdiChildVideoIR(videoIRVM);
                }
                catch
                {
                    Mouse.OverrideCursor = null;
                    MessageBox.Show(MainViewModel.RmReleve.GetString("VideoNonValide"));
                    return;
                }
                // Placed at the current cascade slot, which then moves 25 right and 25 down for
                // the next window.
                videoIRVM.MdiChild.Position = new Point(offsetGauche, offsetHauteur);
                offsetHauteur += decalageHautCascade;
                offsetGauche += decalageGaucheCascade;
                Mouse.OverrideCursor = null;
            }
        }

        #endregion

        #region Outils images
        /// <summary>
        /// Récupère le chemin de l'image numérique associée a l'image IR
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="extension">extension du fichier image IR</param>
        /// <returns></returns>
        public static string GetLocalPathImageNum(Uri uri, string extension)
        {
            // Drops the last seven characters of the local path and appends extension; it does not
            // check what those seven characters were. A local path shorter than seven characters
            // makes Substring throw ArgumentOutOfRangeException, which the caller must catch.
            return uri.LocalPath.Substring(0, uri.LocalPath.Length - 7) + extension;   // -7 car on veut enlever l'extension .fir.irb a notre url
        }
        /// <summary>
        /// Ouvrir une fenetre mdi
        /// </summary>
        /// <param name="mdiChildViewModel"></param>
        public void OpenMdiChild(MdiChildViewModel mdiChildViewModel)
        {
            // contenuMdiChild is filled by whichever Configure method matches the view model's
            // kind. Each as-cast below is null unless the view model is of that type.
            UIElement contenuMdiChild = null;

            ImageIRViewModel imageIRVM = mdiChildViewModel as ImageIRViewModel;

            ImageFusionneeViewModel imageFusionneeVM = mdiChildViewModel as ImageFusionneeViewModel;
            ImageModelViewModel imageNumVM = mdiChildViewModel as ImageModelViewModel;
            FormeViewModel formeViewModel = mdiChildViewModel as FormeViewModel;
            PolylineViewModel polylineViewModel = mdiChildViewModel as PolylineViewModel;
            SurfaceViewModel surfaceViewModel = mdiChildViewModel as SurfaceViewModel;

            double heightMdiChild;
            double widthMdiChild;
            double minheightMdiChild;
            double minwidthMdiChild;

            // An ImageIRViewModel is also an ImageModelViewModel, so it passes the digital-image
            // cast too. This IR test therefore comes first, and the digital image is only the
            // final default.
            if (imageIRVM != null) // Image IR
            {
                ConfigureMdiChildImageIR(ref contenuMdiChild, imageIRVM, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            else if (imageFusionneeVM != null)// Image fusionnee
            {
                ImageFusionneeViewModel.ConfigureMdiChildImageFusionnee(ref contenuMdiChild, imageFusionneeVM, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            else if (polylineViewModel != null) // Polyline
            {
                PolylineViewModel.ConfigureMdiChildPolyline(ref contenuMdiChild, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            else if (surfaceViewModel != null) // Surface
            {
                SurfaceViewModel.ConfigureMdiChildSurface(ref contenuMdiChild, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            else // par défaut : image numérique
            {
                ImageModelViewModel.ConfigureMdiChildImageModel(ref contenuMdiChild, imageNumVM, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            // The window that is active right now is set back to the Normal state before the new
            // window is added. This runs whenever an active window exists, whatever its current
            // state.
            if (mainViewModel.RelViewModel.MdiChildActive != null) { mainViewModel.RelViewModel.MdiChildActive.MdiChild.WindowState = WindowState.Normal; }
            // Height adds the system caption height to the content height from the Configure
            // method, while MinHeight does not. Maximizing is disabled and minimizing is allowed
            // for every workspace window.
            MdiChild mdiChild = new MdiChild
            {
                Content = contenuMdiChild,
                Height = heightMdiChild + SystemParameters.CaptionHeight,
                Width = widthMdiChild,
                MinHeight = minheightMdiChild,
                MinWidth = minwidthMdiChild,
                DataContext = mdiChildViewModel,
                MaximizeBox = false,
                MinimizeBox = true
            };

            // These three handlers tie the window to this class. Closing goes through DoFermer,
            // focusing sets the active view model in DoFocusFenetre, and resizing keeps the
            // proportions in OnRenderSizeChanged.
            mdiChild.Closing += new RoutedEventHandler(DoFermer);
            mdiChild.GotFocus += new RoutedEventHandler(DoFocusFenetre);
            mdiChild.SizeChanged += OnRenderSizeChanged;

            // DoFocusFenetre and FermerFenetre find a view model by searching MdiChildren for its
            // window. The link and the registration are therefore in place before the window is
            // added to the container.
            mdiChildViewModel.MdiChild = mdiChild;
            mainViewModel.RelViewModel.MdiChildren.Add(mdiChildViewModel);
            mainViewModel.MainWindow.Releve.Container.Children.Add(mdiChild);

            if(imageNumVM != null)
            {
                // binding pour le changement de titre MDI du header en fonction de l'image
                Binding myBinding = new Binding("Nom")
                {
                    Source = imageNumVM
                };
                // For digital and IR images, the header title is bound to the view model's Nom, so
                // a change of name updates the title.
                mdiChild.SetBinding(MdiChild.TitleProperty, myBinding);
                if(imageIRVM != null)
                {
                    // events tel que les mdichild prendront screenshot de l'image IR
                    imageIRVM.MdiChild.Loaded += delegate { mainViewModel.ScreenshotImagesIR(imageIRVM); };
                    // There are two capture triggers for IR images. The Loaded handler stays
                    // attached and runs on every load. handler2 detaches itself on the first
                    // LayoutUpdated, so it runs once; it is declared as null first so the lambda
                    // can refer to itself.
                    EventHandler handler2 = null;
                    handler2 = delegate
                    {
                        mainViewModel.ScreenshotImagesIR(imageIRVM);
                        imageIRVM.MdiChild.LayoutUpdated -= handler2;
                    };
                    imageIRVM.MdiChild.LayoutUpdated += handler2;
                }
            }

            if (formeViewModel != null)
            {
                // Shape graphs get a title made from two names, the shape's and its IR image's,
                // formatted with the polyline or surface format string. When neither applies, no
                // StringFormat is set.
                MultiBinding mBinding = new MultiBinding();
                mBinding.Bindings.Add(new Binding("Nom") { Source = formeViewModel, Mode = BindingMode.OneWay });
                mBinding.Bindings.Add(new Binding("Nom") { Source = formeViewModel.ImageIR, Mode = BindingMode.OneWay });
                if (polylineViewModel != null)
                {
                    mBinding.StringFormat = mainViewModel.RmReleve.GetString("StringFormatGrapheDistribution");
                }
                if (surfaceViewModel != null)
                {
                    mBinding.StringFormat = mainViewModel.RmReleve.GetString("StringFormatHistogramme");
                }
                mdiChild.SetBinding(MdiChild.TitleProperty, mBinding);

                // Closing a graph window also runs the shape's own DoFermerGraphique. Handlers run
                // in subscription order, so DoFermer, attached earlier, runs first.
                mdiChild.Closing += formeViewModel.DoFermerGraphique;
                // Graph windows are placed 50 right and 50 down from the current cascade slot and
                // do not advance it. For example, slot (25,25) gives (75,75).
                mdiChild.Position = new Point(offsetGauche + decalageGaucheCascadeForme, offsetHauteur + decalageHautCascadeForme);
            }
            if (imageFusionneeVM != null)
            {
                // The fused window's title comes from its IR view model's Nom through the
                // localized format string, so renaming the IR image renames this window too.
                Binding myBinding = new Binding("ImageIRVM.Nom")
                {
                    Source = imageFusionneeVM,
                    StringFormat = mainViewModel.RmReleve.GetString("StringFormatTitreImageFusionnee")
                };
                mdiChild.SetBinding(MdiChild.TitleProperty, myBinding);
                // Placed 150 to the right of its IR window at the same top. The IR view model must
                // already have its MdiChild when this runs.
                mdiChild.Position = new Point(imageFusionneeVM.ImageIRVM.MdiChild.Position.X + 150, imageFusionneeVM.ImageIRVM.MdiChild.Position.Y);
            }
        }
        /// <summary>
        /// Ouvrir une fenetre mdi
        /// </summary>
        /// <param name="mdiChildViewModel"></param>
        public void OpenMdiChildVideoIR(MdiChildViewModel mdiChildViewModel)
        {
            // Same construction as OpenMdiChild, for the IR video player and its graph windows
            // (polyline, point, surface). The steps are the same: configure, restore the active
            // window, build the window, attach handlers, register, bind the title.
            UIElement contenuMdiChild = null;

            VideoIRViewModel videoIRVM = mdiChildViewModel as VideoIRViewModel;

            VideoIRModelViewModel videoModelVM = mdiChildViewModel as VideoIRModelViewModel;
            FormeViewModel formeViewModel = mdiChildViewModel as FormeViewModel;
            PolylineViewModel polylineViewModel = mdiChildViewModel as PolylineViewModel;
            SurfaceViewModel surfaceViewModel = mdiChildViewModel as SurfaceViewModel;
            PointViewModel pointViewModel = mdiChildViewModel as PointViewModel;

            double heightMdiChild;
            double widthMdiChild;
            double minheightMdiChild;
            double minwidthMdiChild;

            if (videoIRVM != null) // Image IR
            {
                ConfigureMdiChildVideoIR(ref contenuMdiChild, videoIRVM, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            else if (polylineViewModel != null) // Polyline
            {
                PolylineViewModel.ConfigureMdiChildPolyline(ref contenuMdiChild, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            else if (pointViewModel != null) // Point
            {
                PointViewModel.ConfigureMdiChildPoint(ref contenuMdiChild, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            else // par défaut : surface
            {
                // Any view model that is not a video, a polyline or a point gets the surface
                // layout.
                SurfaceViewModel.ConfigureMdiChildSurface(ref contenuMdiChild, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);
            }
            if (mainViewModel.RelViewModel.MdiChildActive != null) { mainViewModel.RelViewModel.MdiChildActive.MdiChild.WindowState = WindowState.Normal; }
            WPF.MDI.MdiChild mdiChild = new WPF.MDI.MdiChild
            {
                Content = contenuMdiChild,
                Height = heightMdiChild + SystemParameters.CaptionHeight,
                Width = widthMdiChild,
                MinHeight = minheightMdiChild,
                MinWidth = minwidthMdiChild,
                DataContext = mdiChildViewModel,
                MaximizeBox = false,
                MinimizeBox = true
            };
            // Method groups are attached here instead of explicit RoutedEventHandler instances;
            // the handlers and their order are the same as for image windows.
            mdiChild.Closing += DoFermer;
            mdiChild.GotFocus += DoFocusFenetre;
            mdiChild.SizeChanged += OnRenderSizeChanged;

            mdiChildViewModel.MdiChild = mdiChild;
            mainViewModel.RelViewModel.MdiChildren.Add(mdiChildViewModel);
            mainViewModel.MainWindow.Releve.Container.Children.Add(mdiChild);
            if (videoModelVM != null)
            {
                // binding pour le changement de titre MDI du header en fonction de l'image
                Binding myBinding = new Binding("Nom")
                {
                    Source = videoModelVM
                };
                mdiChild.SetBinding(MdiChild.TitleProperty, myBinding);
            }

            if (formeViewModel != null)
            {
                // Video graph titles combine the shape name with the video view model's name.
                // Polyline, point and surface graphs all use the distribution format string here.
                MultiBinding mBinding = new MultiBinding();
                mBinding.Bindings.Add(new Binding("Nom") { Source = formeViewModel, Mode = BindingMode.OneWay });
                mBinding.Bindings.Add(new Binding("Nom") { Source = formeViewModel.VideoIRVM, Mode = BindingMode.OneWay });
                if (polylineViewModel != null || pointViewModel != null || surfaceViewModel != null)
                {
                    mBinding.StringFormat = mainViewModel.RmReleve.GetString("StringFormatGrapheDistribution");
                }

                mdiChild.SetBinding(MdiChild.TitleProperty, mBinding);

                mdiChild.Closing += formeViewModel.DoFermerGraphique;
                // Like image graphs, placed 50 right and 50 down from the cascade slot without
                // moving the slot.
                mdiChild.Position = new Point(offsetGauche + decalageGaucheCascadeForme, offsetHauteur + decalageHautCascadeForme);
            }
        }
        /// <summary>
        /// Builds the window for a live stream. The argument must be a StreamingPlayerViewModel,
        /// because its Icone and its player view are read while the window is built. No position is
        /// set here and the cascade offsets are not changed.
        /// </summary>
        public void OpenMdiChildStreaming(MdiChildViewModel mdiChildViewModel)
        {
            UIElement contenuMdiChild = null;

            StreamingPlayerViewModel streamingVM = mdiChildViewModel as StreamingPlayerViewModel;

            double heightMdiChild;
            double widthMdiChild;
            double minheightMdiChild;
            double minwidthMdiChild;

            ConfigureMdiChildStreaming(ref contenuMdiChild, streamingVM, out heightMdiChild, out widthMdiChild, out minheightMdiChild, out minwidthMdiChild);

            if (mainViewModel.RelViewModel.MdiChildActive != null) { mainViewModel.RelViewModel.MdiChildActive.MdiChild.WindowState = WindowState.Normal; }
            WPF.MDI.MdiChild mdiChild = new WPF.MDI.MdiChild
            {
                Content = contenuMdiChild,
                Height = heightMdiChild + SystemParameters.CaptionHeight,
                Width = widthMdiChild,
                MinHeight = minheightMdiChild,
                MinWidth = minwidthMdiChild,
                DataContext = mdiChildViewModel,
                Icon = streamingVM.Icone,
                MaximizeBox = false,
                MinimizeBox = true
            };
            mdiChild.Closing += DoFermer;
            mdiChild.GotFocus += DoFocusFenetre;
            mdiChild.SizeChanged += OnRenderSizeChanged;

            mdiChildViewModel.MdiChild = mdiChild;
            mainViewModel.RelViewModel.MdiChildren.Add(mdiChildViewModel);
            mainViewModel.MainWindow.Releve.Container.Children.Add(mdiChild);

            if (streamingVM != null)
            {
                // binding pour le changement de titre MDI du header en fonction de l'image
                Binding myBinding = new Binding("Nom")
                {
                    Source = streamingVM
                };
                mdiChild.SetBinding(MdiChild.TitleProperty, myBinding);
            }
        }
        /// <summary>
        /// Configure les dimensions mdi d'un image IR
        /// </summary>
        /// <param name="contenuMdiChild"></param>
        /// <param name="imageIRVM"></param>
        /// <param name="heightMdiChild"></param>
        /// <param name="widthMdiChild"></param>
        /// <param name="minheightMdiChild"></param>
        /// <param name="minwidthMdiChild"></param>
        private void ConfigureMdiChildImageIR(ref UIElement contenuMdiChild, ImageIRViewModel imageIRVM, out double heightMdiChild, out double widthMdiChild, out double minheightMdiChild, out double minwidthMdiChild)
        {
            // Each IR window gets a new FenetreReleveView. Mouse moves over the image grid go to
            // the view model's CalculCoordonnees, and leaving the grid goes to
            // LeaveCalculCoordonnees.
            FenetreReleveView fenetreReleveView = new FenetreReleveView();

            fenetreReleveView.GridImageFormes.PreviewMouseMove += imageIRVM.CalculCoordonnees;
            fenetreReleveView.GridImageFormes.MouseLeave += imageIRVM.LeaveCalculCoordonnees;
            // DoChangerPalette is attached before SelectedIndex is set just below, so setting the
            // initial palette can already raise it. That handler only acts through the check on
            // the active window's type.
            fenetreReleveView.SelectionPalette.SelectionChanged += DoChangerPalette;

            // The canvas view model must point at this view's canvas before the Max and Min
            // markers and the existing shapes are added further down.
            imageIRVM.FormeCanvasViewModel.FormeCanvas = fenetreReleveView.MyFormeCanvasView;
            fenetreReleveView.SelectionPalette.SelectedIndex = (int)imageIRVM.NumeroPalette;
            contenuMdiChild = fenetreReleveView;

            // Dimensions analyse 
            int typeImage = imageIRVM.ChunkImgc.Hauteur;
            // Scale factor from the image height: 80 rows gives coef 3, 160 gives 2 and 240 gives
            // 1.5, so each of these fills 240, 320 or 360 units of height. Any other height keeps
            // coef 1. coefMin sets the minimum image width as 80 × coefMin, for example 80 × 1.325
            // = 106 for 240-row images and 60 for 160-row images.
            double coef = 1.0;
            double coefMin = 1;
            switch (typeImage)
            {
                case 80:
                    coef = 3;
                    break;
                case 160:
                    coef = 2;
                    coefMin = 0.75;
                    break;
                case 240:
                    coef = 1.5;
                    coefMin = 1.325;
                    break;
            }

            // Worked example for a 320 × 240 image: height 240 × 1.5 = 360, width 320 × 1.5 = 480
            // plus the palette column width. The minimum height is 80 for every image size.
            heightMdiChild = typeImage * coef;
            widthMdiChild = (imageIRVM.ChunkImgc.Largeur * coef) + fenetreReleveView.gridPalette.Width.Value;
            minheightMdiChild = 80;
            minwidthMdiChild = (80 * coefMin) + fenetreReleveView.gridPalette.Width.Value;
            if (mainViewModel.RelViewModel.AutorisePointeur)
            {
                imageIRVM.FormeCanvasViewModel.FormeCanvas.Cursor = Cursors.Cross;
            }
            // The Max and Min markers go onto the canvas first. Then every shape the view model
            // already holds is added back to the new canvas.
            imageIRVM.FormeCanvasViewModel.FormeCanvas.Children.Add(imageIRVM.FormeCanvasViewModel.Max);
            imageIRVM.FormeCanvasViewModel.FormeCanvas.Children.Add(imageIRVM.FormeCanvasViewModel.Min);

            foreach (FormeViewModel formeVM in imageIRVM.ListeFormeViewModel)
            {
                imageIRVM.FormeCanvasViewModel.AjouterFormeExistanteAuCanvas(formeVM);
            }
            // Liste ZoomCoef
            imageIRVM.ZoomCoefMax = 300;
            // Zoom choices run from ZoomCoefMin to ZoomCoefMax in steps of ZoomIncre: (300 − 50) /
            // 25 + 1 = 11 entries, labelled 50% to 300%. They are appended to the view model's
            // ListZoom, which DoFocusFenetre later hands to the ribbon.
            imageIRVM.ZoomCoefMin = 50;
            double pasZoom = ZoomIncre;
            int nombreElemListe = (int)((imageIRVM.ZoomCoefMax - imageIRVM.ZoomCoefMin) / pasZoom) + 1;
            int i = 0;

            for (i = 0; i < nombreElemListe; i++)
            {
                ZoomString zoomStr = new ZoomString();
                int valeurStr = (int)(imageIRVM.ZoomCoefMin + (i * pasZoom));
                zoomStr.zoomString = valeurStr.ToString() + "%";
                imageIRVM.ListZoom.Add(zoomStr);
            }

            imageIRVM.SetHeightWidth100Percent(heightMdiChild, widthMdiChild);
        }
        /// <summary>
        /// Configure les dimensions mdi d'une video IR
        /// </summary>
        /// <param name="contenuMdiChild"></param>
        /// <param name="videoIRVM"></param>
        /// <param name="heightMdiChild"></param>
        /// <param name="widthMdiChild"></param>
        /// <param name="minheightMdiChild"></param>
        /// <param name="minwidthMdiChild"></param>
        private void ConfigureMdiChildVideoIR(ref UIElement contenuMdiChild, VideoIRViewModel videoIRVM, out double heightMdiChild, out double widthMdiChild, out double minheightMdiChild, out double minwidthMdiChild)
        {
            // Unlike for IR images, the view is not created here. It is taken from the view model,
            // which received it in OpenVideoIR.
            VideoPlayerView videoPlayerView = videoIRVM.VideoPlayerView;

            // Sizes come from the decoded frames: Height as the number of rows, Width as the
            // number of columns.
            int typeImage = videoIRVM.VideoIR.ImagesVideoIR.Height;
            int largeurImage = videoIRVM.VideoIR.ImagesVideoIR.Width;

            videoPlayerView.GridImageFormes.PreviewMouseMove += videoIRVM.CalculCoordonnees;
            videoPlayerView.GridImageFormes.MouseLeave += videoIRVM.LeaveCalculCoordonnees;
            videoPlayerView.SelectionPalette.SelectionChanged += DoChangerPalette;
            // Link Canvas
            videoIRVM.FormeCanvasViewModel.FormeCanvas = videoPlayerView.MyFormeCanvasView;

            // The initial palette index comes from the video's palette information.
            // DoChangerPalette is already attached at this point, so this can raise it.
            videoPlayerView.SelectionPalette.SelectedIndex = (int)videoIRVM.VideoIR.PaletteInformations.paletteCouleur;
            contenuMdiChild = videoPlayerView;

            // Dimensions analyse 
            double coef = 1;
            // Only 240-row videos are scaled by 1.5; any other height stays at 1. For 320 × 240,
            // the content is 360 high plus the player controls and 480 wide plus the palette grid.
            if (typeImage == 240)
            {
                coef = 1.5;
            }

            heightMdiChild = (typeImage * coef) + videoPlayerView.gridPlayer.Height.Value;
            widthMdiChild = (largeurImage * coef) + videoPlayerView.gridPalette.Width.Value;

            // The minimum size is the unscaled frame plus the controls and the palette, for
            // example 240 + controls by 320 + palette. OnRenderSizeChanged takes the frame's
            // proportions from these minimums.
            minheightMdiChild = (videoPlayerView.gridPlayer.Height.Value) + typeImage;
            minwidthMdiChild = (videoPlayerView.gridPalette.Width.Value) + largeurImage;
            if (mainViewModel.RelViewModel.AutorisePointeur)
            {
                videoIRVM.FormeCanvasViewModel.FormeCanvas.Cursor = Cursors.Cross;
            }

            // Liste ZoomCoef
            videoIRVM.ZoomCoefMax = 300;
            // (300 − 75) / 25 + 1 = 10 zoom entries, from 75% to 300%.
            videoIRVM.ZoomCoefMin = 75;
            double pasZoom = ZoomIncre;
            int nombreElemListe = (int)((videoIRVM.ZoomCoefMax - videoIRVM.ZoomCoefMin) / pasZoom) + 1;
            int i = 0;

            for (i = 0; i < nombreElemListe; i++)
            {
                ZoomString zoomStr = new ZoomString();
                int valeurStr = (int)(videoIRVM.ZoomCoefMin + (i * pasZoom));
                zoomStr.zoomString = valeurStr.ToString() + "%";
                videoIRVM.ListZoom.Add(zoomStr);
            }

            videoIRVM.SetHeightWidth100Percent(heightMdiChild, widthMdiChild);
        }
        /// <summary>
        /// Configure les dimensions mdi d'une video streaming
        /// </summary>
        /// <param name="contenuMdiChild"></param>
        /// <param name="streamingIRVM"></param>
        /// <param name="heightMdiChild"></param>
        /// <param name="widthMdiChild"></param>
        /// <param name="minheightMdiChild"></param>
        /// <param name="minwidthMdiChild"></param>
        private void ConfigureMdiChildStreaming(ref UIElement contenuMdiChild, StreamingPlayerViewModel streamingIRVM, out double heightMdiChild, out double widthMdiChild, out double minheightMdiChild, out double minwidthMdiChild)
        {
            StreamingPlayerView streamingPlayerView = streamingIRVM.StreamingPlayerView;

            // Stream frames are taken as 240 rows by 320 columns here. With typeImage fixed at
            // 240, the coef test below always picks 1.5.
            int typeImage = 240;
            int largeurImage = 320;

            streamingPlayerView.GridImageFormes.PreviewMouseMove += streamingIRVM.CalculCoordonnees;
            streamingPlayerView.GridImageFormes.MouseLeave += streamingIRVM.LeaveCalculCoordonnees;
            streamingPlayerView.SelectionPalette.SelectionChanged += DoChangerPalette;
            // Link Canvas
            streamingIRVM.FormeCanvasViewModel.FormeCanvas = streamingPlayerView.MyFormeCanvasView;

            contenuMdiChild = streamingPlayerView;

            // Dimensions analyse 
            double coef = 1;
            if (typeImage == 240)
            {
                coef = 1.5;
            }

            // Window content is 360 + banner height by 480 + palette width. The minimums use a
            // factor of 1.4: 336 + banner by 448 + palette. 336 / 448 keeps the 240 / 320 ratio
            // that OnRenderSizeChanged works from.
            heightMdiChild = (typeImage * coef) + streamingPlayerView.BandeauStreamingInformations.Height.Value;
            widthMdiChild = (largeurImage * coef) + streamingPlayerView.gridPalette.Width.Value;

            minheightMdiChild = (typeImage * 1.4) + streamingPlayerView.BandeauStreamingInformations.Height.Value;
            minwidthMdiChild = (largeurImage * 1.4) + streamingPlayerView.gridPalette.Width.Value;
            if (mainViewModel.RelViewModel.AutorisePointeur)
            {
                streamingIRVM.FormeCanvasViewModel.FormeCanvas.Cursor = Cursors.Cross;
            }

            // Liste ZoomCoef
            streamingIRVM.ZoomCoefMax = 200;
            // (200 − 100) / 25 + 1 = 5 zoom entries: 100%, 125%, 150%, 175% and 200%.
            streamingIRVM.ZoomCoefMin = 100;
            double pasZoom = ZoomIncre;
            int nombreElemListe = (int)((streamingIRVM.ZoomCoefMax - streamingIRVM.ZoomCoefMin) / pasZoom) + 1;
            int i = 0;

            for (i = 0; i < nombreElemListe; i++)
            {
                ZoomString zoomStr = new ZoomString();
                int valeurStr = (int)(streamingIRVM.ZoomCoefMin + (i * pasZoom));
                zoomStr.zoomString = valeurStr.ToString() + "%";
                streamingIRVM.ListZoom.Add(zoomStr);
            }

            streamingIRVM.SetHeightWidth100Percent(heightMdiChild, widthMdiChild);
        }
        #endregion

        #region Chargement/sauvegarde d'images
        /// <summary>
        /// Fermer une fenetre mdi
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DoFermer(object sender, RoutedEventArgs e)
        {
            // Only MdiChild senders are handled. Focusing the window first raises GotFocus, which
            // runs DoFocusFenetre and makes this window's view model MdiChildActive. That way
            // DoFermerActive, which receives no window, runs with this one active.
            if (sender is MdiChild mdiChild)
            {
                // On gère la fermeture d'un fenêtre MDI
                mdiChild.Focus();
                // The ClosingEventArgs is passed on when the event carries one; any other
                // RoutedEventArgs leads to a null argument.
                if(e is ClosingEventArgs closingEventArgs)
                {
                    mainViewModel.RelViewModel.DoFermerActive(closingEventArgs);
                }
                else
                {
                    mainViewModel.RelViewModel.DoFermerActive(null);
                }
            }
        }

        /// <summary>
        /// Fermeture d'une fenêtre mdi
        /// </summary>
        /// <param name="fenetre"></param>
        public void FermerFenetre(MdiChild fenetre)
        {
            // Finds the view model whose MdiChild equals the window. If none matches it stays
            // null, and the Remove at the end then leaves the list unchanged.
            MdiChildViewModel mdiChildViewModel = null;
            foreach (MdiChildViewModel tmpmdi in mainViewModel.RelViewModel.MdiChildren)
            {
                if (tmpmdi.MdiChild.Equals(fenetre))
                {
                    mdiChildViewModel = tmpmdi;
                    break;
                }
            }

            // With no active window, nothing is cleaned up, not even the list entry. The branch
            // below is chosen by the active window's Type, while the cleanup uses the view model
            // found for the closed window.
            if (mainViewModel.RelViewModel.MdiChildActive == null)
            {
                return;
            }
            if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
            {
                ImageIRViewModel imageIRVM = mdiChildViewModel as ImageIRViewModel;
                if(imageIRVM != null)
                {
                    if (imageIRVM.ImageNumVM != null)
                    {
                        // The companion digital image leaves MdiChildren before its window is
                        // closed, and the IR model's ImageNum link is cleared together with it.
                        mainViewModel.RelViewModel.MdiChildren.Remove(imageIRVM.ImageNumVM);
                        if (imageIRVM.ImageNumVM.MdiChild != null)
                        {
                            // Already out of MdiChildren: its closing must not run DoFermer, which
                            // would focus a window that no view model holds.
                            imageIRVM.ImageNumVM.MdiChild.Closing -= DoFermer;
                            imageIRVM.ImageNumVM.MdiChild.Close();
                            imageIRVM.ImageNumVM.MdiChild = null;
                        }
                        imageIRVM.ImageIR.ImageNum = null;
                        imageIRVM.ImageNumVM = null;
                    }
                    // The fused view is handled too: its window is closed and cleared first, then
                    // its view model is removed from the list and unlinked from the IR image.
                    if (imageIRVM.ImageFusionneeViewModel != null)
                    {
                        if (imageIRVM.ImageFusionneeViewModel.MdiChild != null)
                        {
                            imageIRVM.ImageFusionneeViewModel.MdiChild.Close();
                            imageIRVM.ImageFusionneeViewModel.MdiChild = null;
                        }
                        mainViewModel.RelViewModel.MdiChildren.Remove(imageIRVM.ImageFusionneeViewModel);
                        imageIRVM.ImageFusionneeViewModel = null;
                    }
                    // The IR image is also removed from the report's resource tab. Its adjustment,
                    // isotherm and shape windows are then closed, before the cascade slot is given
                    // back.
                    mainViewModel.RapViewModel.RessourceTabViewModel.DoSupprimerImageOuverte(imageIRVM);
                    FermerFenetresAjustementIsotherme(imageIRVM);
                    FermerFenetresFormes(imageIRVM);
                    // Steps the cascade back, clamped at zero: 50 becomes 25 and 25 becomes 0. A
                    // value of 10 would give −15, which the test turns into 0.
                    offsetHauteur = offsetHauteur - decalageHautCascade <= 0 ? 0 : offsetHauteur - decalageHautCascade;
                    offsetGauche = offsetGauche - decalageGaucheCascade <= 0 ? 0 : offsetGauche - decalageGaucheCascade;
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
            {
                VideoIRViewModel videoIRVM = mdiChildViewModel as VideoIRViewModel;
                if(videoIRVM != null)
                {
                    FermerFenetresAjustementIsothermeVideo(videoIRVM);
                    FermerFenetresFormesVideo(videoIRVM);
                    offsetHauteur = offsetHauteur - decalageHautCascade <= 0 ? 0 : offsetHauteur - decalageHautCascade;
                    offsetGauche = offsetGauche - decalageGaucheCascade <= 0 ? 0 : offsetGauche - decalageGaucheCascade;
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
            {
                StreamingPlayerViewModel streamingPlayerViewModel = mdiChildViewModel as StreamingPlayerViewModel;
                if (streamingPlayerViewModel != null)
                {
                    // A stream is disconnected only when a connection exists. Closing an
                    // unconnected stream window just gives back the cascade slot.
                    if (streamingPlayerViewModel.StreamingClient.ConnectionEstablished)
                    {
                        streamingPlayerViewModel.DoDisconnectCamera();
                    }
                    offsetHauteur = offsetHauteur - decalageHautCascade <= 0 ? 0 : offsetHauteur - decalageHautCascade;
                    offsetGauche = offsetGauche - decalageGaucheCascade <= 0 ? 0 : offsetGauche - decalageGaucheCascade;
                }
            }

            // The closed window's view model leaves the list, and no window is active until the
            // next GotFocus sets one.
            mainViewModel.RelViewModel.MdiChildren.Remove(mdiChildViewModel);
            mainViewModel.RelViewModel.MdiChildActive = null;
        }
        /// <summary>
        /// Focus sur une fenetre mdi
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DoFocusFenetre(object sender, RoutedEventArgs e)
        {
            if (sender is MdiChild)
            {
                // Same lookup as in FermerFenetre: the view model that owns the sender window, or
                // null when none does.
                MdiChildViewModel mdiChildViewModel = null;
                foreach (MdiChildViewModel tmpmdi in mainViewModel.RelViewModel.MdiChildren)
                {
                    if (tmpmdi.MdiChild.Equals(sender))
                    {
                        mdiChildViewModel = tmpmdi;
                        break;
                    }
                }

                // Nothing is refreshed when the focused window is already the active one, so
                // repeated focus events on the same window do no work.
                if (mainViewModel.RelViewModel.MdiChildActive != mdiChildViewModel)
                {
                    // Defaults for windows that do not supply their own zoom: 100, with a
                    // one-entry list "100%".
                    double ZoomAct = 100;
                    ObservableCollection<ZoomString> listZoom = new ObservableCollection<ZoomString>{ new ZoomString()
                    {
                        zoomString = "100%",
                    } };
                    mainViewModel.RelViewModel.MdiChildActive = mdiChildViewModel;
                    if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                    {
                        ImageIRViewModel imageIRVM = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;
                        if (imageIRVM != null)
                        {
                            // Columns 8 and 9 of the information table (the temperature columns)
                            // are shown at width 100 only for IR images whose Origin is 1. Width 0
                            // hides them for other IR images and for digital or fused images.
                            if (imageIRVM.ImageIR.Origin == 1)
                            {
                                // Affichage des températures uniquement sur les fenetres images IR
                                mainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[8].Width = 100;
                                mainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[9].Width = 100;
                            }
                            else
                            {
                                mainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[8].Width = 0;
                                mainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[9].Width = 0;
                            }
                            ZoomAct = imageIRVM.ZoomCoef;
                            listZoom = imageIRVM.ListZoom;
                        }
                        else // Recupere le zoom dans le cas d'une image numerique
                        {
                            mainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[8].Width = 0;
                            mainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[9].Width = 0;
                            // A digital image supplies its own zoom value and list. Any other
                            // _IMAGENUMIR view model keeps the 100% defaults.
                            if (mainViewModel.RelViewModel.MdiChildActive is ImageModelViewModel imageVM)
                            {
                                ZoomAct = imageVM.ZoomCoef;
                                listZoom = imageVM.ListZoom;
                            }
                        }
                    }
                    else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO || mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                    {
                        // Videos and streams always show the two temperature columns and supply
                        // their own zoom value and zoom list.
                        mainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[8].Width = 100; // Affichage des températures uniquement sur les fenetres images IR
                        mainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[9].Width = 100;
                        // Recupere le zoom dans le cas d'une video IR
                        if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                        {
                            VideoIRViewModel videoIRVM = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                            ZoomAct = videoIRVM.ZoomCoef;
                            listZoom = videoIRVM.ListZoom;
                        }
                        else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                        {
                            StreamingPlayerViewModel streamingPlayerViewModel = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerViewModel;
                            ZoomAct = streamingPlayerViewModel.ZoomCoef;
                            listZoom = streamingPlayerViewModel.ListZoom;
                        }
                    }
                    // The physical-quantities target switches to the active image, and the
                    // ribbon's zoom list and selected value are replaced with those of the window
                    // that just became active.
                    mainViewModel.RelViewModel.DoChangerCibleGrandeursPhysiques("ImageActive");
                    mainViewModel.MainWindow.Rubban.ListZoom.ItemsSource = listZoom;
                    mainViewModel.MainWindow.Rubban.ZoomCoef.SelectedValue = ZoomAct;
                }
            }
        }

        /// <summary>
        /// Screenshot de la fenêtre actuelle
        /// </summary>
        private void DoScreenshot()
        {
            // Without an active window, no dialog is shown. The chosen .png path is used
            // differently by type: image-type windows go through SnapShotMdiChild, while videos
            // and streams go through Screenshot.ExportImageVideoIR along with their raw data.
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = ".png";
                saveFileDialog.Filter = MainViewModel.RmReleve.GetString("ImagePNG") + " (.png)|*.png";
                bool? result = saveFileDialog.ShowDialog();
                if (result == true)
                {
                    string path = saveFileDialog.FileName;
                    if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                    {
                        SnapShotMdiChild(mainViewModel.RelViewModel.MdiChildActive, new Uri(path));
                    }
                    else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                    {
                        VideoIRViewModel videoIRVM = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                        if(videoIRVM != null)
                        {
                            // Besides the palette bitmap, three byte blocks are read from the
                            // video file stream: ChunkInfoSize bytes at offset 20, DatabaseSize
                            // bytes right after them, and NbCol × NbLine × 4 bytes for the current
                            // frame. That frame block sits at HeaderSize +
                            // NumImgToPick[CurrentImageTotale] × ImageSize +
                            // ImageVideoIR.HEADER_SIZE; for a 320 × 240 frame it is 307,200 bytes.
                            // Line and column counts are narrowed to ushort.
                            WeldaTix.Model.Images.Screenshot.ExportImageVideoIR(new Uri(path),
                                videoIRVM.VideoIR.ImagesVideoIR.CalculerBitmapLive(videoIRVM.VideoIR.PaletteInformations, videoIRVM.TempMinVideo, videoIRVM.TempMaxVideo, videoIRVM.AjustementMin, videoIRVM.AjustementMax),
                                LectureFichier.getByteTabFromFileStream(videoIRVM.VideoIR.FsVideo, VideoIR.ChunkInfoSize, 20),
                                LectureFichier.getByteTabFromFileStream(videoIRVM.VideoIR.FsVideo, videoIRVM.VideoIR.DatabaseSize, 20 + VideoIR.ChunkInfoSize),
                                LectureFichier.getByteTabFromFileStream(videoIRVM.VideoIR.FsVideo, videoIRVM.VideoIR.ImagesVideoIR.HeaderImg.NbCol * videoIRVM.VideoIR.ImagesVideoIR.HeaderImg.NbLine * 4, videoIRVM.VideoIR.HeaderSize + (videoIRVM.VideoIR.NumImgToPick[videoIRVM.CurrentImageTotale] * videoIRVM.VideoIR.ImageSize) + ImageVideoIR.HEADER_SIZE), ((ushort)videoIRVM.VideoIR.ImagesVideoIR.HeaderImg.NbLine), ((ushort)videoIRVM.VideoIR.ImagesVideoIR.HeaderImg.NbCol));
                        }
                    }
                    else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                    {
                        StreamingPlayerViewModel streamingIRVM = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerViewModel;
                        if (streamingIRVM != null)
                        {
                            // Copies the last received frame's bytes after
                            // ImageStreamingIR.HEADER_SIZE into a zero-filled buffer of
                            // TAILLE_IMAGE_OCTETS. Array.Copy throws if that remainder is longer
                            // than the buffer; a shorter remainder leaves trailing zeros.
                            byte[] headerImgb = new byte[StreamingClient.TAILLE_IMAGE_OCTETS];
                            Array.Copy(streamingIRVM.StreamingClient.LastImageByte, ImageStreamingIR.HEADER_SIZE, headerImgb, 0, streamingIRVM.StreamingClient.LastImageByte.Length - ImageStreamingIR.HEADER_SIZE);
                            WeldaTix.Model.Images.Screenshot.ExportImageVideoIR(new Uri(path),
                                streamingIRVM.StreamingClient.LastImage.CalculerBitmapLive(streamingIRVM.StreamingClient.PaletteInformations),
                                streamingIRVM.StreamingClient.ChunkInFOByte, streamingIRVM.StreamingClient.DatabaseByte, headerImgb, ((ushort)streamingIRVM.StreamingClient.LastImage.Height), ((ushort)streamingIRVM.StreamingClient.LastImage.Width));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Screenshot d'un mdi child (format PNG)
        /// </summary>
        /// <param name="mdiChildViewModel"></param>
        /// <param name="uri"></param>
        private void SnapShotMdiChild(MdiChildViewModel mdiChildViewModel, Uri uri = null)
        {
            // Captures go to the PNG file when uri is given and to the clipboard when it is null.
            // Image windows are not captured as displayed: a new view bound to the same view model
            // is placed in the main window's ZoneSnapshot and captured once it has loaded.
            ImageFusionneeViewModel imageFusionneeVM = mdiChildViewModel as ImageFusionneeViewModel;
            FormeViewModel formeViewModel = mdiChildViewModel as FormeViewModel;
            ImageIRViewModel imageIRVM = mdiChildViewModel as ImageIRViewModel;
            ImageModelViewModel imageNumVM = mdiChildViewModel as ImageModelViewModel;

            if (imageIRVM != null) // Image IR
            {
                // Shape selection is cleared first, so the shapes appear unselected in the
                // capture.
                imageIRVM.FormeCanvasViewModel.UnSelectAll();
                // The snapshot is 400 wide for the image, and its height keeps the ratio of the
                // temperature array's first dimension to its second: 240 over 320 gives 0.75, so
                // 300 high and 400 plus the palette width wide.
                double coefImage = (double)imageIRVM.TemperaturesActuelles.GetLength(0) / (double)imageIRVM.TemperaturesActuelles.GetLength(1);
                MainViewModel.MainWindow.ZoneSnapshot.Height = 400 * coefImage;
                MainViewModel.MainWindow.ZoneSnapshot.Width = 400 + RecupererTaillePalette(imageIRVM);
                MainViewModel.MainWindow.ZoneSnapshot.Content = new FenetreReleveView
                {
                    DataContext = imageIRVM
                };
            }
            else if (imageNumVM != null) // Image numérique
            {
                // A digital image is captured at its full pixel size, with no palette column
                // added.
                MainViewModel.MainWindow.ZoneSnapshot.Height = imageNumVM.ApercuImage.PixelHeight;
                MainViewModel.MainWindow.ZoneSnapshot.Width = imageNumVM.ApercuImage.PixelWidth;
                MainViewModel.MainWindow.ZoneSnapshot.Content = new Image()
                {
                    Source = imageNumVM.ApercuImage
                };
            }
            else if (imageFusionneeVM != null) // Image Fusionnée
            {
                double coefImage = (double)imageFusionneeVM.ImageIRVM.TemperaturesActuelles.GetLength(0) / (double)imageFusionneeVM.ImageIRVM.TemperaturesActuelles.GetLength(1);
                MainViewModel.MainWindow.ZoneSnapshot.Height = 400 * coefImage;
                MainViewModel.MainWindow.ZoneSnapshot.Width = 400 + RecupererTaillePalette(imageFusionneeVM.ImageIRVM);
                MainViewModel.MainWindow.ZoneSnapshot.Content = new FenetreImageFusionneeView
                {
                    DataContext = imageFusionneeVM
                };
            }
            else if (formeViewModel != null) // Graphique
            {
                if (uri != null)
                {
                    // Graphs are captured directly from their own window's ZoneSnapShot, with no
                    // new view. The content cast requires the window to hold a
                    // GraphiqueFenetreReleveView.
                    WeldaTix.Model.Images.Screenshot.SnapShotPNG((formeViewModel.MdiChild.Content as GraphiqueFenetreReleveView).ZoneSnapShot, uri, 1, 1);
                }
                else
                {
                    WeldaTix.Model.Images.Screenshot.SnapShotClipBoard((formeViewModel.MdiChild.Content as GraphiqueFenetreReleveView).ZoneSnapShot, 1, 1);
                }
            }
            // The capture waits for the Loaded event of the new content, by which point it has
            // been laid out. The handler empties the zone after capturing, so each new element
            // serves one capture.
            if (MainViewModel.MainWindow.ZoneSnapshot.Content != null)
            {
                (MainViewModel.MainWindow.ZoneSnapshot.Content as FrameworkElement).Loaded += delegate
                {
                    if (uri != null)
                    {
                        WeldaTix.Model.Images.Screenshot.SnapShotPNG(MainViewModel.MainWindow.ZoneSnapshot, uri, 1, 1);
                    }
                    else
                    {
                        WeldaTix.Model.Images.Screenshot.SnapShotClipBoard(MainViewModel.MainWindow.ZoneSnapshot, 1, 1);
                    }
                    MainViewModel.MainWindow.ZoneSnapshot.Content = null;
                };
            }
        }
        /// <summary>
        /// Copier screenshot dans le presse papier
        /// </summary>
        private void DoCopierScreenshot()
        {
            // Ajoute screenshot dans presse papier
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                // No uri is passed, which selects the clipboard branches of SnapShotMdiChild.
                SnapShotMdiChild(mainViewModel.RelViewModel.MdiChildActive);
            }
        }
        /// <summary>
        /// Determine si screen shot, permet d'éviter a avoir un screenshot si aucun fenetre ouverte
        /// </summary>
        /// <returns></returns>
        private bool CanDoScreenshot()
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    return true;
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    // A playing video cannot be captured; pausing it enables both screenshot
                    // commands.
                    return !(mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel).IsPlaying;
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                {
                    StreamingPlayerViewModel streamingIRVM = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerViewModel;
                    // A stream needs an established connection and streaming mode off; any other
                    // window type falls through to false.
                    return (!streamingIRVM.IsStreamingModeOn && streamingIRVM.StreamingClient.ConnectionEstablished);
                }
            }
            return false;
        }

        /// <summary>
        /// Determine si l'image ou la video actuel peut zoomer jusqu'au pourcentage souhaité (paramtre)
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanDoZoomPourcentage(object parameter)
        {
            bool ret = false;
            if (parameter is string s && mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageModelViewModel imageModelViewModel = mainViewModel.RelViewModel.MdiChildActive as ImageModelViewModel;
                    // Any _IMAGENUMIR view model that is not an ImageModelViewModel returns false,
                    // so zooming is refused for it.
                    if (imageModelViewModel == null)
                        return false;
                    // "150%" gives 150. The text before '%' is parsed with the current culture. A
                    // string without '%' makes IndexOf return −1 and Substring throw, so the
                    // parameter must contain the percent sign.
                    double zoomCoef = double.Parse(s.Substring(0, s.IndexOf("%")));
                    ret = imageModelViewModel.CanDoZoom(zoomCoef);
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRModelViewModel videoModelViewModel = mainViewModel.RelViewModel.MdiChildActive as VideoIRModelViewModel;
                    if (videoModelViewModel == null)
                        return false;
                    double zoomCoef = double.Parse(s.Substring(0, s.IndexOf("%")));
                    ret = videoModelViewModel.CanDoZoom(zoomCoef);
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                {
                    StreamingPlayerModelViewModel videoModelViewModel = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerModelViewModel;
                    if (videoModelViewModel == null)
                        return false;
                    double zoomCoef = double.Parse(s.Substring(0, s.IndexOf("%")));
                    ret = videoModelViewModel.CanDoZoom(zoomCoef);
                }
            }

            return ret;
        }
        /// <summary>
        /// Zoom sur une image ou une video en pourcentage territorial
        ///     Ex : PourcentageZoom = 100% -> l'image sera zoomé de manière à ce que la hauteur de l'image soit proche ou  égale à la hauteur de l'écran
        /// </summary>
        /// <param name="parameter"></param>
        private void DoZoomPourcentage(object parameter)
        {
            // A non-string parameter or a missing active window leaves everything unchanged;
            // otherwise the matching window is set back to Normal.
            if (parameter is string s && mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageModelViewModel imageModelViewModel = mainViewModel.RelViewModel.MdiChildActive as ImageModelViewModel;
                    if (imageModelViewModel != null)
                    {
                        imageModelViewModel.MdiChild.WindowState = WindowState.Normal;
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRModelViewModel videoModelViewModel = mainViewModel.RelViewModel.MdiChildActive as VideoIRModelViewModel;
                    if (videoModelViewModel != null)
                    {
                        videoModelViewModel.MdiChild.WindowState = WindowState.Normal;
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                {
                    StreamingPlayerModelViewModel streamingPlayerModelViewModel = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerModelViewModel;
                    if (streamingPlayerModelViewModel != null)
                    {
                        streamingPlayerModelViewModel.MdiChild.WindowState = WindowState.Normal;
                    }
                }
            }
        }
        /// <summary>
        /// Determine si l'image ou la video actuel peut zoomer avec l'incrément de zoom choisi
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanDoZoomPlusMoins(object parameter)
        {
            bool ret = false;
            if (parameter is string s && mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageModelViewModel imageModelViewModel = mainViewModel.RelViewModel.MdiChildActive as ImageModelViewModel;
                    if (imageModelViewModel == null)
                        return false;
                    // "+" asks CanDoZoom about ZoomCoef + 25 and "-" about ZoomCoef − 25; from
                    // 100, that means 125 or 75. Any other string leaves ret false.
                    switch (s)
                    {
                        case "+":
                            ret = imageModelViewModel.CanDoZoom(imageModelViewModel.ZoomCoef + ZoomIncre);
                            break;
                        case "-":
                            ret = imageModelViewModel.CanDoZoom(imageModelViewModel.ZoomCoef - ZoomIncre);
                            break;
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRModelViewModel videoModelViewModel = mainViewModel.RelViewModel.MdiChildActive as VideoIRModelViewModel;
                    if (videoModelViewModel == null)
                        return false;
                    switch (s)
                    {
                        case "+":
                            ret = videoModelViewModel.CanDoZoom(videoModelViewModel.ZoomCoef + ZoomIncre);
                            break;
                        case "-":
                            ret = videoModelViewModel.CanDoZoom(videoModelViewModel.ZoomCoef - ZoomIncre);
                            break;
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                {
                    StreamingPlayerViewModel videoModelViewModel = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerViewModel;
                    if (videoModelViewModel == null)
                        return false;
                    switch (s)
                    {
                        case "+":
                            ret = videoModelViewModel.CanDoZoom(videoModelViewModel.ZoomCoef + ZoomIncre);
                            break;
                        case "-":
                            ret = videoModelViewModel.CanDoZoom(videoModelViewModel.ZoomCoef - ZoomIncre);
                            break;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Zoom sur une image ou une video avec l'incrément de zoom prévu
        /// </summary>
        /// <param name="parameter"></param>
        private void DoZoomPlusMoins(object parameter)
        {
            if (parameter is string s && mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageModelViewModel imageModelViewModel = mainViewModel.RelViewModel.MdiChildActive as ImageModelViewModel;
                    if (imageModelViewModel != null)
                    {
                        switch (s)
                        {
                            case "+":
                                // The step is applied by assigning ZoomCoef on the view model. The
                                // window state is then set to Normal, even when the string matched
                                // neither case.
                                imageModelViewModel.ZoomCoef += ZoomIncre;
                                break;
                            case "-":
                                imageModelViewModel.ZoomCoef -= ZoomIncre;
                                break;
                        }
                        imageModelViewModel.MdiChild.WindowState = WindowState.Normal;
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRModelViewModel videoModelViewModel = mainViewModel.RelViewModel.MdiChildActive as VideoIRModelViewModel;
                    if (videoModelViewModel != null)
                    {
                        switch (s)
                        {
                            case "+":
                                videoModelViewModel.ZoomCoef += ZoomIncre;
                                break;
                            case "-":
                                videoModelViewModel.ZoomCoef -= ZoomIncre;
                                break;
                        }
                        videoModelViewModel.MdiChild.WindowState = WindowState.Normal;
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                {
                    StreamingPlayerViewModel streamingPlayerViewModel = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerViewModel;
                    if (streamingPlayerViewModel != null)
                    {
                        switch (s)
                        {
                            case "+":
                                streamingPlayerViewModel.ZoomCoef += ZoomIncre;
                                break;
                            case "-":
                                streamingPlayerViewModel.ZoomCoef -= ZoomIncre;
                                break;
                        }
                        streamingPlayerViewModel.MdiChild.WindowState = WindowState.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Changer la palette d'une image IR en fonction de la sélection dans le combobox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DoChangerPalette(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox selectionPalette)
            {
                if (mainViewModel.RelViewModel.MdiChildActive != null)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                    {
                        // The palette applies to the view model behind the combo box, which is not
                        // necessarily the active one; the active window's Type only decides which
                        // branch may run. The selected index is cast directly to e_Palette, so the
                        // combo items must follow the enumeration order.
                        if (selectionPalette.DataContext is ImageIRViewModel imageIRVM && imageIRVM.MdiChild.Content is FenetreReleveView)
                        {
                            imageIRVM.NumeroPalette = (e_Palette)selectionPalette.SelectedIndex;
                            imageIRVM.RecalculerBitmap();
                        }
                    }
                    else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                    {
                        if (selectionPalette.DataContext is VideoIRViewModel videoIRVM && selectionPalette != null)
                        {
                            videoIRVM.VideoIR.ChangerPaletteVideo((e_Palette)selectionPalette.SelectedIndex);
                            // After the video palette changes, the current frame is redrawn. The
                            // min/max markers are redrawn only while the video is paused.
                            videoIRVM.AffichageImageVideo();
                            if (!videoIRVM.IsPlaying)
                            {
                                videoIRVM.DisplayMinMaxPoint();
                            }
                        }
                    }
                    else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                    {
                        if (selectionPalette.DataContext is StreamingPlayerViewModel streamingIRVM && selectionPalette != null)
                        {
                            // For a stream, the palette is changed on the client, then the
                            // displayed frame is refreshed.
                            streamingIRVM.StreamingClient.ChangerPaletteStreaming((e_Palette)selectionPalette.SelectedIndex);
                            streamingIRVM.SwitchImageStream();
                        }
                    }
                }
            }
        }
        #endregion

        #region Gérer Images/Video
        /// <summary>
        /// Délimite l'image image ouverte pour éviter des réouvertures posant des problèmes (ouverture particulière de l'image IR)
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="mdiChildren"></param>
        /// <returns></returns>
        private ImageModelViewModel IsImageOpen(Uri uri, ObservableCollection<MdiChildViewModel> mdiChildren)
        {
            // Returns the first image view model whose Uri equals uri, using System.Uri equality,
            // and focuses its window; focus failures are ignored. Null means the image is not
            // open.
            foreach (MdiChildViewModel mdiChild in mdiChildren)
            {
                if (mdiChild is ImageModelViewModel imageModelViewModel)
                {
                    if (imageModelViewModel.Uri.Equals(uri))
                    {
                        try
                        {
                            mdiChild.MdiChild.Focus();
                        }
                        catch (Exception) { }
                        return imageModelViewModel;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Délimite l'image image ouverte pour éviter des réouvertures posant des problèmes (ouverture particulière de l'image IR)
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="mdiChildren"></param>
        /// <returns></returns>
        private VideoIRModelViewModel IsVideoOpen(Uri uri, ObservableCollection<MdiChildViewModel> mdiChildren)
        {
            // Same lookup as IsImageOpen, for video view models: the first one with an equal Uri,
            // its window focused, or null.
            foreach (MdiChildViewModel mdiChild in mdiChildren)
            {
                if (mdiChild is VideoIRModelViewModel videoModelViewModel)
                {
                    if (videoModelViewModel.Uri.Equals(uri))
                    {
                        try
                        {
                            mdiChild.MdiChild.Focus();
                        }
                        catch (Exception) { }
                        return videoModelViewModel;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Permet de récupérer la taille de la palette pour éviter de l'avoir dans les screenshots dans le cas d'une image camera
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private double RecupererTaillePalette(ImageModelViewModel image)
        {
            // Returns the width to add to a snapshot for the palette column. It is the rendered
            // ActualWidth of ZonePalette for IR windows that show a FenetreReleveView, and 0 for
            // other content, for non-IR images, or when reading the width throws.
            if (image.IsFichierIR)
            {
                ImageIRViewModel imageIRVM = image as ImageIRViewModel;
                try
                {
                    double? width = null;
                    if (imageIRVM.MdiChild.Content is FenetreReleveView fenetreReleveView)
                    {

                        width = fenetreReleveView.ZonePalette.ActualWidth;
                    }
                    else
                    {
                        width = 0;
                    }
                    return (double)width;
                }
                catch
                {
                    return 0;

                }
            }
            return 0;
        }
        /// <summary>
        /// Exporter les températures en CSV ou TXT (image IR ou video IR)
        /// </summary>
        /// <param name="csv"></param>
        private void DoExporterTemperatures(bool csv)
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageIRViewModel imageIRVM = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;
                    if (imageIRVM != null)
                    {
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        if (csv)
                        {
                            saveFileDialog.DefaultExt = ".csv";
                            saveFileDialog.Filter = MainViewModel.RmReleve.GetString("FichierCSV") + " (*.csv)|*.csv|" + MainViewModel.RmReleve.GetString("FichierTXT") + " (*.txt)|*.txt";
                        }
                        else
                        {
                            saveFileDialog.DefaultExt = ".txt";
                            saveFileDialog.Filter = MainViewModel.RmReleve.GetString("FichierTXT") + " (*.txt)|*.txt|" + MainViewModel.RmReleve.GetString("FichierCSV") + " (*.csv)|*.csv";
                        }
                        bool? resultSaveDialog = saveFileDialog.ShowDialog();
                        if (resultSaveDialog == true)
                        {
                            try
                            {
                                // StreamWriter overwrites an existing file at that path. Any
                                // exception from opening or writing shows the save-impossible
                                // message; a file that was already created may keep the rows
                                // written before the failure.
                                using (StreamWriter file = new StreamWriter(saveFileDialog.FileName))
                                {
                                    // Exportation températures
                                    for (int i = 0; i <= imageIRVM.TemperaturesAffiches.GetUpperBound(0); i++)
                                    {
                                        string tempTexte = "";
                                        // Writes one line per row (first index) and one value per
                                        // column, each followed by ';'. A 2 × 3 array gives two
                                        // lines shaped like "a;b;c;". Values use ToString with the
                                        // current culture, so the decimal separator follows the
                                        // system settings.
                                        for (int j = 0; j <= imageIRVM.TemperaturesAffiches.GetUpperBound(1); j++)
                                        {
                                            tempTexte = tempTexte + imageIRVM.TemperaturesAffiches[i, j].ToString() + ";";
                                        }
                                        file.WriteLine(tempTexte);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                MessageBox.Show(MainViewModel.RmReleve.GetString("SauvegardeImpossibleACetEmplacement"));
                            }
                        }
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRViewModel videoIRVM = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                    if (videoIRVM != null)
                    {
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        if (csv)
                        {
                            saveFileDialog.DefaultExt = ".csv";
                            saveFileDialog.Filter = MainViewModel.RmReleve.GetString("FichierCSV") + " (*.csv)|*.csv|" + MainViewModel.RmReleve.GetString("FichierTXT") + " (*.txt)|*.txt";
                        }
                        else
                        {
                            saveFileDialog.DefaultExt = ".txt";
                            saveFileDialog.Filter = MainViewModel.RmReleve.GetString("FichierTXT") + " (*.txt)|*.txt|" + MainViewModel.RmReleve.GetString("FichierCSV") + " (*.csv)|*.csv";
                        }
                        bool? resultSaveDialog = saveFileDialog.ShowDialog();
                        if (resultSaveDialog == true)
                        {
                            try
                            {
                                using (StreamWriter file = new StreamWriter(saveFileDialog.FileName))
                                {
                                    // Exportation températures
                                    for (int i = 0; i < videoIRVM.VideoIR.ImageNb; i++)
                                    {
                                        string tempTexte = "";
                                        // Videos export one line per frame: that frame's
                                        // TemperatureGraphique value followed by ';'.
                                        // TemperatureGraphique must hold at least ImageNb entries.
                                        tempTexte = tempTexte + videoIRVM.TemperatureGraphique[i].ToString() + ";";
                                        file.WriteLine(tempTexte);

                                    }
                                }
                            }
                            catch (Exception)
                            {
                                MessageBox.Show(MainViewModel.RmReleve.GetString("SauvegardeImpossibleACetEmplacement"));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Determine si je peux exporter les températures d'une image dans un fichier csv ou txt (image IR ou video IR)
        /// </summary>
        /// <returns></returns>
        private bool CanDoExporterTemperatures()
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                // Enabled for an active ImageModelViewModel whose IsFichierIR is true; any other
                // active window, or none, gives false.
                ImageModelViewModel image = mainViewModel.RelViewModel.MdiChildActive as ImageModelViewModel;
                if (image != null && image.IsFichierIR)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Mise en valeurs des données graphiques
        /// <summary>
        /// Gère l'ouverture de la la fenetre grille d'ajustement pour les images IR et video IR
        /// </summary>
        private void DoAjustement()
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageIRViewModel imageIRVM = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;
                    if (imageIRVM != null)
                    {
                        // The window is created only once, owned by the main window so it stays
                        // above it, and shown without blocking. Its Closing handler clears the
                        // reference, which enables the command again.
                        if (imageIRVM.FenetreAjustement == null)
                        {
                            imageIRVM.FenetreAjustement = new FenetreAjustementView();
                            imageIRVM.FenetreAjustement.Owner = mainViewModel.MainWindow;
                            imageIRVM.FenetreAjustement.DataContext = imageIRVM;
                            imageIRVM.FenetreAjustement.Closing += AjustementClosing;
                            imageIRVM.FenetreAjustement.Show();
                        }
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRViewModel videoIRVM = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                    if (videoIRVM != null)
                    {
                        if (videoIRVM.FenetreAjustementVideo == null)
                        {
                            videoIRVM.FenetreAjustementVideo = new FenetreAjustementVideoView();
                            videoIRVM.FenetreAjustementVideo.Owner = mainViewModel.MainWindow;
                            videoIRVM.FenetreAjustementVideo.DataContext = videoIRVM;
                            videoIRVM.FenetreAjustementVideo.Closing += AjustementVideoClosing;
                            videoIRVM.FenetreAjustementVideo.Show();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Determine si je peux ouvrir la grille d'ajustement
        /// </summary>
        /// <returns></returns>
        private bool CanDoAjustement()
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageIRViewModel imageIRVM = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;
                    if (imageIRVM != null && imageIRVM.FenetreAjustement == null)
                    {
                        return true;
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRViewModel videoIRVM = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                    if (videoIRVM != null && videoIRVM.FenetreAjustementVideo == null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Gère la fermeture de la fenetre ajustement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AjustementClosing(object sender, EventArgs e)
        {
            if (sender is FenetreAjustementView fenetreAjustement)
            {
                // The view model comes from the window's DataContext, set in DoAjustement.
                // Clearing FenetreAjustement enables CanDoAjustement again for that image.
                ImageIRViewModel imageIRVM = fenetreAjustement.DataContext as ImageIRViewModel;
                if (imageIRVM != null)
                {
                    imageIRVM.FenetreAjustement = null;
                }
            }
        }
        /// <summary>
        /// Gère la fermeture de la fenetre ajustement video
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AjustementVideoClosing(object sender, EventArgs e)
        {
            if (sender is FenetreAjustementVideoView fenetreAjustementVideoView)
            {
                VideoIRViewModel videoIRVM = fenetreAjustementVideoView.DataContext as VideoIRViewModel;
                if (videoIRVM != null)
                {
                    videoIRVM.FenetreAjustementVideo = null;
                }
            }
        }

        /// <summary>
        /// Gère l'ouverture de la la fenetre isotherme pour les images IR et video IR
        /// </summary>
        private void DoIsotherme()
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageIRViewModel imageIRVM = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;
                    if (imageIRVM != null && imageIRVM.FenetreIsotherme == null)
                    {
                        // Defaults are set only for values that are still null: the upper limit at
                        // the image's TempMax, the lower limit at the midpoint of TempMax and
                        // TempMoy (80 and 40 give 60), and opacity 250. Values already chosen are
                        // kept between openings.
                        if (imageIRVM.IsothermeMax == null)
                        {
                            imageIRVM.IsothermeMax = (float)imageIRVM.TempMax;
                        }

                        if (imageIRVM.IsothermeMin == null)
                        {
                            imageIRVM.IsothermeMin = (float)((imageIRVM.TempMax + imageIRVM.TempMoy) / 2);
                        }

                        if (imageIRVM.IsothermeOpacity == null)
                        {
                            imageIRVM.IsothermeOpacity = 250;
                        }

                        // A fully transparent colour (alpha 0) counts as unset and is replaced
                        // with opaque white.
                        if (imageIRVM.IsothermeColor.A == 0)
                        {
                            imageIRVM.IsothermeColor = new Couleur
                            {
                                A = Colors.White.A,
                                R = Colors.White.R,
                                G = Colors.White.G,
                                B = Colors.White.B
                            };
                        }


                        imageIRVM.FenetreIsotherme = new FenetreIsothermeView();
                        imageIRVM.FenetreIsotherme.Owner = mainViewModel.MainWindow;
                        imageIRVM.FenetreIsotherme.DataContext = imageIRVM;
                        imageIRVM.FenetreIsotherme.Closing += IsothermeClosing;

                        // A two-way binding through the converter, so picking a colour in the
                        // ColorPicker writes IsothermeColor back to the view model.
                        Binding couleurBinding = new Binding("IsothermeColor");
                        couleurBinding.Source = imageIRVM;
                        couleurBinding.Mode = BindingMode.TwoWay;
                        couleurBinding.Converter = new ColorToSolidColorBrushValueConverter();
                        imageIRVM.FenetreIsotherme.ColorPicker.SetBinding(Xceed.Wpf.Toolkit.ColorPicker.SelectedColorProperty, couleurBinding);

                        imageIRVM.FenetreIsotherme.Show();
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRViewModel videoIRVM = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                    if (videoIRVM != null && videoIRVM.FenetreIsotherme == null)
                    {
                        if (videoIRVM.IsothermeMax == null)
                        {
                            // Video defaults use the whole video's range: the upper limit at
                            // TempMaxVideo and the lower limit halfway between TempMaxVideo and
                            // TempMinVideo, so 100 and 20 give 60.
                            videoIRVM.IsothermeMax = videoIRVM.VideoIR.TempMaxVideo;
                        }

                        if (videoIRVM.IsothermeMin == null)
                        {
                            videoIRVM.IsothermeMin = (videoIRVM.VideoIR.TempMaxVideo + videoIRVM.VideoIR.TempMinVideo) / 2;
                        }

                        if (videoIRVM.IsothermeOpacity == null)
                        {
                            videoIRVM.IsothermeOpacity = 250;
                        }

                        if (videoIRVM.IsothermeColor.A == 0)
                        {
                            videoIRVM.IsothermeColor = new Couleur
                            {
                                A = Colors.White.A,
                                R = Colors.White.R,
                                G = Colors.White.G,
                                B = Colors.White.B
                            };
                        }


                        videoIRVM.FenetreIsotherme = new FenetreIsothermeView();
                        videoIRVM.FenetreIsotherme.Owner = mainViewModel.MainWindow;
                        videoIRVM.FenetreIsotherme.DataContext = videoIRVM;
                        videoIRVM.FenetreIsotherme.Closing += IsothermeClosing;

                        Binding couleurBinding = new Binding("IsothermeColor");
                        couleurBinding.Source = videoIRVM;
                        couleurBinding.Mode = BindingMode.TwoWay;
                        couleurBinding.Converter = new ColorToSolidColorBrushValueConverter();
                        videoIRVM.FenetreIsotherme.ColorPicker.SetBinding(Xceed.Wpf.Toolkit.ColorPicker.SelectedColorProperty, couleurBinding);

                        videoIRVM.FenetreIsotherme.Show();
                    }
                }
            }
        }
        /// <summary>
        /// Determine si je peux ouvrir la fenetre isotherme
        /// </summary>
        /// <returns></returns>
        private bool CanDoIsotherme()
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    ImageIRViewModel imageIRVM = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;
                    if (imageIRVM != null && imageIRVM.FenetreIsotherme == null)
                    {
                        return true;
                    }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    VideoIRViewModel videoIRVM = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                    if (videoIRVM != null && videoIRVM.FenetreIsotherme == null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gère la fermeture de la fenetre isotherme
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsothermeClosing(object sender, EventArgs e)
        {
            if (sender is FenetreIsothermeView fenetreIsotherme)
            {
                // The image or video branch is picked from the window's DataContext.
                if (fenetreIsotherme.DataContext is ImageIRViewModel imageIRVM)
                {
                    imageIRVM.FenetreIsotherme = null;
                }
                else if (fenetreIsotherme.DataContext is VideoIRViewModel videoIRVM)
                {
                    videoIRVM.FenetreIsotherme = null;
                }
            }
        }

        /// <summary>
        /// Gère la fermeture de toutes les fenetres d'ajustement et isotherme (fonction appeler à l'affichage de l'explorer ou du mode diaporama)
        /// </summary>
        public void FermerToutesFenetresAjustementIsotherme()
        {
            // Called for every open window, with the branch picked by each one's own view model
            // type.
            foreach (MdiChildViewModel mdiChildViewModel in mainViewModel.RelViewModel.MdiChildren)
            {
                // The branch is picked from each child's own kind, so windows of images and
                // videos are all closed.
                if (mdiChildViewModel is ImageIRViewModel imageIRVM)
                {
                    FermerFenetresAjustementIsotherme(imageIRVM);
                }
                else if (mdiChildViewModel is VideoIRViewModel videoIRVM)
                {
                    FermerFenetresAjustementIsothermeVideo(videoIRVM);
                }
            }
        }
        /// <summary>
        /// Fermer les fenetres d'ajustement et isotherme associés à une image
        /// </summary>
        /// <param name="imageIRVM"></param>
        public void FermerFenetresAjustementIsotherme(ImageIRViewModel imageIRVM)
        {
            if (imageIRVM != null)
            {
                if (imageIRVM.FenetreAjustement != null)
                {
                    // Close raises the window's Closing event, and that handler sets the reference
                    // on the view model back to null.
                    imageIRVM.FenetreAjustement.Close();
                }
                if (imageIRVM.FenetreIsotherme != null)
                {
                    imageIRVM.FenetreIsotherme.Close();
                }
            }
        }
        /// <summary>
        /// Fermer les fenetres d'ajustement et isotherme associés à une image
        /// </summary>
        /// <param name="videoIRVM"></param>
        public void FermerFenetresAjustementIsothermeVideo(VideoIRViewModel videoIRVM)
        {
            if (videoIRVM != null)
            {
                if (videoIRVM.FenetreAjustementVideo != null)
                {
                    videoIRVM.FenetreAjustementVideo.Close();
                }
                if (videoIRVM.FenetreIsotherme != null)
                {
                    videoIRVM.FenetreIsotherme.Close();
                }
            }
        }

        /// <summary>
        /// Fermer toutes les fenetres de formes graphiques associées à une image
        /// </summary>
        /// <param name="imageIRVM"></param>
        public void FermerFenetresFormes(ImageIRViewModel imageIRVM)
        {
            if (imageIRVM != null)
            {
                foreach (FormeViewModel formeViewModel in imageIRVM.ListeFormeViewModel)
                {
                    if (formeViewModel.MdiChild != null)
                    {
                        // Each open shape window goes through FermerFenetre first and is then
                        // closed.
                        FermerFenetre(formeViewModel.MdiChild);
                        formeViewModel.MdiChild.Close();
                    }

                }
            }
        }
        /// <summary>
        /// Fermer toutes les fenetres de formes graphiques associées à une video
        /// </summary>
        /// <param name="videoIRVM"></param>
        public void FermerFenetresFormesVideo(VideoIRViewModel videoIRVM)
        {
            if (videoIRVM != null)
            {
                foreach (FormeViewModel formeViewModel in videoIRVM.ListeFormeViewModel)
                {
                    if (formeViewModel.MdiChild != null)
                    {
                        FermerFenetre(formeViewModel.MdiChild);
                        formeViewModel.MdiChild.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gère le redimensionnement des fenetres graphiques en ajustant les margins corespondants
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="sizeInfo"></param>
        protected void OnRenderSizeChanged(object sender, SizeChangedEventArgs sizeInfo)
        {
            if (mainViewModel.RelViewModel.MdiChildActive == null)
                return;

            if (!Mouse.LeftButton.Equals(MouseButtonState.Pressed)) // evite que les images changent de largeurs/hauteurs sans que l'utilisateur change la taille de l'image, fonctionne lors du changement de hauteur sur le redimensionnement
                return;
            // paletteWidth and hauteurCommandes are the fixed parts of the window that do not
            // scale with the image. Digital images have neither, IR images have the palette, fused
            // images have the control panel, videos have the palette and the player controls, and
            // streams have the palette and the info banner.
            double paletteWidth = 0;
            double hauteurCommandes = 0;
            if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR) // image
            {
                if (mainViewModel.RelViewModel.MdiChildActive is ImageModelViewModel) // image IR et image numérique
                    paletteWidth = (mainViewModel.RelViewModel.MdiChildActive as ImageModelViewModel).IsFichierIR ? (mainViewModel.RelViewModel.MdiChildActive.MdiChild.Content as FenetreReleveView).gridPalette.Width.Value : 0;
                else // image fusionnée
                {
                    FenetreImageFusionneeView fenetreImageFusionneeView = mainViewModel.RelViewModel.MdiChildActive.MdiChild.Content as FenetreImageFusionneeView;
                    if (fenetreImageFusionneeView == null)
                        return;
                    hauteurCommandes = Math.Round(fenetreImageFusionneeView.PanelControl.Height.Value);
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO) // video
            {
                VideoPlayerView videoPlayerView = mainViewModel.RelViewModel.MdiChildActive.MdiChild.Content as VideoPlayerView;
                paletteWidth = videoPlayerView.gridPalette.Width.Value;
                hauteurCommandes = videoPlayerView.gridPlayer.Height.Value;
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING) // streaming
            {
                StreamingPlayerView streamingPlayerView = mainViewModel.RelViewModel.MdiChildActive.MdiChild.Content as StreamingPlayerView;
                paletteWidth = streamingPlayerView.gridPalette.Width.Value;
                hauteurCommandes = streamingPlayerView.BandeauStreamingInformations.Height.Value;
            }
            if (sizeInfo.WidthChanged)
            {
                // A width change recomputes the width from the current height: (height − caption −
                // controls) × (MinWidth − palette) / (MinHeight − controls) + palette. For a 320 ×
                // 240 video the ratio is 320 / 240, so an image area 360 high gives 480 + palette.
                mainViewModel.RelViewModel.MdiChildActive.MdiChild.Width = ((sizeInfo.NewSize.Height - SystemParameters.CaptionHeight - hauteurCommandes) * ((mainViewModel.RelViewModel.MdiChildActive.MdiChild.MinWidth - paletteWidth) / (mainViewModel.RelViewModel.MdiChildActive.MdiChild.MinHeight - hauteurCommandes))) + paletteWidth;
            }
            else
            {
                // Otherwise the height follows the new width with the inverse ratio. For example,
                // a 240-row IR image (MinHeight 80, MinWidth 106 + palette) whose image part is
                // 530 wide gets 530 × 80 / 106 = 400, plus the caption.
                mainViewModel.RelViewModel.MdiChildActive.MdiChild.Height = ((sizeInfo.NewSize.Width - paletteWidth) * ((mainViewModel.RelViewModel.MdiChildActive.MdiChild.MinHeight - hauteurCommandes) / (mainViewModel.RelViewModel.MdiChildActive.MdiChild.MinWidth - paletteWidth))) + SystemParameters.CaptionHeight + hauteurCommandes;
            }
        }
        #endregion

        #region Attributs
        /// <summary>
        /// Public access to the static cascade offsets, so every instance reads and writes the same
        /// pair.
        /// </summary>
        public double OffsetHauteur { get => GestionImageEtVideoViewModel.offsetHauteur; set => GestionImageEtVideoViewModel.offsetHauteur = value; }
        public double OffsetGauche { get => GestionImageEtVideoViewModel.offsetGauche; set => GestionImageEtVideoViewModel.offsetGauche = value; }
        /// <summary>
        /// Step of the plus/minus zoom, and spacing of every zoom list built by the Configure
        /// methods.
        /// </summary>
        private const double ZoomIncre = 25; // Zoom incrementable sur les images IR / videos IR
        private static double offsetHauteur; // index relatif à l'emplacement de la fenetre sur l'espace de travail
        private static double offsetGauche; // index relatif à l'emplacement de la fenetre sur l'espace de travail
        // Cascade style pour les fenetres mdi
        private const int decalageGaucheCascade = 25;
        private const int decalageHautCascade = 25;
        /// <summary>
        /// Graph windows are shifted 50 from the cascade slot, twice the normal step, and they
        /// never advance it.
        /// </summary>
        private const int decalageGaucheCascadeForme = 50;
        private const int decalageHautCascadeForme = 50;
        #endregion
        #endregion
        #endregion
    }
}
