/*
 * Contract for sending a one-time code built from a verification request, and for checking a code
 * against its verification id.
 */
using System.Threading.Tasks;
using WeldaTix.Model.Card;
using WeldaTix.Model.Verification;

namespace WeldaTix.ApplicationLayer.UseCases
{
    public interface IOTPVerificationUseCase
    {
        Task<Result> SendOTPAsync(VerificationRequest verificationRequest);
        Task<Result> VerifyOTPAsync(string VerificationId, string VerificationCode);
    }
}
