using System;
using System.Linq;
using System.Threading.Tasks;
using CamReport.Tests.WebApi;
using CommunityToolkit.Mvvm.Input;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Languages;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.AnalysisFeedback;
using WeldaTix.Model.Card;
using WeldaTix.Model.Rapport;
using WeldaTix.Model.Utilities;
using WeldaTix.Model.Verification;
using WeldaTix.Services;
using WeldaTix.ViewModel.Card;
using WeldaTix.ViewModel.PopupDialogs;
using WeldaTix.ViewModel.Souscription;
using WeldaTix.ViewModel.UserControls;
using Xunit;
using static CamReport.Tests.WebApi.WebApiServices;

namespace CamReport.Tests
{
    /// <summary>
    /// Card, subscription and history screens: the view models that run without WPF, against the
    /// web API stand-in.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class CarteTests
    {
        /// <summary>
        /// Puts one character of the code into each of the six digit properties. The code needs at
        /// least six characters, or Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private static void Saisir(OTPVerificationViewModel saisie, string code)
        {
            saisie.Digit1 = code.Substring(0, 1);
            saisie.Digit2 = code.Substring(1, 1);
            saisie.Digit3 = code.Substring(2, 1);
            saisie.Digit4 = code.Substring(3, 1);
            saisie.Digit5 = code.Substring(4, 1);
            saisie.Digit6 = code.Substring(5, 1);
        }

        [Fact]
        public void SaisieDuCode_ApresCinqErreursLeCodeRenvoyeEstAccepte() => DispatcherThread.Run(async () =>
        {
            var otp = Provider().Get<IOTPVerificationUseCase>();
            string email = NewEmail();
            // The Message of the send response is handed to the view model as the verification id
            // that later checks refer to.
            string id = (await otp.SendOTPAsync(new VerificationRequest { Recipient = email, Channel = "email", Culture = "fr-FR" })).Message;
            var saisie = new OTPVerificationViewModel(otp, new InteractionFactice(), email, id);
            bool verifie = false;
            saisie.OnVerificationSuccess += () => verifie = true;
            var verifier = (IAsyncRelayCommand)saisie.VerifyOtpCommand;

            // Five wrong codes: the server drops the code.
            Saisir(saisie, Api.LatestCode(email) == "000000" ? "111111" : "000000");
            // The wrong code is picked to differ from the latest one sent, so it can never match
            // by chance. The first failure reports CODE_INVALID.
            await verifier.ExecuteAsync(null);
            Assert.Equal(Errors.CODE_INVALID, saisie.ErrorMessage);
            // Four more failures make five in all, and the message switches to MaxAttempts.
            for (int i = 0; i < 4; i++)
                await verifier.ExecuteAsync(null);
            Assert.Equal(Errors.MaxAttempts, saisie.ErrorMessage);

            // A new code, then 30 s before the next one; the new code is checked against the new verification.
            _ = ((IAsyncRelayCommand)saisie.ResendOtpCommand).ExecuteAsync(null);
            // The resend is started without being awaited so that its in-progress state and the 30
            // s countdown can be seen before it finishes.
            await Until(() => saisie.IsResendInProgress);
            Assert.Equal("30 s", saisie.ResendCountdownSeconds);
            Assert.Equal(Resources.ResendFeedback, saisie.StatusMessage);
            // Two send requests carry this address: the first send and the resend.
            Assert.Equal(2, Sent("POST", "/api/v1/verifications/send").Count(r => r.Body.Contains(email)));

            // Only the newest code is entered, so success shows that the check uses the resent
            // verification.
            Saisir(saisie, Api.LatestCode(email));
            await verifier.ExecuteAsync(null);
            Assert.True(verifie);
        });

        [Fact]
        public void ConfirmationMontreLaCarteRendueActiveApresLOuvertureDeLAssistant() => DispatcherThread.Run(async () =>
        {
            IServiceProvider services = Provider();
            // The active card is cleared so that the confirmation view model starts with no card.
            var active = await Started(services);
            await active.ClearAsync();

            // Built with the wizard, before the code step makes the card active.
            var confirmation = new CardConfirmationViewModel(services.Get<ICardStoreManager>(), active);
            bool suite = false;
            confirmation.NextStep += () => suite = true;

            // The card is set after the view model was built, so these assertions show it follows
            // changes to the active card. Remaining 7 of 10 reads "7/10".
            Assert.True((await active.SetCardAsync(ActiveCard(remaining: 7, total: 10))).IsSuccess);
            Assert.Equal("7/10", confirmation.UsesRemaining);
            Assert.Equal(CardType.Pro, confirmation.Type);

            // Confirming raises NextStep, which the wizard uses to go on.
            confirmation.CardValidationDoneCommand.Execute(null);
            Assert.True(suite);
        });

        [Fact]
        public void DetailDeLaCarte_NumeroCreditEtRetrait() => DispatcherThread.Run(async () =>
        {
            IServiceProvider services = Provider();
            var active = await Started(services);
            Guid id = ActiveCard(remaining: 3, total: 10);
            Assert.True((await active.SetCardAsync(id)).IsSuccess);
            var interaction = new InteractionFactice { Reponse = true };

            var detail = new CardDetailViewModel(services.Get<ICardStoreManager>(), active, interaction);
            // The Id is the Guid's 32 hex digits, upper-cased, split into eight groups of four
            // joined by hyphens. A Guid starting 1a2b3c4d-5e6f is shown as "1A2B-3C4D-5E6F-…".
            Assert.Equal(string.Join("-", Enumerable.Range(0, 8).Select(i => id.ToString("N").ToUpperInvariant().Substring(i * 4, 4))), detail.Id);
            Assert.Equal("3/10", detail.UsesRemaining);
            Assert.Equal(CardType.Pro, detail.Type);

            // Removing the card asks first, then forgets the card here only.
            bool retiree = false;
            detail.CardRemoved += () => retiree = true;
            // The request count is taken beforehand so the last assertion can prove that removal
            // sends nothing to the server.
            int requetes = Api.Requests.Count;
            detail.RemoveCardCommand.Execute(null);
            // Removal completes asynchronously, so the test waits until the active card is gone
            // before checking the event.
            await Until(() => active.CurrentCard == null);
            Assert.True(retiree);
            // Exactly one warning is shown, titled RemoveCardTitle. With Reponse set to true, the
            // interaction lets the removal go on.
            Assert.Equal(new[] { Resources.RemoveCardTitle }, interaction.Avertissements);
            Assert.Equal(requetes, Api.Requests.Count);
        });

        [Fact]
        public void PaysDesRessourcesEtSelectionParCode()
        {
            var pays = new CountryComboBoxViewModel();
            int changements = 0;
            pays.SelectedItemChanged += () => changements++;

            // The list holds 194 countries, all read from the resources.
            Assert.Equal(194, pays.AllItems.Count);

            // The lower-case "fr" still selects FR, so the code lookup ignores case.
            pays.SetSelectedItem("fr");
            Assert.Equal("FR", pays.SelectedItem.Code);
            Assert.Equal(Countries.FR, pays.SelectedItem.Value);
            Assert.Equal(1, changements);

            // An unknown code keeps the country chosen.
            pays.SetSelectedItem("XX");
            Assert.Equal("FR", pays.SelectedItem.Code);
            Assert.Equal(1, changements);
        }

        [Fact]
        public void HistoriqueAjusteCompareChampParChampEtRemplitLeRapport()
        {
            var original = new Assessment("obs", "reco", Priorite.Haute, "fr-FR");
            var ajuste = new Assessment("obs", "autre reco", Priorite.Faible, "fr-FR");
            // The feedback is of kind Adjusted and carries a second assessment. Against the
            // original, it has the same observations, another recommendation and another priority.
            var resultat = new AnalysisResult(Guid.NewGuid(), DateTime.UtcNow, "Mur", original, new CreditInfo(1, 4, 5),
                new Feedback { Kind = FeedbackKind.Adjusted, Assessment = ajuste });

            var diff = new DiffViewModel(resultat, shouldShowFillReportButton: true);
            bool remplir = false;
            diff.FillWithAdjustedAssessmentRequest += () => remplir = true;

            Assert.True(diff.IsSameObservations);
            Assert.False(diff.IsSameRecommendations);
            Assert.False(diff.IsSameRepairPriority);
            // Recommendations shows the adjusted text and OriginalRecommendations the original
            // one.
            Assert.Equal("autre reco", diff.Recommendations);
            Assert.Equal("reco", diff.OriginalRecommendations);

            diff.FillWithAdjustedAssessmentCommand.Execute(null);
            Assert.True(remplir);
        }

        [Fact]
        public void AvisDeDemarrageOuvreLaCarteAvantDeSeFermerEtRetientLeChoix()
        {
            var avis = new StartUpPopViewModel(new PopupText(Resources.StartUpTitle, Resources.StartupDesc, Resources.Later, Resources.TryNow));
            string ordre = "";
            avis.OnRequestGoNow += () => ordre += "carte ";
            avis.OnCloseDialog += () => ordre += "fermeture";

            // The setting is persisted by Save, so its previous value is kept here and written
            // back in finally. Without that, the test would change the start-up behaviour of later
            // runs.
            bool avant = WeldaTix.Properties.Settings.Default.DoNotShowStartUpPopup;
            try
            {
                avis.CheckBoxValue = true;
                avis.GoNow.Execute(null);

                // The order "carte fermeture" proves that the go-now request is raised before the
                // dialog asks to close.
                Assert.Equal("carte fermeture", ordre);
                Assert.Equal(Resources.TryNow, avis.GoNowBtn);
                Assert.True(WeldaTix.Properties.Settings.Default.DoNotShowStartUpPopup);
            }
            finally
            {
                WeldaTix.Properties.Settings.Default.DoNotShowStartUpPopup = avant;
                WeldaTix.Properties.Settings.Default.Save();
            }
        }
    }
}
