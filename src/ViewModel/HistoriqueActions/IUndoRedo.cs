/*
 * Internal contract for undo and redo by level, and for recording change objects.
 */
namespace WeldaTix.ViewModel.HistoriqueActions;

internal interface IUndoRedo
{
    void Undo(int level);
    void Redo(int level);
    void InsertObjectforUndoRedo(ChangeRepresentationObject dataobject);
}
