/*
 * Four internal action kinds: Delete, Move, Resize and Insert.
 */
namespace WeldaTix.ViewModel.HistoriqueActions;

internal enum ActionType
{
    Delete,
    Move,
    Resize,
    Insert
}
