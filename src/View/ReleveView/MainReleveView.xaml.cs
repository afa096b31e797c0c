/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using WeldaTix.Model;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using WeldaTix.View.ReleveView;

namespace WeldaTix.View.ReleveView
{
    public partial class MainReleveView : UserControl
    {
        public MainReleveView()
        {
            // Instantiates the elements declared in XAML.
            InitializeComponent();
        }

    }
}
