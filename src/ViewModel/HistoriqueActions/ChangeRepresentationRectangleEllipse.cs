using System.Windows;

namespace WeldaTix.ViewModel.HistoriqueActions;

/// <summary>
/// Entry for an ellipse or a rectangle: top-left corner and size on the canvas.
/// </summary>
internal class ChangeRepresentationRectangleEllipse : ChangeRepresentationObject
{
    public Point PointTopLeft { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
}
