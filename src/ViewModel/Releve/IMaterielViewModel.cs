/*
 * Internal contract exposing physical quantities and a two-dimensional float temperature array,
 * with CalculerStatMateriel and MiseAJoursDeTout methods.
 */
using WeldaTix.ViewModel.Releve;

namespace WeldaTix.ViewModel.Releve;

internal interface IMaterielViewModel
{
    GrandeursPhysiquesViewModel GrandeursPhysiquesActuelles { get; }
    float[,] TemperaturesActuelles { get; }
    void CalculerStatMateriel();
    void MiseAJoursDeTout();
}
