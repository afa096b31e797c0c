/*
 * Code-behind for a WPF window, rather than a user control, whose constructor only loads the
 * window's XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using WeldaTix.ViewModel;
using WeldaTix.Model;
using Microsoft.Win32;

namespace WeldaTix.View.ReleveView.OutilsView
{
    /// <summary>
    /// Logique d'interaction pour FenetreAjustementVideoView.xaml
    /// </summary>
    public partial class FenetreAjustementVideoView : System.Windows.Window
    {
        public FenetreAjustementVideoView()
        {
            // Loads the window's XAML markup; it must run before the window is shown or its
            // elements are used.
            InitializeComponent();
        }


    }
}
