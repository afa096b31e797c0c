/*
 * View model for a streaming player child window. It wraps a StreamingClient, exposes its name and
 * campaign information, and sizes the MDI child window from a zoom percentage.
 * ConfigureMdiChildImageModel builds the window content and default sizes and fills the zoom list,
 * then calls SetHeightWidth100Percent, which stores the 100% size and applies a zoom of 100. The
 * ZoomCoef setter and CanDoZoom use the same size test, leaving out the information banner height
 * and the palette width; the setter resizes the window, while CanDoZoom only checks.
 */
using System.Windows;
using WeldaTix.ViewModel.Releve.ImagesViewModel;


using WeldaTix.View.ReleveView;
using WeldaTix.Model.Streaming;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using WeldaTix.Model.Images;
using Point = System.Windows.Point;

namespace WeldaTix.ViewModel.Releve.StreamingViewModel
{
    internal class StreamingPlayerModelViewModel : MdiChildViewModel
    {
        private StreamingClient _streamingIR;
        private MainViewModel _mainViewModel;
        private StreamingPlayerView _player;
        private bool _isFichierIR = false;
        protected double _height100PerDisplay;
        protected double _width100PerDisplay;
        protected double _zoomCoef = 100;
        private string[] _extensions = new string[1] { ".vid" };
        private double _zoomCoefMax = 300;
        private double _zoomCoefMin = 75;
        private ObservableCollection<ZoomString> _listZoom;

        public StreamingClient StreamingIRModel => _streamingIR;

        public MainViewModel MainViewModel => _mainViewModel;

        public StreamingPlayerView Player { get => _player; }

        public bool CanPlaceVernier => false;

        /// <summary>
        /// A point can be placed only while the client holds fewer than two shapes in Formes.
        /// </summary>
        public bool CanPlacePoint => _streamingIR.Formes.Count < 2;

        public bool IsFichierIR { get => _isFichierIR; set { _isFichierIR = value; OnPropertyChanged(nameof(IsFichierIR)); } }

        public bool IsNotStreaming => false;

        public string[] Extensions => _extensions;

        public double Height100PerDisplay { get => _height100PerDisplay; }
        public double Width100PerDisplay { get => _width100PerDisplay; }

        public virtual double ZoomCoef
        {
            get { return _zoomCoef; }
            set
            {
                // When there is no MdiChild or the value is not positive, the value is not stored,
                // but the change notification is still raised.
                if (MdiChild != null && value > 0)
                {
                    _zoomCoef = value;
                    // The banner height is left out before scaling. For example, a 100% height of
                    // 180 with a 30 banner at 150% gives 1.5 * 150 = 225, and the caption height
                    // is added when it is assigned.
                    double newHeight = (_zoomCoef * (_height100PerDisplay - RecupererTailleControl()) / 100);
                    double newWidth = (_zoomCoef * (_width100PerDisplay - RecupererTaillePalette()) / 100);
                    // Both scaled dimensions must exceed the minimum size less the banner or
                    // palette; otherwise the window is clamped to its minimum.
                    if (MdiChild.MinHeight - RecupererTailleControl() < newHeight && MdiChild.MinWidth - RecupererTaillePalette() < newWidth)
                    {
                        MdiChild.Height = newHeight + SystemParameters.CaptionHeight;
                        MdiChild.Width = newWidth;
                    }
                    else
                    {
                        MdiChild.Height = MdiChild.MinHeight + SystemParameters.CaptionHeight;
                        MdiChild.Width = MdiChild.MinWidth;
                        // The coefficient is recomputed from the clamped height against the full
                        // 100% height. For example, MinHeight 80 over 180 gives about 44.4.
                        _zoomCoef = MdiChild.MinHeight / _height100PerDisplay * 100;
                    }
                }
                OnPropertyChanged(nameof(ZoomCoef));
            }
        }
        public double ZoomCoefMax { get => _zoomCoefMax; set => _zoomCoefMax = value; }
        public double ZoomCoefMin { get => _zoomCoefMin; set => _zoomCoefMin = value; }
        public ObservableCollection<ZoomString> ListZoom { get => _listZoom; set { _listZoom = value; OnPropertyChanged(nameof(ListZoom)); } }

