using System.Windows;

namespace WeldaTix.View.ReleveView.OutilsView
{
    /// <summary>
    /// Palette range of an IR image: bounds, automatic bounds and the temperature histogram.
    /// </summary>
    public partial class FenetreAjustementView : Window
    {
        public FenetreAjustementView()
        {
            InitializeComponent();
        }
    }
}
