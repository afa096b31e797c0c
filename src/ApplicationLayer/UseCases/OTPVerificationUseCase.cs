/*
 * Sends and checks one-time verification codes through an injected verification service. When the
 * service reports failure, the response becomes an OTPVerificationException with the service's
 * message, the context "OTP verification" and an error code naming the failed step. A successful
 * send returns the service's value in a Result. Verification checks the code's shape locally
 * before the service is involved.
 */
using WeldaTix.Exceptions;
using WeldaTix.Model.Card;
using WeldaTix.Model.Verification;
using WeldaTix.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace WeldaTix.ApplicationLayer.UseCases
{
    public class OTPVerificationUseCase  : IOTPVerificationUseCase
    {
        private readonly IVerificationService verificationService;
        public OTPVerificationUseCase(IVerificationService verificationService)
        {
            // Null is rejected here, so a missing dependency shows up at construction instead of
            // on the first send or verify.
            this.verificationService = verificationService ?? throw new ArgumentNullException(nameof(verificationService));
        }

        public async Task<Result> SendOTPAsync(VerificationRequest verificationRequest)
        {
            try
            {
                var response = await verificationService.SendVerificationAsync(verificationRequest);
                if (!response .IsSuccess)
                {
                    throw new OTPVerificationException(response.Message, "OTP verification", "Send_Verification_Failure");
                }
                return Result.Success(response.Value);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result> VerifyOTPAsync(string VerificationId, string VerificationCode)
        {
            try
            {
                // Runs before the service call, so a blank or malformed code throws without
                // contacting the service.
                ValidateVerificationCode(VerificationCode);
                
                var response = await verificationService.VerifyAsync(VerificationId,VerificationCode);
                if (!response .IsSuccess)
                {
                    throw new OTPVerificationException(response.Message, "OTP verification", "Verification_Failure");
                }
                // A successful check has no payload, so the Result carries null.
                return Result.Success(null);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ValidateVerificationCode(string VerificationCode)
        {
            if (string.IsNullOrWhiteSpace(VerificationCode))
                throw new OTPVerificationException(Languages.Resources.RequiredField, "OTP verification", "Code_empty");

            // Both tests are needed: "12345" fails on length, "12a456" fails the digit check, and
            // "123456" passes.
            if (VerificationCode.Length != 6 || !VerificationCode.All(char.IsDigit))
                throw new OTPVerificationException(Languages.Resources.OTPInvalidFormat, "OTP verification", "Code_invalid_format");
        }
    }
}
