using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CamReport.Tests.WebApi;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using WeldaTix.Languages;
using WeldaTix.Model.AI;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;
using WeldaTix.Model.Rapport;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using WeldaTix.ViewModel.PopupDialogs;
using WeldaTix.ViewModel.Rapport;
using Xunit;
using static CamReport.Tests.WebApi.WebApiServices;

namespace CamReport.Tests
{
    /// <summary>
    /// AI analysis in the report: the request's images, the review popup, the feedback, the card gate,
    /// against the web API stand-in.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class AnalyseIATests
    {
        /// <summary>
        /// These bytes are sent, Base64-encoded, as the request's only image; no test reads them
        /// back.
        /// </summary>
        private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13 };

        /// <summary>
        /// An analysis made on the stand-in for a card of its own.
        /// </summary>
        private static async Task<AnalysisResult> Analyse(IServiceProvider services)
        {
            // ActiveCard() supplies the card id, and the culture follows the test thread, the same
            // as the one Resultat uses.
            var requete = new AnalysisRequest
            {
                CardId = ActiveCard(),
                Label = "Mur",
                Culture = CultureInfo.CurrentCulture.ToString(),
                Images = new List<AnalysisImage> { new AnalysisImage { ContentType = "image/png", ContentInBase64 = Convert.ToBase64String(Png) } },
                Influences = new InfluenceParameters { Emissivity = 0.95f, AmbientTemperatureInCelsius = 20, MaxTemperatureInCelsius = 35 },
            };
            // The provider's response is unwrapped with .Value, so the caller works with the
            // server's AnalysisResult, whose Id later names the feedback URL.
            return (await services.Get<IAnalysisProvider>().Analyze(requete)).Value;
        }

        private static AnalysisResult Resultat(string observations, CreditInfo credit = null)
        {
            // A new analysis comes back without feedback.
            var assessment = new Assessment(observations, "reco", Priorite.Haute, CultureInfo.CurrentCulture.ToString());
            // The credit defaults to new CreditInfo(1, 4, 5) when none is passed; the id and the
            // UTC time are fresh on each call.
            return new AnalysisResult(Guid.NewGuid(), DateTime.UtcNow, "Mur", assessment, credit ?? new CreditInfo(1, 4, 5), null);
        }

