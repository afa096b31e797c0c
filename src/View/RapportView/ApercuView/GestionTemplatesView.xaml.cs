using System.Windows;

namespace WeldaTix.View.RapportView.ApercuView
{
    /// <summary>
    /// Management of the Word template pairs; DataContext is the GestionTemplatesViewModel.
    /// </summary>
    public partial class GestionTemplatesView : Window
    {
        public GestionTemplatesView()
        {
            InitializeComponent();
        }
    }
}
