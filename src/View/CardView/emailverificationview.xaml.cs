using System.Windows.Controls;

namespace WeldaTix.View.CardView;

/// <summary>
/// Logique d'interaction pour EmailVerificationView.xaml
/// </summary>
public partial class EmailVerificationView : UserControl
{
    /// <summary>
    /// Only loads the XAML markup; no code-behind logic here.
    /// </summary>
    public EmailVerificationView()
    {
        InitializeComponent();
    }

}
