/*
 * Code-behind for a WPF user control that holds no logic of its own beyond loading its XAML
 * layout.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using WeldaTix.Model;
using WeldaTix.View.ReleveView.OutilsView;
using WeldaTix.ViewModel;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Logique d'interaction pour FenetreReleveView.xaml
    /// </summary>
    public partial class FenetreReleveView : UserControl
    {
        public FenetreReleveView()
        {
            // Loads the XAML markup and builds the element tree, so named elements exist only
            // after this call.
            InitializeComponent();
        }

    }
}
