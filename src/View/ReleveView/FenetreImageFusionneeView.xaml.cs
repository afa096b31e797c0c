using System.Windows.Controls;

namespace WeldaTix.View.ReleveView
{
    /// <summary>
    /// Fused window: the IR image over the visible photo (DataContext ImageFusionneeViewModel).
    /// </summary>
    public partial class FenetreImageFusionneeView : UserControl
    {
        public FenetreImageFusionneeView()
        {
            InitializeComponent();
        }
    }
}
