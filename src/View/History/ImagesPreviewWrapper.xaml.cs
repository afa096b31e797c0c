/*
 * Code-behind for the images preview wrapper; its constructor just loads the XAML markup.
 */
using System.Windows.Controls;

namespace WeldaTix.View.History
{
    public partial class ImagesPreviewWrapper : UserControl
    {
        public ImagesPreviewWrapper()
        {
            this.InitializeComponent();
        }
    }
}
