using WeldaTix.ViewModel.HistoriqueActions;
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// View of a point on the streaming display: a canvas, a name label and its move thumb.
    /// </summary>
    class PointStreamingContentControlView : FormeContentControlView
    {
        //region attributs

        /// <summary>
        ///  TextBlock qui accueille le nom de la forme pour la nommer
        /// </summary> 
        protected TextBlock nomForme;

        /// <summary>
        /// Created in the constructor; can be replaced through the property.
        /// </summary>
        private Canvas canvasForme;
        public MoveThumbPointStreaming PointContentControl;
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
        /// Canvas and label are created here so they are never null before being used.
        /// PointContentControl starts null.
        /// </summary>
        public PointStreamingContentControlView()
        {
            this.canvasForme = new System.Windows.Controls.Canvas();
            this.nomForme = new System.Windows.Controls.TextBlock();
        }
    }
}
