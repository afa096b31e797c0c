/*
 * Code-behind for the analysis history view; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace WeldaTix.View.History
{
    public partial class AnalysisHistoryView : UserControl, IComponentConnector
    {
        public AnalysisHistoryView()
        {
            this.InitializeComponent();
        }
    }
}
