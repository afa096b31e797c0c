/*
 * Backs the subscription dialog by composing a profile view model and a card-detail view model,
 * which share the same card store, active-card manager and user-interaction service. It tracks
 * whether a card is logged in, mirrors that into SouscriptionVisibility, and refreshes it whenever
 * the active card is updated or changed. When the card-detail child reports a removal, the event
 * is passed on to this view model's subscribers and the dialog closes. Closing also takes the
 * profile out of editing mode.
 */
using System;
using System.Windows.Input;
using WeldaTix.Languages;
using WeldaTix.Services;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.ViewModel.PopupDialogs;
using WeldaTix.Model.Utilities;
using WeldaTix.Model.AI;
using Infralution.Localization.Wpf;
using Microsoft.Extensions.DependencyInjection;
using WeldaTix;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.Souscription
{
    class MainSouscriptionViewModel : DialogViewModel
    {
        private String cancel;
        private String continueAction;
        private string cardRegisteredTitle;
        private string cardRegisteredDescription;
        private UserProfileViewModel userProfileViewModel;
        private CardDetailViewModel cardDetailViewModel;
        private IActiveCardManager activeCardService;
        private IAnalysisProvider analysisProvider;

        private bool isCardLoggedIn;
        private bool souscriptionVisibility;

        public bool SouscriptionVisibility
        {
            get => souscriptionVisibility;
            set
            {
                if (souscriptionVisibility != value) // Update only if different
                {
                    souscriptionVisibility = value;
                    OnPropertyChanged(nameof(SouscriptionVisibility));
                }
            }
        }
        public UserProfileViewModel UserProfileViewModel
        {
            get => userProfileViewModel;
            set
            {
                userProfileViewModel = value;
                OnPropertyChanged(nameof(UserProfileViewModel));
            }
        }

        public CardDetailViewModel CardDetailViewModel
        {
            get => cardDetailViewModel;
            set
            {
                cardDetailViewModel = value;
                OnPropertyChanged(nameof(CardDetailViewModel));
            }
        }

        public IActiveCardManager ActiveCardService
        {
            get => activeCardService;
            set
            {
                if (activeCardService != value)
                {
                    activeCardService = value;
                    OnPropertyChanged(nameof(ActiveCardService));
                }
            }
        }

        /// <summary>
        /// A new login state is also written to SouscriptionVisibility, so the two stay equal after
        /// every change.
        /// </summary>
        public bool IsCardLoggedIn
        {
            get => isCardLoggedIn;
            set
            {
                if (isCardLoggedIn != value)
                {
                    isCardLoggedIn = value;
                    SouscriptionVisibility = value;
                    OnPropertyChanged(nameof(IsCardLoggedIn));
                    OnPropertyChanged(nameof(SouscriptionVisibility));
                }
            }
        }

        public ICommand CloseCommand { get; }
        public ICommand AddCardCommand { get; }

        public EventHandler OnRequestClose;
        public event Action OnAddCardRequest;
        public event Action CardRemoved;

        public MainSouscriptionViewModel(
            ICardStoreManager cardStore,
            IActiveCardManager activeCardManager,
            IOTPVerificationUseCase otpVerificationUseCase,
            IUserInteraction userInteraction
        )
        {
            this.activeCardService = activeCardManager;
            // Both services are resolved from the application-wide provider, and
            // GetRequiredService throws if either one is not registered.
            var analysisHistoryService = WeldaTix.App.Services.GetRequiredService<IAnalisisHistoryService>();
            this.analysisProvider = WeldaTix.App.Services.GetRequiredService<IAnalysisProvider>();

            // Initialize child ViewModels with the active card
            this.UserProfileViewModel = new UserProfileViewModel(
                cardStore, 
                activeCardManager,
                otpVerificationUseCase,
                userInteraction
            );

            // Built after the profile child; its CardRemoved event is hooked at the end of the
            // constructor.
            this.CardDetailViewModel = new CardDetailViewModel(cardStore, activeCardManager, userInteraction);

            // Commands
            this.CloseCommand = new RelayCommand(this.Close);

            // Update login state
            this.IsCardLoggedIn = this.ActiveCardService.IsLoggedIn;

            SouscriptionVisibility = this.isCardLoggedIn;

            CultureManager.UICultureChanged += OnLanguageChanged;

            // Subscribe to events to update login state dynamically
            this.ActiveCardService.CurrentCardWasUpdated += UpdateCardLoginState;
            this.ActiveCardService.CurrentCardWasChanged += UpdateCardLoginState;

            // Removal in the card-detail child is routed through RemoveCard, so this dialog
            // forwards the event and then closes.
            this.cardDetailViewModel.CardRemoved += RemoveCard;
        }
        
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateResourceStrings();
        }

        /// <summary>
        /// Runs on a UI culture change; it fills the cached fields and raises no property change.
        /// </summary>
        private void UpdateResourceStrings()
        {
            this.cancel = Resources.Cancel;
            this.continueAction = Resources.Continue;

            this.cardRegisteredTitle = Resources.CardRegisteredTitle;
            this.cardRegisteredDescription = Resources.CardRegisteredDescription;

        }

        private void UpdateCardLoginState()
        {
            this.IsCardLoggedIn = this.ActiveCardService.IsLoggedIn;
        }

        /// <summary>
        /// Subscribers receive CardRemoved before the dialog closes.
        /// </summary>
        private void RemoveCard()
        {
            CardRemoved?.Invoke();
            Close();
        }

        /// <summary>
        /// CloseDialog comes from DialogViewModel. The editing reset follows it, so the profile
        /// leaves edit mode whenever the dialog closes, whether through the command or after a card
        /// removal.
        /// </summary>
        public void Close()
        {
            this.CloseDialog();
            this.OnPopupClosed();
        }

        private void OnPopupClosed()
        { 
            this.UserProfileViewModel.IsEditing = false;
            
        }
    }
}
