using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// View of a video polyline: line, name, move thumb and one resize handle per point.
    /// </summary>
    class PolyligneVideoContentControlView : FormeContentControlView
    {
        //region attributs

        /// <summary>
        ///  TextBlock qui accueille le nom de la forme pour la nommer
        /// </summary> 
        protected TextBlock nomForme;

        
        private Canvas canvasForme;
        private Polyline polyligneCreation;
        public MoveThumbPolylineVideo MoveControl;
        #region Prop

        /// <summary>
        /// Text forme
        /// </summary>
        public TextBlock NomForme
        {
            get { return nomForme; }
            set { nomForme = value; }
        }

        /// <summary>
        /// Texte forme
        /// </summary>
        public Canvas CanvasForme
        {
            get { return canvasForme; }
            set { canvasForme = value; }
        }

        /// <summary>
        /// Polyligne constitutif du polygone exterieur
        /// </summary>
        public Polyline PolyligneCreation
        {
            get { return polyligneCreation; }
            set { polyligneCreation = value; }
        }

        #endregion Prop

        /// <summary>
        /// Same order as PolylinePoints. MoveThumbPolylineVideo indexes both with the same i, so
        /// the counts must match.
        /// </summary>
        public List<ResizeThumbPolylineVideo> ListePointControl = new List<ResizeThumbPolylineVideo>();

        /// <summary>
        /// PolyligneCreation and MoveControl start null.
        /// </summary>
        public PolyligneVideoContentControlView()
        {
            this.canvasForme = new System.Windows.Controls.Canvas();
            this.nomForme = new System.Windows.Controls.TextBlock();
        }
    }
}
