/*
 * Internal value type pairing an integer index with a float temperature.
 */
namespace WeldaTix.Model;

internal struct Emplacement
{
    public int Index;
    public float Temperature;
}
