using System.Windows.Controls;

namespace WeldaTix.View.CardView;

/// <summary>
/// Logique d'interaction pour CardConfirmation.xaml
/// </summary>
public partial class CardConfirmation : UserControl
{
    /// <summary>
    /// Only loads the XAML markup; no code-behind logic here.
    /// </summary>
    public CardConfirmation()
    {
        InitializeComponent();
    }
}
