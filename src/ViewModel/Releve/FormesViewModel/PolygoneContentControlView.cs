using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    ///  Classe permettant de stocker la vue associée à un polygone 
    /// Le content control permet elle de stocker les thumbs associés aux points 
    /// </summary>
    internal class PolygoneContentControlView : FormeContentControlView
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
        /// Not created by the constructor; it stays null until it is assigned through Polyligne.
        /// </summary>
        private Polyline polyligne;
        /// <summary>
        /// Thumb de déplacement de la forme entière
        /// </summary>
        public MoveThumbPolygone MoveControl;
        /// <summary>
        /// Liste des Thumbs associés aux points du polygones
        /// </summary>
        public List<ResizeThumbPolygone> ListePointControl = new List<ResizeThumbPolygone>();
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
        /// Polyligne "view"
        /// </summary>
        public Polyline Polyligne
        {
            get { return polyligne; }
            set { polyligne = value; }
        }
        #endregion

        #region Constructeur
        /// <summary>
        /// Construit le canvas content et le nom
        /// </summary>
        public PolygoneContentControlView()
        {
            canvasForme = new Canvas();
            nomForme = new TextBlock();
        }
        #endregion
    }
}
