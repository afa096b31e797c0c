using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// View of a point on a video: a canvas, a name label and its move thumb.
    /// </summary>
    class PointVideoContentControlView : FormeContentControlView
    {
        //region attributs

        /// <summary>
        ///  TextBlock qui accueille le nom de la forme pour la nommer
        /// </summary> 
        protected TextBlock nomForme;

        private Canvas canvasForme;
        public MoveThumbPointVideo PointContentControl;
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
        #endregion Prop

        /// <summary>
        /// Canvas and label are created here; PointContentControl stays null until it is set.
        /// </summary>
        public PointVideoContentControlView()
        {
            this.canvasForme = new System.Windows.Controls.Canvas();
            this.nomForme = new System.Windows.Controls.TextBlock();
        }
    }
}
