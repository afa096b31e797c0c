/*
 * Contract for sending a verification, which yields a string on success, and for checking a
 * recipient's code.
 */
using System.Threading.Tasks;
using WeldaTix.Model.Card;
using WeldaTix.Model.Verification;

namespace WeldaTix.Services;

public interface IVerificationService
{
    Task<Result<string>> SendVerificationAsync(VerificationRequest request);
    Task<Result> VerifyAsync(string recipient, string code);
}
