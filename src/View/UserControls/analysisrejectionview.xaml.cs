/*
 * Code-behind for the analysis rejection view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace WeldaTix.View.UserControls;

public partial class AnalysisRejectionView : UserControl
{
    public AnalysisRejectionView()
    {
        InitializeComponent();
    }
}
