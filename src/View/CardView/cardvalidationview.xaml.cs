/*
 * Code-behind for the card validation view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace WeldaTix.View.CardView;

public partial class CardValidationView : UserControl
{
    public CardValidationView()
    {
        InitializeComponent();
    }
}
