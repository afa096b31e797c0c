/*
 * Code-behind for a WPF user control whose only behaviour is loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Infralution.Localization.Wpf;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Logique d'interaction pour InfoCampagneReleveView.xaml
    /// </summary>
    public partial class InfoCampagneReleveView : UserControl
    {
        public InfoCampagneReleveView()
        {
            // Builds the control's visual tree from its XAML markup.
            InitializeComponent();

        }
    }
}
