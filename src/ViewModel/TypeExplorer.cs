/*
 * Two explorer kinds, ExplorerReleve and ExplorerRapport, with values zero and one.
 */
namespace WeldaTix.ViewModel
{
    public enum TypeExplorer
    {
        ExplorerReleve,
        ExplorerRapport
    }
}
