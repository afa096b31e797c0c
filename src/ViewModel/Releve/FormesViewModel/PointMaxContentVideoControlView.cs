/*
 * Content control taking its style from the application resource keyed by its own type, looked up
 * once at construction.
 */
using System.Windows;
using System.Windows.Controls;


namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    class PointMaxContentVideoControlView : ContentControl
    {
        public PointMaxContentVideoControlView()
        {
            this.Style = Application.Current.Resources[typeof(PointMaxContentVideoControlView)] as System.Windows.Style;
        }
    }
}
