/*
 * Internal contract exposing a readable and writable GrandeursPhysiques property.
 */
using WeldaTix.Model.Images;

namespace WeldaTix.Model;

interface IMaterielModel
{

    GrandeursPhysiques GrandeursPhysiquesActuelles { get; set; }
}
