using System.Collections.ObjectModel;
using System.Windows;

namespace WeldaTix.ViewModel.HistoriqueActions;

/// <summary>
/// Entry for a polyline or a polygon: a copy of its vertices.
/// </summary>
internal class ChangeRepresentationPolylignePolygone : ChangeRepresentationObject
{
    public ObservableCollection<Point> ListePoints { get; set; }
}
