/*
 * Plain data object holding settable recipient, channel and culture strings.
 */
namespace WeldaTix.Model.Verification
{
    public class VerificationRequest
    {
        public string Recipient { get; set; }
        public string Channel { get; set; }
        public string Culture { get; set; }
    }
}
