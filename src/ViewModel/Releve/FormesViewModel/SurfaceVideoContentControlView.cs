/*
 * Turns mouse hit-testing of the move thumb on or off, once an applied template holds a Grid named
 * grilleSurface and a MoveThumbSurfaceVideo named PART_MoveThumb.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class SurfaceVideoContentControlView : FormeContentControlView
    {
        public void MoveThumbHitTestVisible(bool visible)
        {
            if (this.Template != null)
            {
                if (this.Template.FindName("grilleSurface", this) is Grid)
                {
                    if (this.Template.FindName("PART_MoveThumb", this) is MoveThumbSurfaceVideo moveThumb)
                    {
                        moveThumb.IsHitTestVisible = visible;
                    }
                }
            }
        }
    }
}
