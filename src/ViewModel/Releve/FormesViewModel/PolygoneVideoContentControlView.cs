using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// View of a video polygon: outline, name, move thumb and one resize handle per vertex.
    /// </summary>
    class PolygoneVideoContentControlView : FormeContentControlView
    {
        //region attributs

        /// <summary>
        ///  TextBlock qui accueille le nom de la forme pour la nommer
        /// </summary> 
        protected TextBlock nomForme;
        private Canvas canvasForme;
        private Polyline polyligne;
        public MoveThumbPolygoneVideo MoveControl;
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
        public Polyline Polyligne
        {
            get { return polyligne; }
            set { polyligne = value; }
        }

        #endregion Prop

        /// <summary>
        /// One handle per vertex, in the same order as the points. Code that moves a vertex indexes
        /// both lists the same way.
        /// </summary>
        public List<ResizeThumbPolygoneVideo> ListePointControl = new List<ResizeThumbPolygoneVideo>();

        /// <summary>
        /// The polyline and MoveControl start null; only the canvas and the label are created here.
        /// </summary>
        public PolygoneVideoContentControlView()
        {
            this.canvasForme = new System.Windows.Controls.Canvas();
            this.nomForme = new System.Windows.Controls.TextBlock();
        }
    }
}
