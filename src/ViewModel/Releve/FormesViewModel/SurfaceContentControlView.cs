using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    /// <summary>
    /// Class concrète controlView , fait le lien entre la graphie de l'ellipse fenêtre
    /// .Height/.Width et le content associé
    /// </summary>
    internal class SurfaceContentControlView : FormeContentControlView
    {
        #region Fonctions à modifier pour réagir avec les sous objets 
        /// <summary>
        /// Active ou désactive le HitTestVisible du thumb move
        /// </summary>
        public void MoveThumbHitTestVisible(bool visible)
        {
            if (this.Template != null)
            {
                if (this.Template.FindName("grilleSurface", this) is Grid)
                {
                    // The switch only takes effect if the template contains "grilleSurface" and a
                    // "PART_MoveThumb" of this type; otherwise nothing changes.
                    if (this.Template.FindName("PART_MoveThumb", this) is MoveThumbSurface moveThumb)
                    {
                        moveThumb.IsHitTestVisible = visible;
                    }
                }
            }
        }
        #endregion
    }
}
