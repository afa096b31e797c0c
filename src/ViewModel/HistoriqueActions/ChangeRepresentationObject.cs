using WeldaTix.ViewModel.Releve.FormesViewModel;

namespace WeldaTix.ViewModel.HistoriqueActions;

/// <summary>
/// One entry of the undo/redo history: what was done and to which shape. Move and Resize entries
/// carry the shape's geometry from before the change in a subclass.
/// </summary>
internal class ChangeRepresentationObject
{
    public ActionType Action { get; set; }
    public FormeViewModel Forme { get; set; }
}
