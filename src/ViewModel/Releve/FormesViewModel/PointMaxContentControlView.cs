/*
 * Creates a content control that takes its style from the application resource keyed by its own
 * type.
 */
using System.Windows;
using System.Windows.Controls;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{
    internal class PointMaxContentControlView : ContentControl
    {
        public PointMaxContentControlView()
        {
            Style = Application.Current.Resources[typeof(PointMaxContentControlView)] as Style;
        }
    }
}
