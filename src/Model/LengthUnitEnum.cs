/*
 * Length units M and F; NbValDist, with value two, equals the count of real units.
 */
namespace WeldaTix.Model
{
    public enum LengthUnitEnum
    {
        M,
        F,
        NbValDist
    }
}
