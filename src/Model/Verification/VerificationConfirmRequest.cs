/*
 * Plain data object holding a single settable Code string.
 */
namespace WeldaTix.Model.Verification
{
    public class VerificationConfirmRequest
    {
        public string Code { get; set; }
    }
}
