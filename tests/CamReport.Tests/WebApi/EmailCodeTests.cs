/*
 * Runs the e-mail code flow through the program's verification use case and the card wizard's
 * e-mail step, against the API hosted in the test process. Api.LatestCode reads the code that API
 * issued, so the tests can type either the right code or a code sure to be wrong. The last test
 * runs on DispatcherThread so that the step's command handlers, which the program does not await,
 * run in order on one thread. It then polls with Until for the error those handlers set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Exceptions;
using WeldaTix.Languages;
using WeldaTix.Model.Card;
using WeldaTix.Model.Verification;
using WeldaTix.Services;
using WeldaTix.ViewModel.Card;
using Xunit;
using static CamReport.Tests.WebApi.WebApiServices;

namespace CamReport.Tests.WebApi
{
    [Collection(WebApiCollection.Name)]
    public class EmailCodeTests
    {
        /// <summary>
        /// Every send uses the e-mail channel and the fr-FR culture.
        /// </summary>
        private static VerificationRequest Request(string email) =>
            new VerificationRequest { Recipient = email, Channel = "email", Culture = "fr-FR" };

        [Fact]
        public async Task CodeParEmail_EnvoyePuisConfirme()
        {
            var otp = Provider().Get<IOTPVerificationUseCase>();
            string email = NewEmail();

            // The Message of the send result serves as the verification id for the confirm calls.
            string id = (await otp.SendOTPAsync(Request(email))).Message;
            Assert.Equal(new JObject { ["recipient"] = email, ["channel"] = "email", ["culture"] = "fr-FR" }.ToString(),
                JObject.Parse(Sent("POST", "/api/v1/verifications/send").Last().Body).ToString());
            string code = Api.LatestCode(email);

            // The wrong code is 111111 when the real one is 000000, and 000000 otherwise, so it
            // never matches.
            var wrong = await Assert.ThrowsAsync<OTPVerificationException>(() => otp.VerifyOTPAsync(id, code == "000000" ? "111111" : "000000"));
            Assert.Equal("Verification_Failure", wrong.ErrorCode);
            Assert.Equal(Errors.CODE_INVALID, wrong.Message);

            // Five digits are refused locally with Code_invalid_format: the confirm count stays at
            // one, from the wrong-code attempt.
            var format = await Assert.ThrowsAsync<OTPVerificationException>(() => otp.VerifyOTPAsync(id, "12345"));
            Assert.Equal("Code_invalid_format", format.ErrorCode);
            Assert.Single(Sent("POST", $"/api/v1/verifications/{id}/confirm"));

            // The right code succeeds, on the second confirm request.
            Assert.True((await otp.VerifyOTPAsync(id, code)).IsSuccess);
            Assert.Equal(2, Sent("POST", $"/api/v1/verifications/{id}/confirm").Count);
        }

        [Fact]
        public async Task EnvoiDeCode_LeSixiemeEnDixMinutesEstRefuse()
        {
            var otp = Provider().Get<IOTPVerificationUseCase>();
            string email = NewEmail();
            // Five sends to one address are accepted; the sixth throws Send_Verification_Failure
            // with MaxAttemptsSend.
            for (int i = 0; i < 5; i++)
                await otp.SendOTPAsync(Request(email));

            var refused = await Assert.ThrowsAsync<OTPVerificationException>(() => otp.SendOTPAsync(Request(email)));
            Assert.Equal("Send_Verification_Failure", refused.ErrorCode);
            Assert.Equal(Errors.MaxAttemptsSend, refused.Message);
        }

        [Fact]
        public void AttributionDeLaCarte_ApresLeCodeDeLaMemeAdresseSeulement() => DispatcherThread.Run(async () =>
        {
            IServiceProvider services = Provider();
            var otp = services.Get<IOTPVerificationUseCase>();
            string email = NewEmail();
            Guid card = Guid.NewGuid();
            // A card with no holder and ten uses, waiting to be assigned.
            Api.RegisterCard(card, "Pro", 10, 10, DateTime.UtcNow.AddDays(30));
            // Waits until the active card manager has refreshed any card restored from the file,
            // then clears it, so CurrentCard below can only come from this assignment.
            await (await Started(services)).ClearAsync();

            var step = Step(services, email, (await otp.SendOTPAsync(Request(email))).Message, card, Api.LatestCode(email));
            var next = new TaskCompletionSource<bool>();
            // TrySetResult lets the event fire more than once without throwing; if it never fires,
            // the five-second delay wins and the Same check fails.
            step.NextRequested += () => next.TrySetResult(true);
            await ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)step.OTPVerificationViewModel.VerifyOtpCommand).ExecuteAsync(null);
            Assert.Same(next.Task, await Task.WhenAny(next.Task, Task.Delay(5000)));

            // The verified step has assigned the card: it is Active, held by the typed address,
            // and is now the current card.
            Result<CardModel> assigned = await services.Get<ICardStoreManager>().GetCard(card);
            Assert.Equal(CardStatus.Active, assigned.Value.Status);
            Assert.Equal(email, assigned.Value.Customer.Email);
            Assert.Equal(card, services.Get<IActiveCardManager>().CurrentCard.Id);

            // The code of one address does not let another address hold the card.
            string other = NewEmail();
            Guid second = Guid.NewGuid();
            Api.RegisterCard(second, "Pro", 10, 10, DateTime.UtcNow.AddDays(30));
            // The code is sent to other, but the step's user has yet another new address, so the
            // assignment is refused with FORBIDDEN.
            var refused = Step(services, NewEmail(), (await otp.SendOTPAsync(Request(other))).Message, second, Api.LatestCode(other));
            bool nextAfterRefusal = false;
            refused.NextRequested += () => nextAfterRefusal = true;
            await ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)refused.OTPVerificationViewModel.VerifyOtpCommand).ExecuteAsync(null);
            // Error is set by a handler the command does not await, so the test polls up to 100
            // times, every 50 ms.
            await Until(() => refused.Error != null);
            Assert.Equal(Errors.FORBIDDEN, refused.Error);
            Assert.False(nextAfterRefusal);
            // The second card keeps no holder, and NextRequested was never raised.
            Assert.Null((await services.Get<ICardStoreManager>().GetCard(second)).Value.Customer);
        });

        /// <summary>
        /// The wizard's e-mail step for the user, built as MainCardViewModel builds it, with the code typed in.
        /// </summary>
        private static EmailVerificationViewModel Step(IServiceProvider services, string email, string verificationId, Guid card, string code)
        {
            var step = new EmailVerificationViewModel(services.Get<ICardStoreManager>(), services.Get<IActiveCardManager>(),
                services.Get<IOTPVerificationUseCase>(), new SilentUserInteraction(), User(email), verificationId)
            {
                SerialNumber = card,
            };
            // Each of the six digit fields takes one character of the code, in order, so the code
            // must have at least six characters.
            var digits = step.OTPVerificationViewModel;
            digits.Digit1 = code.Substring(0, 1);
            digits.Digit2 = code.Substring(1, 1);
            digits.Digit3 = code.Substring(2, 1);
            digits.Digit4 = code.Substring(3, 1);
            digits.Digit5 = code.Substring(4, 1);
            digits.Digit6 = code.Substring(5, 1);
            return step;
        }
    }
}
