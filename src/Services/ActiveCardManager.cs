/*
 * Keeps the logged-in card in memory and in a persisted store, refreshes it from the card store,
 * and raises events for updates, changes, logouts and credit changes. The constructor restores the
 * last saved card from the repository, subscribes to the card store's events and starts a refresh.
 * SaveCardAsync is the shared path: it fetches a card by id, replaces CurrentCard and persists it.
 * A stats update from the store raises a change and a refresh. A status update, which GetCard
 * raises for blocked or expired cards, starts both a refresh and a forced logout. A not-found
 * signal clears the card.
 */
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;
using WeldaTix.Services;
using System;
using System.Threading.Tasks;
using static WeldaTix.Languages.Resources;

namespace WeldaTix.Services
{
    public class ActiveCardManager : IActiveCardManager
    {
        public event Action CurrentCardWasUpdated;
        public event Action CurrentCardWasChanged;
        public event Action CurrentCardWasLoggedOut;
        public event Action CurrentCardCreditChanged;

        public CardModel CurrentCard { get; set; }
        /// <summary>
        /// Derived only from CurrentCard being non-null, so clearing the card is what logs the user
        /// out.
        /// </summary>
        public bool IsLoggedIn => CurrentCard != null;

        #region Translatable errors Fields
        /// <summary>
        /// Cached localized text, reset by LoadRessources on every UI culture change so that
        /// failure results use the current language.
        /// </summary>
        string invalidSerialMsg;
        #endregion

        private readonly ICardStoreManager cardStore;
        private readonly IActiveCardService repository;

        public ActiveCardManager(IActiveCardService repository, ICardStoreManager cardStoreManager)
        {
            cardStore = cardStoreManager ?? throw new ArgumentNullException(nameof(cardStoreManager));
            this.repository = repository
                ?? throw new ArgumentNullException(nameof(repository));
            cardStoreManager.CardStatsWasUpdated += OnCardChange;
            // These handlers are async lambdas on plain Action events, so the store's raise
            // returns without waiting for the refresh or logout to finish.
            cardStoreManager.CardStatsWasUpdated += async () => await UpdateCurrentCardAsync();
            cardStoreManager.CardStatusWasUpdated += async () => await UpdateCurrentCardAsync();
            cardStoreManager.CardStatusWasUpdated += async () => await ForceLogOut();
            cardStoreManager.OnCardNotFound += async () => await ClearAsync();
            // Restores the previous session's card. It is null when no file exists or the file
            // cannot be read.
            CurrentCard = repository.LoadCurrentCard();
            Infralution.Localization.Wpf.CultureManager.UICultureChanged += OnLanguageChanged;
            // Not awaited, so construction returns before the first refresh completes.
            InitializeAsync();
        }

        /// <summary>
        /// Loads localized messages first so later failure results carry text, then refreshes the
        /// card from the store.
        /// </summary>
        public async Task InitializeAsync()
        {
            LoadRessources();
            await UpdateCurrentCardAsync();
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            LoadRessources();
        }

        private void LoadRessources()
        {
            invalidSerialMsg = InvalidSerialMsg; 
        }

        /// <summary>
        /// Re-fetches the current card by its own id and persists it. The fetch result is not
        /// checked, so the update and credit events are raised whatever it returned.
        /// </summary>
        public async Task UpdateCurrentCardAsync()
        {
            if (CurrentCard == null) return;
            Guid serialNumber = CurrentCard.Id;
            await SaveCardAsync(serialNumber);
            OnCardUpdated();
            OnCardCreditChange();
        }


        /// <summary>
        /// An empty Guid is rejected before any store call. On success only the change event is
        /// raised, not the update event.
        /// </summary>
        public async Task<Result> SetCardAsync(Guid serialNumber)
        {
            if (IsInvalidSerialNumber(serialNumber))
            {
                return Result.Fail(invalidSerialMsg);
            }

            var result = await SaveCardAsync(serialNumber);

            if (result.IsSuccess)
            {
                OnCardChange();
            }

            return result;
        }

        /// <summary>
        /// CurrentCard is replaced only on a successful fetch. On failure the previous card stays
        /// and the store's message is passed on. Exceptions from the store or the repository reach
        /// the caller.
        /// </summary>
        private async Task<Result> SaveCardAsync(Guid serialNumber)
        {
            try
            {
                var result = await cardStore.GetCard(serialNumber);

                if (result.IsSuccess)
                {
                    CurrentCard = result.Value;
                    await repository.SaveCurrentCardAsync(CurrentCard);
                    return Result.Success();
                }
                else
                {
                    return Result.Fail(result.Message);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The IsLoggedIn guard means a repeated status event after logout raises no second logout
        /// event.
        /// </summary>
        private async Task ForceLogOut()
        {
            if (IsLoggedIn)
            {
                await ClearAsync();
                OnCardLoggedOut();
            }
        }

        private static bool IsInvalidSerialNumber(Guid serialNumber)
        {
            return serialNumber == Guid.Empty;
        }

        /// <summary>
        /// Applies a credit reading only if it lowers the remaining count, so a stale or higher
        /// value never raises the stored credit. Example: stored 5, incoming 3 means stored becomes
        /// 3, is saved and both events fire; incoming 7 changes nothing.
        /// </summary>
        public async Task UpdateCurrentCardStats(CreditInfo credit)
        {
            if (CurrentCard?.Credit == null || credit == null) return; 
           

            if (CurrentCard.Credit.Remaining > credit.Remaining)
            {
                CurrentCard.Credit.Remaining = credit.Remaining;
                await repository.SaveCurrentCardAsync(CurrentCard);
                OnCardUpdated();
                OnCardCreditChange();
            }
            // Reaching zero, by this reading or earlier, triggers a full refresh from the store so
            // a status change such as the card being used up is picked up.
            if (CurrentCard.Credit.Remaining == 0)
            {
                await UpdateCurrentCardAsync();
            }
        }

        /// <summary>
        /// CurrentCard is nulled before persisting so handlers already see the logged-out state.
        /// Only the update event is raised here; the logout event comes from ForceLogOut.
        /// </summary>
        public async Task ClearAsync()
        {
            CurrentCard = null;
            await repository.ClearCurrentCardAsync();
            OnCardUpdated();
        }

        private void OnCardUpdated()
        {
            CurrentCardWasUpdated?.Invoke();
        }

        private void OnCardChange()
        {
            CurrentCardWasChanged?.Invoke();
        }

        private void OnCardLoggedOut()
        {
            CurrentCardWasLoggedOut?.Invoke();
        }
        

        private void OnCardCreditChange() { CurrentCardCreditChanged?.Invoke(); }


    }
}
