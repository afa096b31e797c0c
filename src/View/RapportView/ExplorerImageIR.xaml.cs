using System.Windows.Controls;

namespace WeldaTix.View.RapportView
{
    /// <summary>
    /// One IR image of the report's lists (open images, inspections); DataContext is its ImageIRViewModel.
    /// </summary>
    public partial class ExplorerImageIR : UserControl
    {
        public ExplorerImageIR()
        {
            InitializeComponent();
        }
    }
}
