/*
 * Code-behind for the new card confirmation view, with no logic beyond building its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace WeldaTix.View.CardView
{
    /// <summary>
    /// Logique d'interaction pour NewCardConfirmationView.xaml
    /// </summary>
    public partial class NewCardConfirmationView : UserControl
    {
        public NewCardConfirmationView()
        {
            InitializeComponent();
        }
    }
}
