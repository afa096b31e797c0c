/*
 * Temperature units C, F and K; NbValTemp, with value three, equals the count of real units.
 */
namespace WeldaTix.Model
{
    public enum TemperatureUnitEnum
    {
        C,
        F,
        K,
        NbValTemp,
    }
}
