/*
 * Binds a rectangle's width, height and top-left corner from its RectangleModel to the view and
 * draws the shape on an infrared image canvas or a video canvas. Setters update the model, notify,
 * recompute covered points and, only when ImageIR is set, raise temperature notices and mark the
 * image's shape screenshot for redraw. A new or unnamed rectangle takes its name from the owner's
 * NbRectangle counter, and both visual builders add a bound control, then call
 * DoGenererGraphique(true) when the model's GrapheAssocieOuvert flag is set.
 */
using System.Windows;
using System.Windows.Controls;
using WeldaTix.Model.Formes;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class RectangleViewModel : SurfaceViewModel
    {
        // modif pour acces vers le modele :

        // propriétés de rectangle                                
        public double RectangleWidth
        {
            // The cast requires formeModel to be a RectangleModel, which the constructors create
            // when no model is passed; any other model type passed in makes this throw.
            get { return ((RectangleModel)formeModel).RectangleWidth; }
            set
            {
                ((RectangleModel)formeModel).RectangleWidth = value;
                OnPropertyChanged("RectangleWidth");               
                // Recalculation must follow the model write, otherwise CalculPoints would be
                // announced with the old width.
                CalculPointsRecouvert();
                OnPropertyChanged("CalculPoints"); 
                // The temperatures and screenshot refresh depend on the image owner, so they are
                // skipped when ImageIR is null.
                if (ImageIR != null)
                {                    
                    OnPropertyChanged("TempMin");
                    OnPropertyChanged("TempMax");
                    OnPropertyChanged("TempMoy");
                    ImageIR.ScreenshotImageFormesRefresh = true;                    
                }
            }
        }

        public double RectangleHeight
        {
            get { return ((RectangleModel)formeModel).RectangleHeight; }
            set
            {
                ((RectangleModel)formeModel).RectangleHeight = value;
                OnPropertyChanged("RectangleHeight");               
                // Height changes alter the covered area, so the same recalculation and notices as
                // RectangleWidth follow.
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

        public Point RectanglePointTopLeft
        {
            get { return ((RectangleModel)formeModel).RectanglePointTopLeft; }
            set
            {
                ((RectangleModel)formeModel).RectanglePointTopLeft = value;
                OnPropertyChanged("RectanglePointTopLeft");  
                // Moving the corner shifts which points are covered, hence the recalculation even
                // though the size is unchanged.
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
        public RectangleViewModel(ImageIRViewModel imageIR, FormeModel forme = null) : base((forme == null) ? new RectangleModel() : forme, imageIR, (forme != null))
        {
            // Only missing names are generated: when forme is null or Nom is null or empty, Nom
            // becomes R plus the current NbRectangle, which is then incremented, so NbRectangle 0
            // gives R0 and leaves 1.
            if ((forme == null) || (this.Nom==null) || (this.Nom.Length==0))
            {               
                this.Nom = "R" + imageIR.NbRectangle++;
            }
            
            urlIcon = @"pack://application:,,,/CamReport;component/Ressources/Icones/Rectangle.png";
        }

        /// <summary>
        /// Video-owner version: the base receives videoIR and the same flag, forme != null, telling
        /// it whether a model was supplied.
        /// </summary>
        public RectangleViewModel(VideoIRViewModel videoIR, FormeModel forme = null) : base((forme == null) ? new RectangleModel() : forme, videoIR, (forme != null))
        {
            if ((forme == null) || (this.Nom == null) || (this.Nom.Length == 0))
            {
                this.Nom = "R" + videoIR.NbRectangle++;
            }

            urlIcon = @"pack://application:,,,/CamReport;component/Ressources/Icones/Rectangle.png";
        }

        /// <summary>
        /// creation du visuel du rectangle
        /// </summary>
        public override void CreerVisuel()
        {
            // The control is created, bound to this instance and added to the image's shape canvas
            // before it is positioned.
            FormeVue = new SurfaceContentControlView(); 
            FormeVue.DataContext = this;   
            imageIR.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);      
            double h = ((RectangleModel)FormeModel).RectangleHeight;
            double w = ((RectangleModel)FormeModel).RectangleWidth;
            Canvas.SetLeft(FormeVue, ((RectangleModel)FormeModel).RectanglePointTopLeft.X);
            Canvas.SetTop(FormeVue, ((RectangleModel)FormeModel).RectanglePointTopLeft.Y);  
            // Zindexmax from the canvas view model sets the stacking order of the new control
            // among the canvas children.
            Canvas.SetZIndex(FormeVue, ImageIR.FormeCanvasViewModel.Zindexmax);
            CreerBindingEtStyleRectangle();
            // Height and width were read from the model before CreerBindingEtStyleRectangle and
            // are applied only after it.
            FormeVue.Height = h;
            FormeVue.Width = w;
            // DoGenererGraphique(true) runs only once the control exists and is sized.
            if (formeModel.GrapheAssocieOuvert) // si l'objet doit ouvrir un graphique
            {
                this.DoGenererGraphique(true);
            }
        }
        public override void CreerVisuelVideo()
        {
            // Video counterpart of CreerVisuel, using SurfaceVideoContentControlView on
            // VideoIRVM's canvas, including the graph step.
            FormeVue = new SurfaceVideoContentControlView();
            FormeVue.DataContext = this;
            VideoIRVM.FormeCanvasViewModel.FormeCanvas.Children.Add(FormeVue);
            double h = ((RectangleModel)FormeModel).RectangleHeight;
            double w = ((RectangleModel)FormeModel).RectangleWidth;
            Canvas.SetLeft(FormeVue, ((RectangleModel)FormeModel).RectanglePointTopLeft.X);
            Canvas.SetTop(FormeVue, ((RectangleModel)FormeModel).RectanglePointTopLeft.Y);
            Canvas.SetZIndex(FormeVue, VideoIRVM.FormeCanvasViewModel.Zindexmax);
            CreerBindingEtStyleRectangle();
            FormeVue.Height = h;
            FormeVue.Width = w;
            if (formeModel.GrapheAssocieOuvert) // si l'objet doit ouvrir un graphique
            {
                this.DoGenererGraphique(true);
            }
        }
    }
}
