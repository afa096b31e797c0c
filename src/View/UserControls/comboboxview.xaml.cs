using System.Windows.Controls;

namespace WeldaTix.View.UserControls;

/// <summary>
/// Logique d'interaction pour ComboBoxView.xaml
/// </summary>
public partial class ComboBoxView : UserControl
{
    /// <summary>
    /// Only loads the XAML markup; no code-behind logic here.
    /// </summary>
    public ComboBoxView()
    {
        InitializeComponent();
    }
}
