/*
 * Exposes an ellipse's size and top-left corner from its EllipseModel to the view, and builds its
 * on-screen control on either an infrared image canvas or a video canvas. Each setter writes the
 * model, raises its own change notice, recomputes covered points and, when ImageIR is set, raises
 * the temperature notices and flags the image's shape screenshot for refresh. Constructors name a
 * new or unnamed ellipse from the owner's NbEllipse counter, and CreerVisuel or CreerVisuelVideo
 * adds a control bound to this instance.
 */
using System.Windows;
using System.Windows.Controls;
using WeldaTix.Model.Formes;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class EllipseViewModel : SurfaceViewModel
    {
        // modif pour acces vers le modele :

        // propriétés de l'ellipse                                
        public double EllipseWidth
        {
            // Reads straight from the model, so formeModel must hold an EllipseModel or the cast
            // throws InvalidCastException.
            get { return ((EllipseModel)formeModel).EllipseWidth; }
            set
            {
                ((EllipseModel)formeModel).EllipseWidth = value;
                OnPropertyChanged("EllipseWidth");
               
                // Points are recomputed after the model write so that CalculPoints, raised next,
                // reflects the new width.
                CalculPointsRecouvert();
                OnPropertyChanged("CalculPoints");
                // When ImageIR is null only the geometry notices are raised, and the temperature
                // values and screenshot flag are left untouched.
                if (ImageIR != null)
                {                    
                    OnPropertyChanged("TempMin");
                    OnPropertyChanged("TempMax");
                    OnPropertyChanged("TempMoy");
                    ImageIR.ScreenshotImageFormesRefresh = true;                    
                }
            }
        }

        public double EllipseHeight
        {
            get { return ((EllipseModel)formeModel).EllipseHeight; }
            set
            {
                ((EllipseModel)formeModel).EllipseHeight = value;
                OnPropertyChanged("EllipseHeight");               
                // Same order as EllipseWidth: model write, own notice, point recalculation, then
                // temperature notices only with an image.
                CalculPointsRecouvert();
                OnPropertyChanged("CalculPoints");
                if (ImageIR != null)
                {
                    OnPropertyChanged("TempMin");
                    OnPropertyChanged("TempMax");
                    OnPropertyChanged("TempMoy");
                    ImageIR.ScreenshotImageFormesRefresh = true;
                }
            }
        }

        public Point EllipsePointTopLeft
        {
            get { return ((EllipseModel)formeModel).EllipsePointTopLeft; }
            set
            {
                ((EllipseModel)formeModel).EllipsePointTopLeft = value;
                OnPropertyChanged("EllipsePointTopLeft");               
                // Moving the corner changes the covered area just as a resize does, so the same
                // recalculation and refresh follow.
                CalculPointsRecouvert();
                OnPropertyChanged("CalculPoints");
                if (ImageIR != null)
                {
                    OnPropertyChanged("TempMin");
                    OnPropertyChanged("TempMax");
                    OnPropertyChanged("TempMoy");
                    ImageIR.ScreenshotImageFormesRefresh = true;
                }
            }
        }


        // fin de modif

        public EllipseViewModel(ImageIRViewModel imageIR, FormeModel forme = null) : base((forme == null) ? new EllipseModel() : forme, imageIR, (forme != null))
        {
            // A name is generated for a fresh ellipse and also when a supplied model has a null or
            // empty Nom, while an existing name is kept; with NbEllipse at 3 the name is E3 and
            // the counter becomes 4.
            if ((forme == null) || (this.Nom == null) || (this.Nom.Length == 0))
            {
                this.Nom = "E" + imageIR.NbEllipse++;
            }
            
            urlIcon = @"pack://application:,,,/CamReport;component/Ressources/Icones/Ellipse.png";
        }

        public EllipseViewModel(VideoIRViewModel videoIR, FormeModel forme = null) : base((forme == null) ? new EllipseModel() : forme, videoIR, (forme != null))
        {
            // Same naming rule as the image constructor, drawing on the video owner's NbEllipse
            // counter instead.
            if ((forme == null) || (this.Nom == null) || (this.Nom.Length == 0))
            {
                this.Nom = "E" + videoIR.NbEllipse++;
            }

            urlIcon = @"pack://application:,,,/CamReport;component/Ressources/Icones/Ellipse.png";
        }

        /// <summary>
        /// creation du visuel de l'ellipse
        /// </summary>
        public override void CreerVisuel()
        {
            // The control gets this instance as DataContext and joins the image's shape canvas
            // before it is positioned and stacked at Zindexmax.
            FormeVue = new SurfaceContentControlView();
            FormeVue.DataContext = this;
            imageIR.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            // Size is read from the model before CreerBindingEtStyleEllipse runs and applied to
            // the control after it.
            double h = ((EllipseModel)FormeModel).EllipseHeight;
            double w = ((EllipseModel)FormeModel).EllipseWidth;
            Canvas.SetLeft(FormeVue, ((EllipseModel)FormeModel).EllipsePointTopLeft.X);
            Canvas.SetTop(FormeVue, ((EllipseModel)FormeModel).EllipsePointTopLeft.Y);
            Canvas.SetZIndex(FormeVue, ImageIR.FormeCanvasViewModel.Zindexmax);
            CreerBindingEtStyleEllipse();
            FormeVue.Height = h;
            FormeVue.Width = w;

        }
        public override void CreerVisuelVideo()
        {
            // Video variant with the same steps, on VideoIRVM's canvas using
            // SurfaceVideoContentControlView.
            FormeVue = new SurfaceVideoContentControlView();
            FormeVue.DataContext = this;
            VideoIRVM.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            double h = ((EllipseModel)FormeModel).EllipseHeight;
            double w = ((EllipseModel)FormeModel).EllipseWidth;
            Canvas.SetLeft(FormeVue, ((EllipseModel)FormeModel).EllipsePointTopLeft.X);
            Canvas.SetTop(FormeVue, ((EllipseModel)FormeModel).EllipsePointTopLeft.Y);
            Canvas.SetZIndex(FormeVue, VideoIRVM.FormeCanvasViewModel.Zindexmax);
            CreerBindingEtStyleEllipse();
            FormeVue.Height = h;
            FormeVue.Width = w;
        }
    }
}
