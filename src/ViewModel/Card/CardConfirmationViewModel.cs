/*
 * Shows the active card's remaining uses, type and expiry date on a confirmation screen, and turns
 * two button commands into NextStep and ClosePopup events for whoever owns the screen. The card
 * data is read from the active card manager once at construction and again whenever the card store
 * or the active card manager reports an update or a change of card.
 */
using WeldaTix.ViewModel;
using WeldaTix.Model.Card;
using WeldaTix.Services;
using System;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Card
{
    internal class CardConfirmationViewModel : ViewModelBase
    {
        #region Members

        private IActiveCardManager activeCardManager;

        private CardType type;

        private string expiresAt;

        private string usesRemaining;

        private bool isFocused;

        #endregion Members

        #region ScreenState

        public event Action NextStep;

        public event Action ClosePopup;

        #endregion ScreenState

        #region Command

        private ICommand cardValidationDoneCommand;
        private ICommand closeCommand;

        /// <summary>
        /// Created on first read and cached, so the view always binds to the same command instance.
        /// </summary>
        public ICommand CardValidationDoneCommand =>
           cardValidationDoneCommand ??= new RelayCommand(VerificationComplete);

        public ICommand CloseCommand =>
           closeCommand ??= new RelayCommand(Close);

        #endregion Command

        #region Viewbindings

        public bool IsFocused
        {
            get => isFocused;

            set
            {
                // Skips notification when the value is unchanged, so setting the same focus state
                // again does not retrigger bindings.
                if (isFocused != value)
                {
                    isFocused = value;
                    OnPropertyChanged(nameof(IsFocused));
                }
            }
        }

        public string UsesRemaining
        {
            get => usesRemaining;

            set
            {
                usesRemaining = value;
                OnPropertyChanged(nameof(UsesRemaining));
            }
        }

        public string ExpiresAt
        {
            get => expiresAt;

            set
            {
                expiresAt = value;
                OnPropertyChanged(nameof(ExpiresAt));
            }
        }

        public CardType Type
        {
            get => type;

            set
            {
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        #endregion Viewbindings

        public CardConfirmationViewModel(ICardStoreManager cardStoreManager, IActiveCardManager activeCardManager)
        {
            this.activeCardManager = activeCardManager;

            // All three events lead to the same refresh, so the screen follows edits to a stored
            // card, updates to the active card and a switch of active card alike.
            cardStoreManager.CardWasUpdated += LoadCardState;
            this.activeCardManager.CurrentCardWasUpdated += LoadCardState;
            this.activeCardManager.CurrentCardWasChanged += LoadCardState;

            // Initial load; if no one is logged in yet, the properties stay at their defaults
            // until one of the events fires.
            LoadCardState();
        }

        #region Methods

        private void LoadCardState()
        {
            // When not logged in, the previous values are left in place rather than cleared.
            if (activeCardManager.IsLoggedIn)
            {
                CardModel cardModel = activeCardManager.CurrentCard;
                // Shown as remaining over original, e.g. 3 uses left of 10 gives "3/10".
                UsesRemaining = $"{cardModel.UsesRemaining}/{cardModel.OriginalUses}";
                Type = activeCardManager.CurrentCard.Type;
                ExpiresAt = activeCardManager.CurrentCard.ExpiresAtLocalDateOnly;
            }
        }

        private void VerificationComplete()
        {
            NextStep?.Invoke();
        }

        private void Close()
        {
            ClosePopup?.Invoke();
        }

        #endregion Methods
    }
}
