/*
 * Internal data object holding one nullable, settable Id string.
 */
namespace WeldaTix.Model.Verification
{
    internal class VerificationResponse
    {
        public string? Id { get; set; }
    }
}
