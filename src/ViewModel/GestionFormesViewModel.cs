/*
 * Runs the shape-management commands against whichever MDI window is active in RelViewModel:
 * cancelling the shape being drawn, deleting all shapes, the two-point polyline check, surface
 * histograms and distribution graphs. Each ICommand is built lazily and pairs a Do action with a
 * Can predicate. Every predicate is CanGererFormes or starts by calling it, so no command is
 * enabled unless an active window is flagged as an IR file. Most methods branch on
 * MdiChildActive.Type (image, video, streaming) and then pattern-match the window to its
 * view-model class, so a branch acts only when Type and the runtime class agree. The only shared
 * state is the MainViewModel given to the constructor, read at call time.
 */
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.StreamingViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace WeldaTix.ViewModel
{
    class GestionFormesViewModel : ViewModelBase
    {
        #region Declarations
        /// <summary>
        /// Backing fields for the lazily built commands; each stays null until its property is
        /// first read.
        /// </summary>
        private ICommand supprimerTout, supprimerForme, vernier, histogramme, graphDistribution, annulerEditionForme;
        /// <summary>
        /// Every Do and Can method reads RelViewModel.MdiChildActive through this reference when it
        /// runs, so results always follow the window that is active at that moment.
        /// </summary>
        private MainViewModel mainViewModel;
        #endregion
        #region Constructeur
        public MainViewModel MainViewModel { get => mainViewModel; set => mainViewModel = value; }
        /// <summary>
        /// Built on first read and cached, so every binding gets the same RelayCommand instance.
        /// Enabled through CanGererSupprimer, which needs an IR window whose shape list is not
        /// empty.
        /// </summary>
        public ICommand SupprimerTout
        {
            get
            {
                if (supprimerTout == null)
                {
                    supprimerTout = new RelayCommand(
                        () => DoSupprimerTout(),
                         () => CanGererSupprimer());
                }
                return supprimerTout;
            }
        }
        /// <summary>
        /// Enabled whenever the active window is an IR file of one of the three kinds, whether or
        /// not a shape is in progress.
        /// </summary>
        public ICommand AnnulerEditionForme
        {
            get
            {
                if (annulerEditionForme == null)
                {
                    annulerEditionForme = new RelayCommand(
                        () => DoAnnulerEditionForme(),
                         () => CanGererFormes());
                }
                return annulerEditionForme;
            }
        }

        /// <summary>
        /// Shares CanGererSupprimer with SupprimerTout, so both are enabled under exactly the same
        /// conditions.
        /// </summary>
        public ICommand SupprimerForme
        {
            get
            {
                if (supprimerForme == null)
                {
                    supprimerForme = new RelayCommand(() => { },
                         () => CanGererSupprimer());
                }
                return supprimerForme;
            }
        }
        /// <summary>
        /// Enabled through CanDoVernier, which only looks at image windows and needs a polyline
        /// with exactly two points.
        /// </summary>
        public ICommand Vernier
        {
            get
            {
                if (vernier == null)
                {
                    vernier = new RelayCommand(() => { },
                         () => CanDoVernier());
                }
                return vernier;
            }
        }
        /// <summary>
        /// Enabled only while the active image window shows at least one editable surface.
        /// </summary>
        public ICommand Histogramme
        {
            get
            {
                if (histogramme == null)
                {
                    histogramme = new RelayCommand(
                         () => DoHistogramme(),
                         () => CanDoHistogramme());
                }
                return histogramme;
            }
        }
        /// <summary>
        /// Enabled when CanDoGraphDistribution finds a visible editable shape of a kind that
        /// DoGraphDistribution can chart.
        /// </summary>
        public ICommand GraphDistribution
        {
            get
            {
                if (graphDistribution == null)
                {
                    graphDistribution = new RelayCommand(
                         () => DoGraphDistribution(),
                         () => CanDoGraphDistribution());
                }
                return graphDistribution;
            }
        }

        /// <summary>
        /// Commands are not created here but on first access to their properties.
        /// </summary>
        public GestionFormesViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
        }
        #endregion
        #region Actions
        /// <summary>
        /// Stops the shape in progress on the active window's canvas and resets TypeForme to
        /// NoneType, leaving no shape type selected. Images use StopForme while video and streaming
        /// windows use StopFormeVideo; a window whose class does not match its Type is left
        /// untouched.
        /// </summary>
        private void DoAnnulerEditionForme()
        {
            if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
            {
                if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRViewModel)
                {
                    imageIRViewModel.FormeCanvasViewModel.StopForme();
                    imageIRViewModel.FormeCanvasViewModel.TypeForme = FormesTypes.NoneType;
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
            {
                if (mainViewModel.RelViewModel.MdiChildActive is VideoIRViewModel videoIRViewModel)
                {
                    videoIRViewModel.FormeCanvasViewModel.StopFormeVideo();
                    videoIRViewModel.FormeCanvasViewModel.TypeForme = FormesTypes.NoneType;
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
            {
                if (mainViewModel.RelViewModel.MdiChildActive is StreamingPlayerViewModel streamingIRViewModel)
                {
                    streamingIRViewModel.FormeCanvasViewModel.StopFormeVideo();
                    streamingIRViewModel.FormeCanvasViewModel.TypeForme = FormesTypes.NoneType;
                }
            }
        }
        private void DoSupprimerTout()
        {
            // The confirmation is asked once, before the window type is examined, and only a Yes
            // answer leads to a deletion. Title and message come from the RmReleve resource
            // manager, and the box is owned by the main window.
            MessageBoxResult result = MessageBox.Show(mainViewModel.MainWindow,
               this.MainViewModel.RmReleve.GetString("VoulezVousSupprimerToutesLesFormes"),
                this.MainViewModel.RmReleve.GetString("ConfirmationFermetureFormes"),
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);
            if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
            {
                if (result == MessageBoxResult.Yes)
                {
                    ImageIRViewModel? imageIRViewModel = mainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;
                    if (imageIRViewModel != null) imageIRViewModel.FormeCanvasViewModel.DeleteAll();
                    // After DeleteAll the five per-kind counters (ellipse, point, polygon,
                    // polyline, rectangle) are set back to 0 to match the emptied canvas; the
                    // video branch below does the same.
                    imageIRViewModel.NbEllipse = 0;
                    imageIRViewModel.NbPoint = 0;
                    imageIRViewModel.NbPolygone = 0;
                    imageIRViewModel.NbPolyline = 0;
                    imageIRViewModel.NbRectangle = 0;
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
            {
                if (result == MessageBoxResult.Yes)
                {
                    VideoIRViewModel? videoIRViewModel = mainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;
                    if (videoIRViewModel != null) videoIRViewModel.FormeCanvasViewModel.DeleteAll();
                    videoIRViewModel.NbEllipse = 0;
                    videoIRViewModel.NbPoint = 0;
                    videoIRViewModel.NbPolygone = 0;
                    videoIRViewModel.NbPolyline = 0;
                    videoIRViewModel.NbRectangle = 0;
                }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
            {
                if (result == MessageBoxResult.Yes)
                {
                    StreamingPlayerViewModel? streamingViewModel = mainViewModel.RelViewModel.MdiChildActive as StreamingPlayerViewModel;
                    if (streamingViewModel != null) streamingViewModel.FormeCanvasViewModel.DeleteAll();
                    // Only NbPoint is reset for streaming windows.
                    streamingViewModel.NbPoint = 0;
                }
            }
        }
        #endregion
        #region CanDo
        /// <summary>
        /// True only when a window is active and, for its Type, the window is an
        /// ImageModelViewModel, VideoIRModelViewModel or StreamingPlayerModelViewModel whose
        /// IsFichierIR is true. A null active window, an unknown Type, a class mismatch or an
        /// IsFichierIR that is not true all give false.
        /// </summary>
        private bool CanGererFormes()
        {
            if (mainViewModel.RelViewModel.MdiChildActive != null)
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is ImageModelViewModel imageIRViewModel)
                        if (imageIRViewModel.IsFichierIR == true) return true;
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is VideoIRModelViewModel videoIRViewModel)
                        if (videoIRViewModel.IsFichierIR == true) return true;
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is StreamingPlayerModelViewModel streamingModelViewModel)
                        if (streamingModelViewModel.IsFichierIR == true) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds to CanGererFormes the need for a FormeCanvasViewModel and a non-null, non-empty
        /// ListeFormeViewModel on the window matched by Type to ImageIRViewModel, VideoIRViewModel
        /// or StreamingPlayerViewModel. Example: an IR image holding one rectangle has Count 1 and
        /// returns true; with Count 0 it returns false.
        /// </summary>
        private bool CanGererSupprimer()
        {
            if ((CanGererFormes()))
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRViewModel)
                        if (imageIRViewModel.FormeCanvasViewModel != null)
                            if (imageIRViewModel.ListeFormeViewModel != null)
                                if (imageIRViewModel.ListeFormeViewModel.Count != 0) return true;
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is VideoIRViewModel videoIRViewModel)
                        if (videoIRViewModel.FormeCanvasViewModel != null)
                            if (videoIRViewModel.ListeFormeViewModel != null)
                                if (videoIRViewModel.ListeFormeViewModel.Count != 0) return true;
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEOSTREAMING)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is StreamingPlayerViewModel streamingIRViewModel)
                        if (streamingIRViewModel.FormeCanvasViewModel != null)
                            if (streamingIRViewModel.ListeFormeViewModel != null)
                                if (streamingIRViewModel.ListeFormeViewModel.Count != 0) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Scans the image window's shapes and returns true at the first PolylineViewModel with
        /// exactly two points, so a three-point polyline does not count. Video and streaming
        /// windows give false through the else branch, and an image with no two-point polyline
        /// falls through to false.
        /// </summary>
        private bool CanDoVernier()
        {
            if ((CanGererFormes()))
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRViewModel)
                        foreach (FormeViewModel currentFormeViewModel1 in imageIRViewModel.ListeFormeViewModel)
                        {
                            if (currentFormeViewModel1 is PolylineViewModel currentLine1)
                            {
                                if ((currentLine1.PolylinePoints.Count == 2)) return true;

                            }
                        }
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Does not test Type; it matches the active window directly against ImageIRViewModel, so
        /// only image windows can make it true. The scan goes on after a match and the result is
        /// true when any shape whose EditableVisible is Visible is a SurfaceViewModel.
        /// </summary>
        private bool CanDoHistogramme()
        {
            bool surfaceVisible = false;
            if ((CanGererFormes()))
            {
                if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRViewModel)
                    foreach (FormeViewModel currentFormeViewModel1 in imageIRViewModel.ListeFormeViewModel)
                    {
                        if (currentFormeViewModel1.EditableVisible == Visibility.Visible)
                        {
                            if (currentFormeViewModel1 is SurfaceViewModel currentSurface1) surfaceVisible = true;
                        }
                    }
            }
            return surfaceVisible;
        }

        /// <summary>
        /// Calls DoGenererGraphique(true) on every visible surface of the image window, so two
        /// visible surfaces produce two graph requests; hidden surfaces and other shape kinds are
        /// skipped.
        /// </summary>
        private void DoHistogramme()
        {
            if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRViewModel)
                foreach (FormeViewModel currentFormeViewModel1 in imageIRViewModel.ListeFormeViewModel)
                {
                    if (currentFormeViewModel1.EditableVisible == Visibility.Visible)
                    {
                        if (currentFormeViewModel1 is SurfaceViewModel currentSurface1) currentSurface1.DoGenererGraphique(true);
                    }
                }
        }
        /// <summary>
        /// Image windows need a visible PolylineViewModel, while for video windows any visible
        /// shape is enough; streaming windows stay false. These branches follow the ones
        /// DoGraphDistribution acts on.
        /// </summary>
        private bool CanDoGraphDistribution()
        {
            bool formeVisible = false;
            if ((CanGererFormes()))
            {
                if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRViewModel)
                        foreach (FormeViewModel currentFormeViewModel1 in imageIRViewModel.ListeFormeViewModel)
                        {
                            if (currentFormeViewModel1.EditableVisible == Visibility.Visible)
                            {
                                if (currentFormeViewModel1 is PolylineViewModel currentLine1) formeVisible = true;
                            }
                        }
                }
                else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
                {
                    if (mainViewModel.RelViewModel.MdiChildActive is VideoIRViewModel videoIRViewModel)
                        foreach (FormeViewModel currentFormeViewModel1 in videoIRViewModel.ListeFormeViewModel)
                        {
                            if (currentFormeViewModel1.EditableVisible == Visibility.Visible)
                            {
                                formeVisible = true;
                            }
                        }
                }
            }
            return formeVisible;
        }
        /// <summary>
        /// For images only visible polylines get a graph; for videos every visible shape is routed
        /// first by its FormeModel.Nom and then by its class, and only a matching class is charted.
        /// </summary>
        private void DoGraphDistribution()
        {
            if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._IMAGENUMIR)
            {
                if (mainViewModel.RelViewModel.MdiChildActive is ImageIRViewModel imageIRViewModel)
                    foreach (FormeViewModel currentFormeViewModel1 in imageIRViewModel.ListeFormeViewModel)
                    {
                        if (currentFormeViewModel1.EditableVisible == Visibility.Visible)
                        {
                            if (currentFormeViewModel1 is PolylineViewModel currentLine1) currentLine1.DoGenererGraphique(true);
                        }
                    }
            }
            else if (mainViewModel.RelViewModel.MdiChildActive.Type == MdiChildViewModel._VIDEO)
            {
                if (mainViewModel.RelViewModel.MdiChildActive is VideoIRViewModel videoIRViewModel)
                    foreach (FormeViewModel currentFormeViewModel1 in videoIRViewModel.ListeFormeViewModel)
                    {
                        if (currentFormeViewModel1.EditableVisible == Visibility.Visible)
                        {
                            // Names are tested in the order Pt, P, L, R, E and the first match
                            // decides, so Pt has to come before P. Example: a name containing Pt
                            // goes to the point branch even though it also contains P; a name that
                            // picks a branch but belongs to another class gets no graph, and one
                            // containing none of these letters is skipped.
                            if (currentFormeViewModel1.FormeModel.Nom.Contains("Pt"))
                            {
                                if (currentFormeViewModel1 is PointViewModel currentPoint1) currentPoint1.DoGenererGraphique(true);
                            }
                            else if (currentFormeViewModel1.FormeModel.Nom.Contains("P"))
                            {
                                if (currentFormeViewModel1 is PolygoneViewModel currentPolygone1) currentPolygone1.DoGenererGraphique(true);
                            }
                            else if (currentFormeViewModel1.FormeModel.Nom.Contains("L"))
                            {
                                if (currentFormeViewModel1 is PolylineViewModel currentLine1) currentLine1.DoGenererGraphique(true);
                            }
                            else if (currentFormeViewModel1.FormeModel.Nom.Contains("R"))
                            {
                                if (currentFormeViewModel1 is RectangleViewModel currentRectangle1) currentRectangle1.DoGenererGraphique(true);
                            }
                            else if (currentFormeViewModel1.FormeModel.Nom.Contains("E"))
                            {
                                if (currentFormeViewModel1 is EllipseViewModel currentEllipse1) currentEllipse1.DoGenererGraphique(true);
                            }
                        }
                    }
            }
        }
        #endregion
    }
}
