/*
 * Keeps a marker on the segment P1–P2 of a polyline and stores its position as a percentage in a
 * VernierModel. The constructor builds an image view bound to this object and computes the
 * percentage from the marker point. CreateFormeDown corrects a clicked point with P1 and P2, then
 * adds a hand-cursor thumb, sized from the shown image or video frame, to the line canvas. The
 * image branch is checked first, so the video branch runs only when ImageIR is null. Setting
 * Pourcentage also asks the polyline view model to refresh.
 */
using WeldaTix.Model;
using WeldaTix.Model.Formes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class VernierViewModel : ViewModelBase
    {
        #region Variables
        public Point P1;
        public Point P2;
        public Point CoordoneVernier;
        VernierContentControlView vernierVue;
        public VernierVideoContentControlView VernierVueVideo;
        public Canvas CanvasLigne;
        public PolylineViewModel PolyligneViewModel { get; set; }

        #endregion

        #region Getter/Setter
        public VernierContentControlView VernierVue 
        { 
            get 
            { 
                return vernierVue; 
            } 
            set 
            { 
                vernierVue = value; 
                OnPropertyChanged("VernierVue");
            } 
        }


        /// <summary>
        /// The setter calls back into PolyligneViewModel, so that property must be set before any
        /// assignment, including the one made by CalculPourcentage in the constructor.
        /// </summary>
        public double Pourcentage
        {
            get { return vernierModel.Pourcentage; }
            set
            {
                vernierModel.Pourcentage= value;
                OnPropertyChanged("Pourcentage");
                PolyligneViewModel.OnCollectionChangedVernier(null, null);
            }
        }

        public VernierModel VernierModel
        {
            get
            {
                return vernierModel;
            }
            set
            {
                vernierModel = value;
                OnPropertyChanged("VernierModel");
            }
        }
        /// <summary>
        /// This is created by the field initializer, which runs before the constructor body, so
        /// Pourcentage can be read and written from the start.
        /// </summary>
        private VernierModel vernierModel = new VernierModel(0.0);
        #endregion

        #region Constructeur
        public VernierViewModel(Point pointVernier, Point p1, Point p2,Canvas canvasLigne, PolylineViewModel polyligneViewModel)
        {
            // This is assigned first because CalculPourcentage, at the end of the constructor,
            // goes through the Pourcentage setter, which uses this object.
            PolyligneViewModel = polyligneViewModel;
            CoordoneVernier = pointVernier;
            CanvasLigne = canvasLigne;
            P1 = p1;
            P2 = p2;
            VernierVue = new VernierContentControlView();
            VernierVue.DataContext = this;
            CalculPourcentage();
        }
        #endregion
        
        
        #region Methodes
        /// <summary>
        /// The thumb and its style are built here, not in the constructor. Nothing is added when
        /// neither ImageIR nor VideoIRVM is set.
        /// </summary>
        public void CreateFormeDown(Point p)
        {
            if (PolyligneViewModel.ImageIR != null)
            {
                CoordoneVernier = Mesures.CorrectionVernier(P1, P2, p);

                VernierVue.VernierControl = new MoveThumbVernier();
                VernierVue.VernierControl.DataContext = this;

                Style style2 = (System.Windows.Application.Current.TryFindResource(typeof(MoveThumbVernier)) as Style);
                if (style2 != null)
                {
                    // The offset scales the resource value by the smaller side of the preview over
                    // 200. With a value of 10 and a 640×480 preview it is 10×480/200 = 24, so the
                    // thumb's top-left corner is 24 units left of and above the corrected point.
                    // The resource must be stored as a double for the cast to work.
                    double valeur = (double)Application.Current.Resources["HauteurLargeurVernier"] * Math.Min(PolyligneViewModel.ImageIR.ApercuImage.Width, PolyligneViewModel.ImageIR.ApercuImage.Height) / 200;
                    VernierVue.VernierControl.Style = style2;
                    VernierVue.VernierControl.Cursor = Cursors.Hand;
                    Canvas.SetLeft(VernierVue.VernierControl, (CoordoneVernier.X - valeur));
                    Canvas.SetTop(VernierVue.VernierControl, (CoordoneVernier.Y - valeur));
                    Panel.SetZIndex(VernierVue.VernierControl, PolyligneViewModel.ImageIR.FormeCanvasViewModel.Zindexmax);
                    VernierVue.CanvasVernier.Children.Add(VernierVue.VernierControl);
                }
                // This runs even when no style is found, so the view can go on the canvas without
                // a thumb.
                VernierVue.Content = VernierVue.CanvasVernier;
                Canvas.SetLeft(VernierVue, 0);
                Canvas.SetTop(VernierVue, 0);
                Panel.SetZIndex(VernierVue, PolyligneViewModel.ImageIR.FormeCanvasViewModel.Zindexmax);
                // VernierVue is created only once, in the constructor. WPF will not add an element
                // that already has a parent panel, so this branch expects the view not to be in
                // one yet.
                CanvasLigne.Children.Add(VernierVue);
            }
            else if (PolyligneViewModel.VideoIRVM != null)
            {
                CoordoneVernier = Mesures.CorrectionVernier(P1, P2, p);

                // The video view is created on each call and bound to this object here, unlike the
                // image view.
                VernierVueVideo = new VernierVideoContentControlView();
                VernierVueVideo.DataContext = this;
                VernierVueVideo.VernierControl = new MoveThumbVernierVideo();
                VernierVueVideo.VernierControl.DataContext = this;

                Style style2 = (System.Windows.Application.Current.TryFindResource(typeof(MoveThumbVernierVideo)) as Style);
                if (style2 != null)
                {
                    double valeur = (double)Application.Current.Resources["HauteurLargeurVernier"] * Math.Min(PolyligneViewModel.VideoIRVM.VideoIR.ImagesVideoIR.Width, PolyligneViewModel.VideoIRVM.VideoIR.ImagesVideoIR.Height) / 200;
                    VernierVueVideo.VernierControl.Style = style2;
                    VernierVueVideo.VernierControl.Cursor = Cursors.Hand;
                    Canvas.SetLeft(VernierVueVideo.VernierControl, (CoordoneVernier.X - valeur));
                    Canvas.SetTop(VernierVueVideo.VernierControl, (CoordoneVernier.Y - valeur));
                    Panel.SetZIndex(VernierVueVideo.VernierControl, PolyligneViewModel.VideoIRVM.FormeCanvasViewModel.Zindexmax);
                    VernierVueVideo.CanvasVernier.Children.Add(VernierVueVideo.VernierControl);
                }
                VernierVueVideo.Content = VernierVueVideo.CanvasVernier;
                Canvas.SetLeft(VernierVueVideo, 0);
                Canvas.SetTop(VernierVueVideo, 0);
                Panel.SetZIndex(VernierVueVideo, PolyligneViewModel.VideoIRVM.FormeCanvasViewModel.Zindexmax);
                CanvasLigne.Children.Add(VernierVueVideo);
            }
        }
        public void CalculPourcentage()
        {
            // This goes through the Pourcentage setter, so bindings are notified and the polyline
            // refresh runs.
            Pourcentage = Mesures.GetPourcentageVernierByPoint(P1, P2, CoordoneVernier);
        }

        #endregion
    }
}
