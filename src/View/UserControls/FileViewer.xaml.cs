using System.Windows;

namespace WeldaTix.View.UserControls;

/// <summary>
/// Window that shows a file, such as the terms of use, from its view model's FilePath.
/// </summary>
public partial class FileViewer : Window
{
    /// <summary>
    /// Only loads the XAML markup; no code-behind logic here.
    /// </summary>
    public FileViewer()
    {
        InitializeComponent();
    }
}