        [Fact]
        public void ImagesDeLaDemandeEnBase64()
        {
            string fichier = Path.GetTempFileName();
            try
            {
                // Seven bytes are written, and ConvertToBase64String must read the file back as
                // exactly this Base64 string; a null path must give null rather than throw.
                File.WriteAllBytes(fichier, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
                Assert.Equal("iVBORwECAw==", RessourceTabViewModel.ConvertToBase64String(fichier));
                Assert.Null(RessourceTabViewModel.ConvertToBase64String(null));
            }
            finally
            {
                // The file is deleted in finally so that a failed assertion leaves no temp file
                // behind.
                File.Delete(fichier);
            }
        }

        [Fact]
        public void ResultatSansRetourSeModifieEtSAnnule()
        {
            var interaction = new InteractionFactice { Reponse = true };
            var popup = new RapportAnalysePopupViewModel(interaction, null);

            popup.AnalysisResult = Resultat("obs");
            popup.IsInitialized = true;
            // While IsBusy is set the popup is read-only; once it is cleared, a result without
            // feedback counts as neither updated nor adjusted.
            popup.IsBusy = true;
            Assert.True(popup.IsReadOnly);
            popup.IsBusy = false;
            Assert.False(popup.AssessmentWasUpdated);
            Assert.False(popup.IsAdjusted);

            // Editing starts with ToggleEditCommand; a changed Observations then marks the
            // assessment as updated and enables the update.
            popup.ToggleEditCommand.Execute(null);
            popup.Observations = "obs corrigée";
            Assert.True(popup.AssessmentWasUpdated);
            Assert.True(popup.CanUpdate);

            // Undo restores the original text. It asks through a single warning, which Reponse =
            // true answers yes.
            popup.UndoChangesCommand.Execute(null);
            Assert.Equal("obs", popup.Observations);
            Assert.False(popup.AssessmentWasUpdated);
            Assert.Single(interaction.Avertissements);
        }

        [Fact]
        public async Task ResultatCorrigeEnvoyeCommeAvisAjusteAvantDeRemplirLInspection()
        {
            IServiceProvider services = Provider();
            AnalysisResult resultat = await Analyse(services);
            var popup = new RapportAnalysePopupViewModel(new InteractionFactice(), services.Get<IAnalysisProvider>());
            popup.AnalysisResult = resultat;
            popup.IsInitialized = true;
            // Both events append to ordre, so the last assertion proves that ValidateAnalysis
            // fires before OnCloseDialog.
            string ordre = "";
            popup.ValidateAnalysis += () => ordre += "inspection ";
            popup.OnCloseDialog += () => ordre += "fermeture";

            popup.ToggleEditCommand.Execute(null);
            popup.Recommandations = "Remplacer le câble.";
            popup.Priorite = Priorite.Moyenne;
            // The command is awaited through IAsyncRelayCommand so that the PUT has been sent
            // before anything is asserted.
            await ((IAsyncRelayCommand)popup.ValidateAndClosePopupCommand).ExecuteAsync(null);

            // There must be exactly one PUT to this analysis's feedback URL. It says Adjusted,
            // keeps the server's observations unchanged and carries the edited recommendations,
            // with Priorite.Moyenne sent as Medium.
            var envoye = JObject.Parse(Sent("PUT", $"/api/v1/analyses/{resultat.Id}/feedback").Single().Body);
            Assert.Equal("Adjusted", (string)envoye["kind"]);
            Assert.Equal(resultat.Observations, (string)envoye["assessment"]["observations"]);
            Assert.Equal("Remplacer le câble.", (string)envoye["assessment"]["recommendations"]);
            Assert.Equal("Medium", (string)envoye["assessment"]["repairPriority"]);
            Assert.Equal("inspection fermeture", ordre);
        }

        [Fact]
        public async Task RejetEnvoyeCommeAvisContesteAvecLaRaisonSansEspaces()
        {
            IServiceProvider services = Provider();
            AnalysisResult resultat = await Analyse(services);
            var rejet = new AnalysisRejectionViewModel(services.Get<IAnalysisProvider>(), new InteractionFactice(),
                new PopupText(Resources.YouAreExpert, Resources.ProvideReason, Resources.Sharemyfeedback, Resources.Cancel), resultat.Id);
            bool fermeture = false;
            rejet.OnRequestClose += (s, e) => fermeture = true;

            // The Reason setter asks WPF's CommandManager to requery the buttons, which Mono lacks: the typed text
            // goes to its field.
            string raison = "  Le point chaud est le reflet du soleil sur la vitre voisine.  ";
            typeof(AnalysisRejectionViewModel).GetField("reason", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rejet, raison);
            // The reason, padded with spaces, still lets the dialog submit.
            Assert.True(rejet.CanSubmit);
            await ((IAsyncRelayCommand)rejet.Confirm).ExecuteAsync(null);

            // The whole JObject text is compared, so any extra property fails the test; the body
            // must hold only kind and the trimmed reason.
            Assert.Equal(new JObject { ["kind"] = "Contested", ["reason"] = raison.Trim() }.ToString(),
                JObject.Parse(Sent("PUT", $"/api/v1/analyses/{resultat.Id}/feedback").Single().Body).ToString());
            // A confirmed rejection sets Response and raises OnRequestClose.
            Assert.True(rejet.Response);
            Assert.True(fermeture);
        }

        [Fact]
        public void AccesALAnalyse_SelonLEtatDeLaCarte() => DispatcherThread.Run(async () =>
        {
            IServiceProvider services = Provider();
            // The active card manager is cleared so the test starts with no card.
            var active = await Started(services);
            await active.ClearAsync();
            var interaction = new InteractionFactice { Reponse = true };

            // The tab's constructor hooks the report window's controls: the gate is reached through its own
            // command on a tab built without it, with the services the constructor keeps.
            var onglet = (RessourceTabViewModel)FormatterServices.GetUninitializedObject(typeof(RessourceTabViewModel));
            // A renamed field makes GetField return null, and SetValue then throws
            // NullReferenceException.
            void Champ(string nom, object valeur) =>
                typeof(RessourceTabViewModel).GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(onglet, valeur);
            Champ("_activeCardManager", active);
            Champ("_cardStoreService", services.Get<ICardStoreManager>());
            Champ("userInteraction", interaction);
            // The tab was created without running any constructor, so only these three fields and
            // the strings set by this private method are in place.
            typeof(RessourceTabViewModel).GetMethod("UpdateResourceStrings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(onglet, null);
            int assistant = 0;
            // assistant counts how many times OuvrirCarteActivation is raised, that is, how often
            // the card wizard would open.
            onglet.OuvrirCarteActivation += () => assistant++;
            var analyser = (IAsyncRelayCommand)onglet.GenerateRecommendationsCommand;

            // No card: "add a card", yes opens the card wizard.
            await analyser.ExecuteAsync(null);
            // Reponse is true, so the no-card question is answered yes and the wizard opens once.
            Assert.Equal(new[] { Resources.NoCardRegisteredTitle }, interaction.Questions);
            Assert.Equal(1, assistant);

            // Credit left: the analysis is confirmed first (no: nothing more).
            interaction.Reponse = false;
            Guid carte = ActiveCard(remaining: 2);
            await active.SetCardAsync(carte);
            await analyser.ExecuteAsync(null);
            // With 2 credits left, the last question must be the confirmation; answering no stops
            // the analysis.
            Assert.Equal(Resources.Confirmation, interaction.Questions.Last());

            // No credit left.
            await active.SetCardAsync(ActiveCard(remaining: 0));
            await analyser.ExecuteAsync(null);
            // A card with 0 credits gives the no-balance question instead.
            Assert.Equal(Resources.NoBalanceTitle, interaction.Questions.Last());

            // Expired since it was made active: the refresh logs it out, and "add a card" again.
            await active.SetCardAsync(carte);
            // The expiry is moved into the past only after the card was made active, so it is the
            // refresh done by the command that finds it.
            Api.SetExpiry(carte, DateTime.UtcNow.AddMinutes(-1));
            await analyser.ExecuteAsync(null);
            Assert.Equal(Resources.NoCardRegisteredTitle, interaction.Questions.Last());
            // The expired card is logged out, so no card is left active.
            Assert.Null(active.CurrentCard);
            Assert.Equal(1, assistant);
            // Four questions in all: no card, confirmation, no balance, and no card again.
            Assert.Equal(4, interaction.Questions.Count);
        });
    }

    /// <summary>
    /// The dialogs' service for tests: answers every question with Reponse and keeps what was shown.
    /// </summary>
    internal class InteractionFactice : IUserInteraction
    {
        /// <summary>
        /// This is the answer given to every Confirm and Warning, in both the callback form and the
        /// returning form.
        /// </summary>
        public bool Reponse { get; set; }
        public List<string> Questions { get; } = new List<string>();
        public List<string> Avertissements { get; } = new List<string>();
        public List<string> Messages { get; } = new List<string>();
        public List<DialogViewModel> Popups { get; } = new List<DialogViewModel>();

        public void CloseWaitingDialogIfOpened() { }
        /// <summary>
        /// Only the message is recorded; the title and the button text are dropped.
        /// </summary>
        public void ShowMessageDialog(string title, string message, string yesText) => Messages.Add(message);
        public void ShowPopup(DialogViewModel dialogViewModel) => Popups.Add(dialogViewModel);
        public void OpenPopup(DialogViewModel dialogViewModel) => Popups.Add(dialogViewModel);
        /// <summary>
        /// The action runs at once on the caller's thread, with no dispatcher involved.
        /// </summary>
        public void DispatcherInvoke(Action action) => action();
        public void DispatcherRefreshUI() { }

        public void Confirm(string title, string message, string yesText, string noText, Action<bool> onConfirm)
        {
            Questions.Add(title);
            // The callback runs before Confirm returns, so the code after the call already sees
            // the answer applied.
            onConfirm(Reponse);
        }

        public bool Confirm(string title, string message, string yesText, string noText)
        {
            Questions.Add(title);
            return Reponse;
        }

        public void Warning(string title, string message, string yesText, string noText, Action<bool> onConfirm)
        {
            Avertissements.Add(title);
            // As with Confirm, the answer is delivered synchronously through the callback.
            onConfirm(Reponse);
        }

        public bool Warning(string title, string message, string yesText, string noText)
        {
            Avertissements.Add(title);
            return Reponse;
        }
    }
}
