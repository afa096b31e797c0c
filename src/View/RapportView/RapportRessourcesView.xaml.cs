using System.Windows.Controls;

namespace WeldaTix.View.RapportView
{
    /// <summary>
    /// Report tab 1: explorer, open images, inspections and the preview of the selected one.
    /// </summary>
    public partial class RapportRessourcesView : UserControl
    {
        public RapportRessourcesView()
        {
            InitializeComponent();
        }
    }
}
