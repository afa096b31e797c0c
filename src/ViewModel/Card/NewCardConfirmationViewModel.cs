/*
 * Shows the active card's remaining uses, type and expiry date after a new card is set up,
 * refreshing whenever the card store or active card manager reports a change, and forwards its two
 * buttons as NextStep and ClosePopup events. Unlike CardConfirmationViewModel, UsesRemaining is
 * the raw count with no original total.
 */
using WeldaTix.ViewModel;
using WeldaTix.Model.Card;
using WeldaTix.Services;
using System;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Card
{
    internal class NewCardConfirmationViewModel : ViewModelBase
    {
        #region members

        private IActiveCardManager activeCardManager;
        /// <summary>
        /// Plain count from the current card, not formatted text.
        /// </summary>
        private int usesRemaining;
        private string expiresAt;
        private bool isFocused;
        private CardType type;

        #endregion members

        #region ScreenState

        public event Action ClosePopup;

        public event Action NextStep;

        #endregion ScreenState

        #region Command

        private ICommand cardValidationDoneCommand;
        private ICommand closeCommand;

        /// <summary>
        /// Created on first read and cached.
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
                // Skips notification when the value is unchanged.
                if (isFocused != value)
                {
                    isFocused = value;
                    OnPropertyChanged(nameof(IsFocused));
                }
            }
        }

        public int UsesRemaining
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

        public NewCardConfirmationViewModel(ICardStoreManager cardStoreManager, IActiveCardManager activeCardManager)
        {
            this.activeCardManager = activeCardManager;

            // Any of these three events re-reads the card, so the screen follows edits, updates
            // and a switch of active card.
            cardStoreManager.CardWasUpdated += LoadCardState;
            this.activeCardManager.CurrentCardWasUpdated += LoadCardState;
            this.activeCardManager.CurrentCardWasChanged += LoadCardState;

            // Loads immediately; without a login, the fields keep their defaults until an event
            // fires.
            LoadCardState();
        }

        #region Methods

        private void LoadCardState()
        {
            // Nothing is cleared when logged out, so earlier values stay shown.
            if (activeCardManager.IsLoggedIn)
            {
                UsesRemaining = activeCardManager.CurrentCard.UsesRemaining;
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
