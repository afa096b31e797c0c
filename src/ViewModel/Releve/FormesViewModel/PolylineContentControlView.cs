using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    ///  Classe permettant de stocker la vue associée à un polyligne 
    /// Le content control permet elle de stocker les thumbs associés aux points 
    /// </summary>
    internal class PolylineContentControlView : FormeContentControlView
    {
        #region Attributs
        /// <summary>
        /// Nom de la forme
        /// </summary>
        protected TextBlock nomForme;
        /// <summary>
        /// Canvas contenant la forme
        /// </summary>
        private Canvas canvasForme;
        /// <summary>
        /// Not created by the constructor; it stays null until it is assigned through
        /// PolyligneCreation.
        /// </summary>
        private Polyline polyligneCreation;
        /// <summary>
        /// Thumb de déplacement de la forme entière
        /// </summary>
        public MoveThumbPolyline MoveControl;
        /// <summary>
        /// Liste des Thumbs associés aux points du polyligne
        /// </summary>
        public List<ResizeThumbPolyline> ListePointControl = new List<ResizeThumbPolyline>();
        #endregion

        #region Accesseur/Mutateur
        /// <summary>
        /// Nom de la forme
        /// </summary>
        public TextBlock NomForme
        {
            get { return nomForme; }
            set { nomForme = value; }
        }
        /// <summary>
        /// Canvas contenant la forme
        /// </summary>
        public Canvas CanvasForme
        {
            get { return canvasForme; }
            set { canvasForme = value; }
        }
        /// <summary>
        /// Poyligne "Créé"
        /// </summary>
        public Polyline PolyligneCreation
        {
            get { return polyligneCreation; }
            set { polyligneCreation = value; }
        }
        #endregion

        #region Constructeur
        /// <summary>
        /// Construit le canvas content et le nom
        /// </summary>
        public PolylineContentControlView()
        {
            canvasForme = new Canvas();
            nomForme = new TextBlock();
        }
        #endregion
    }
}
