using System.Windows;

namespace WeldaTix.View.ReleveView.OutilsView
{
    /// <summary>
    /// Isotherm band of an IR image or video: bounds, opacity and colour (ColorPicker).
    /// </summary>
    public partial class FenetreIsothermeView : Window
    {
        public FenetreIsothermeView()
        {
            InitializeComponent();
        }
    }
}
