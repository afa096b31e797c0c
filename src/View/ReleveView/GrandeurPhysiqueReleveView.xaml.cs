/*
 * Code-behind for a WPF user control with no members other than its constructor, which loads the
 * layout defined in XAML.
 */
using Infralution.Localization.Wpf;
using WeldaTix.Model;
using WeldaTix.ViewModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Logique d'interaction pour GrandeurPhysiqueReleveView.xaml
    /// </summary>
    public partial class GrandeurPhysiqueReleveView : UserControl
    {
        public GrandeurPhysiqueReleveView()
        {
            // Any code that touches the control's named elements must run after this call, since
            // they are created here.
            InitializeComponent();
        }

    }

}
