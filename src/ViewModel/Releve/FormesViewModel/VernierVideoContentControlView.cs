/*
 * Holds a video vernier's move thumb and its canvas; the constructor creates the canvas, while the
 * thumb stays null until assigned.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class VernierVideoContentControlView : FormeContentControlView
    {
        #region Attributs
        public MoveThumbVernierVideo VernierControl;
        public Canvas CanvasVernier;
        #endregion

        #region Constructeur
        public VernierVideoContentControlView()
        {
            CanvasVernier = new Canvas();
        }
        #endregion
    }
}