        public string Nom { get => _streamingIR.Nom; set { _streamingIR.Nom = value; OnPropertyChanged(nameof(Nom)); } }

        public InformationsCampagne InformationsDeCampagne => _streamingIR.InformationsDeCampagne;

        public StreamingPlayerModelViewModel(StreamingClient streamingIR, StreamingPlayerView player, MainViewModel mainVM)
        {
            Type = _VIDEOSTREAMING;
            this._streamingIR = streamingIR;
            this._mainViewModel = mainVM;
            this._player = player;
            this.ListZoom = new ObservableCollection<ZoomString>();
        }

        public virtual void SetHeightWidth100Percent(double height, double width)
        {
            _height100PerDisplay = height;
            _width100PerDisplay = width;
            // The field is set directly because the setter below stores nothing when MdiChild is
            // null, so the coefficient still resets to 100.
            _zoomCoef = 100;
            ZoomCoef = 100;
        }

        /// <summary>
        /// Returns the information banner's actual height, or 0 when the content is not a
        /// StreamingPlayerView or the lookup throws, for example when MdiChild is null.
        /// </summary>
        private double RecupererTailleControl()
        {
            try
            {
                if (MdiChild.Content is StreamingPlayerView VueIR)
                {
                    return VueIR.BandeauStreamingInformations.ActualHeight;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the palette's actual width, with the same fallback to 0 as the banner lookup.
        /// </summary>
        private double RecupererTaillePalette()
        {
            try
            {
                if (MdiChild.Content is StreamingPlayerView VueIR)
                {
                    return VueIR.ZonePalette.ActualWidth;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Repeats the setter's size test without resizing anything. Values above ZoomCoefMax are
        /// rejected, but ZoomCoefMin is not checked here.
        /// </summary>
        public virtual bool CanDoZoom(double zoom)
        {
            if (MdiChild != null)
            {
                if (zoom > ZoomCoefMax)
                {
                    return false;
                }
                double newHeight = (zoom * (_height100PerDisplay - RecupererTailleControl()) / 100);
                double newWidth = (zoom * (_width100PerDisplay - RecupererTaillePalette()) / 100);
                if (MdiChild.MinHeight - RecupererTailleControl() < newHeight && MdiChild.MinWidth - RecupererTaillePalette() < newWidth)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static void ConfigureMdiChildImageModel(ref UIElement contenuMdiChild, StreamingPlayerModelViewModel streamingModelVM, out double heightMdiChild, out double widthMdiChild, out double minheightMdiChild, out double minwidthMdiChild)
        {
            Image image = new Image();
            image.Stretch = Stretch.Fill;
            // The default width of 240 gives a 4:3 window: 240 / 320 * 240 = 180 high, with an 80
            // by 80 minimum.
            double width = 240;
            contenuMdiChild = image;
            minheightMdiChild = 80;
            minwidthMdiChild = 80;
            widthMdiChild = width;
            heightMdiChild = (width / 320 * 240);
            streamingModelVM.ZoomCoefMax = 300;
            // This sets the minimum to 50, replacing the field's initial value of 75.
            streamingModelVM.ZoomCoefMin = 50;
            double pas = 25;
            // With a max of 300, a min of 50 and a step of 25, this gives (300 - 50) / 25 + 1 = 11
            // entries, from "50%" to "300%".
            int nombreZoom = (int)((streamingModelVM.ZoomCoefMax - streamingModelVM.ZoomCoefMin) / pas) + 1;

            for (int j = 0; j < nombreZoom; j++)
            {
                int chiffre = (int)(streamingModelVM.ZoomCoefMin + pas * j);
                ZoomString zoom = default(ZoomString);
                zoom.zoomString = chiffre.ToString() + '%';
                streamingModelVM.ListZoom.Add(zoom);
            }
            // This runs last, so the 100% reference uses the sizes computed above.
            streamingModelVM.SetHeightWidth100Percent(heightMdiChild, widthMdiChild);
        }
    }
}
