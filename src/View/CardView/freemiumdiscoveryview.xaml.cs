/*
 * Code-behind for the freemium discovery view, with no logic beyond building its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace WeldaTix.View.CardView
{
    /// <summary>
    /// Logique d'interaction pour FreemiumDiscoveryView.xaml
    /// </summary>
    public partial class FreemiumDiscoveryView : UserControl
    {
        public FreemiumDiscoveryView()
        {
            InitializeComponent();
        }
    }
}
