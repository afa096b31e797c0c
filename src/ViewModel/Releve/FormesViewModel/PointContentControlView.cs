using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    ///  Classe permettant de stocker une vue de la forme associée au point le tout dans un Content control
    /// </summary>
    internal class PointContentControlView : FormeContentControlView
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
        /// ContentControl du point déplacé 
        /// </summary>
        public MoveThumbPoint PointContentControl;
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
        #endregion

        #region Constructeur
        /// <summary>
        /// Construit le canvas content et le nom
        /// </summary>
        public PointContentControlView()
        {
            canvasForme = new Canvas();
            nomForme = new TextBlock();
        }
        #endregion
    }
}
