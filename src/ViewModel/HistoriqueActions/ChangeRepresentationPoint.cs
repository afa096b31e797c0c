using System.Windows;

namespace WeldaTix.ViewModel.HistoriqueActions;

/// <summary>
/// Entry for a point shape: its position.
/// </summary>
internal class ChangeRepresentationPoint : ChangeRepresentationObject
{
    public Point Point { get; set; }
}
