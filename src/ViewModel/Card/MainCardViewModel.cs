/*
 * Runs a multi-step card entry dialog: card validation at step 0, the user form at step 1 and
 * email verification at step 2, then a confirmation panel. Which panel appears depends on whether
 * the card is new. The constructor creates most child view models and wires their events to step
 * navigation or to closing. ProceedToNextStep raises SelectedStepIndex up to 2 and, when step 1 is
 * entered, fills the form from the validated card. OnUserFormSubmit builds a new
 * EmailVerificationViewModel before moving to step 2, and its next event reveals the confirmation
 * panel. Localized strings are reloaded when the UI culture changes.
 */
using Infralution.Localization.Wpf;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Languages;
using WeldaTix.ViewModel;
using WeldaTix.Services;
using WeldaTix.Model.Utilities;
using WeldaTix.Model.Card;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

/// <summary>
/// ViewModel principal pour la fenêtre de saisie et de validation des cartes.
/// Gère les étapes de la saisie, l'interaction utilisateur et la logique associée.
/// </summary>
namespace WeldaTix.ViewModel.Card
{
    internal class MainCardViewModel : ViewModelBase
    {
        /// <summary>
        /// Cached localized texts, filled by LoadRessources; ShowErrorPopup uses okBtn as the
        /// button label and somethingWrongTryLater as the fallback message.
        /// </summary>
        private string okBtn;
        private string networkError;
        private string errorOccurred;
        private string somethingWrongTryLater;

        /// <summary>
        /// Child view models for each step; emailVerificationViewModel stays null until the first
        /// form submission, because it needs the user and verification id the form produces.
        /// </summary>
        private CardValidationViewModel cardValidationViewModel;
        private UserFormViewModel userFormViewModel;
        private EmailVerificationViewModel emailVerificationViewModel;
        private CardConfirmationViewModel cardConfirmationViewModel;
        private NewCardConfirmationViewModel newCardConfirmationViewModel;

        private ICommand closeCommand;
        private ICardStoreManager cardStoreManager;
        private IUserInteraction userInteraction;
        private IActiveCardManager activeCardManager;

        private IOTPVerificationUseCase otpVerificationUseCase;

        /// <summary>
        /// Déclenché lorsque la fenêtre est demandée à se fermer.
        /// </summary>
        public event EventHandler OnRequestClose;


        public CardValidationViewModel CardValidationViewModel
        {
            get => cardValidationViewModel;
            set
            {
                cardValidationViewModel = value;
                OnPropertyChanged(nameof(CardValidationViewModel));
            }
        }

        public UserFormViewModel UserFormViewModel
        {
            get => userFormViewModel;
            set
            {
                userFormViewModel = value;
                OnPropertyChanged(nameof(UserFormViewModel));
            }
        }

        public EmailVerificationViewModel EmailVerificationViewModel
        {
            get => emailVerificationViewModel;
            set
            {
                emailVerificationViewModel = value;
                OnPropertyChanged(nameof(EmailVerificationViewModel));
            }
        }

        public CardConfirmationViewModel CardConfirmationViewModel
        {
            get => cardConfirmationViewModel;
            set
            {
                cardConfirmationViewModel = value;
                OnPropertyChanged(nameof(CardConfirmationViewModel));
            }
        }

        public NewCardConfirmationViewModel NewCardConfirmationViewModel
        {
            get => newCardConfirmationViewModel;
            set
            {
                newCardConfirmationViewModel = value;
                OnPropertyChanged(nameof(NewCardConfirmationViewModel));
            }
        }

        /// <summary>
        /// Created lazily on first access, so later reads return the same RelayCommand instance
        /// bound to ClosePopup.
        /// </summary>
        public ICommand CloseCommand => closeCommand ?? (closeCommand = new RelayCommand(ClosePopup));

        /// <summary>
        /// Current step: 0 is card validation, 1 the user form, 2 email verification. The setter
        /// raises change notification so a bound view follows the step.
        /// </summary>
        private int selectedStepIndex = 0;

        public int SelectedStepIndex
        {
            get => selectedStepIndex;
            set
            {
                selectedStepIndex = value;
                OnPropertyChanged(nameof(SelectedStepIndex));
            }
        }

        /// <summary>
        /// Set in PrepareUserForm from the card status, and only on the non-freemium path;
        /// otherwise it keeps its previous value, false by default. GoToConfirmation reads this
        /// field to choose the confirmation panel.
        /// </summary>
        private bool isCardNew;

        public bool IsCardNew
        {
            get => isCardNew;
            set
            {
                isCardNew = value;
                OnPropertyChanged(nameof(IsCardNew));
            }
        }
        /// <summary>
        /// Guard for GoToConfirmation: once true, further confirmation requests do nothing. Only
        /// the existing-card branch sets it.
        /// </summary>
        private bool cardConfirmed;

        public bool CardConfirmed
        {
            get => cardConfirmed;
            set
            {
                cardConfirmed = value;
                OnPropertyChanged(nameof(CardConfirmed));
            }
        }

        private bool freemiumComfirmed;

        public bool FreemiumComfirmed
        {
            get => freemiumComfirmed;
            set
            {
                freemiumComfirmed = value;
                OnPropertyChanged(nameof(FreemiumComfirmed));
            }
        }

        /// <summary>
        /// Starts hidden; either confirmation branch sets it to false to reveal the panel.
        /// </summary>
        private bool isConfirmedHidden = true;

        public bool IsConfirmedHidden
        {
            get => isConfirmedHidden;
            set
            {
                isConfirmedHidden = value;
                OnPropertyChanged(nameof(IsConfirmedHidden));
            }
        }

        private bool isFreemiumComfirmedHidden;

        public bool IsFreemiumComfirmedHidden
        {
            get => isFreemiumComfirmedHidden;
            set
            {
                isFreemiumComfirmedHidden = value;
                OnPropertyChanged(nameof(IsFreemiumComfirmedHidden));
            }
        }

        /// <summary>
        /// Recorded when step 1 is entered. It decides whether PrepareUserForm refills the form
        /// from the card and is copied into each new EmailVerificationViewModel.
        /// </summary>
        private bool isComingFromFreemium;

        public bool IsComingFromFreemium
        {
            get => isComingFromFreemium;
            set
            {
                isComingFromFreemium = value;
                OnPropertyChanged(nameof(IsComingFromFreemium));
            }
        }

        /// <summary>
        /// Constructeur du ViewModel principal de carte.
        /// Initialise les ViewModels enfants et souscrit aux événements.
        /// </summary>
        public MainCardViewModel(MainViewModel mainViewModel, ICardStoreManager cardStoreManager, IActiveCardManager activeCardManager, IUserInteraction userInteraction, IOTPVerificationUseCase otpVerificationUseCase)
        {
            this.userInteraction = userInteraction;
            this.cardStoreManager = cardStoreManager;
            this.activeCardManager = activeCardManager;

            this.otpVerificationUseCase = otpVerificationUseCase;

            // The validation and form view models are built first, because PrepareUserForm later
            // copies the validated card and its customer into the form.
            cardValidationViewModel = new CardValidationViewModel(mainViewModel, cardStoreManager, userInteraction);
            userFormViewModel = new UserFormViewModel(otpVerificationUseCase, userInteraction);
            cardConfirmationViewModel = new CardConfirmationViewModel(cardStoreManager, activeCardManager);
            NewCardConfirmationViewModel = new NewCardConfirmationViewModel(cardStoreManager, activeCardManager);

            // The validation step's NextStep passes a freemium flag that ProceedToNextStep
            // forwards to HandleStepChanged; its close request ends the dialog directly.
            CardValidationViewModel.NextStep += ProceedToNextStep;
            CardValidationViewModel.ClosePopup += ClosePopup;

            UserFormViewModel.NextStep += OnUserFormSubmit;

            // For both confirmation panels, both "next" and "close" just close the window, since
            // confirmation is the last stage.
            CardConfirmationViewModel.NextStep += ClosePopup;
            CardConfirmationViewModel.ClosePopup += ClosePopup;

            NewCardConfirmationViewModel.NextStep += ClosePopup;
            NewCardConfirmationViewModel.ClosePopup += ClosePopup;

            
            // Resources are loaded here once so the cached strings exist before any culture change
            // fires the handler.
            CultureManager.UICultureChanged += OnLanguageChanged;
            LoadRessources();
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            LoadRessources();
        }

        private void LoadRessources()
        {
            
            okBtn = Resources.OkBtn;
            networkError = Errors.NETWORK_ERROR;
            errorOccurred = Resources.ErrorOccurred;
            somethingWrongTryLater = Errors.SomethingWrongTryLater;
        }

        /// <summary>
        /// Passe à l'étape suivante si les conditions sont remplies.
        /// </summary>
        private void ProceedToNextStep(bool isComingFromFreemium = false)
        {
            // With the cap at 2, a call while on email verification leaves the index unchanged and
            // skips HandleStepChanged.
            if (!CanMoveNext()) { return; }

            SelectedStepIndex++;
            HandleStepChanged(isComingFromFreemium);
        }

        private bool CanMoveNext()
        {
            return SelectedStepIndex < 2;
        }

        /// <summary>
        /// Only entering step 1 needs preparation; step 2's view model is already built by
        /// OnUserFormSubmit before the index moves.
        /// </summary>
        private void HandleStepChanged(bool isComingFromFreemium)
        {
            switch (SelectedStepIndex)
            {
                case 1:
                    IsComingFromFreemium = isComingFromFreemium;
                    PrepareUserForm();
                    break;
                default:
                    break;
            }
        }

        private void PrepareUserForm()
        {
            // On the freemium path the card-based fill is skipped, so the form keeps its current
            // contents and only receives focus.
            if (!IsComingFromFreemium)
            {
                // The card is new only when its status is exactly CardStatus.New; any other status
                // leads to the existing-card confirmation later.
                IsCardNew = CardValidationViewModel.Card.Status == CardStatus.New;
                UserFormViewModel.Card = CardValidationViewModel.Card;
                UserFormViewModel.User = CardValidationViewModel.Card?.Customer;
                UserFormViewModel.FillForm();
            }
            UserFormViewModel.IsFocused = true;
        }


        /// <summary>
        /// Exécuté après soumission du formulaire utilisateur.
        /// Vérifie la disponibilité d'Internet puis passe à la vérification d'e-mail.
        /// </summary>
        private async void OnUserFormSubmit()
        {
            // A fresh instance is created on every submission and replaces the previous one.
            // Handlers are attached to the new instance, and the serial number comes from the
            // validation step.
            EmailVerificationViewModel = new EmailVerificationViewModel(
                cardStoreManager,
                activeCardManager,
                otpVerificationUseCase,
                userInteraction,
                UserFormViewModel.User,
                UserFormViewModel.VerificationId)
            {
                SerialNumber = CardValidationViewModel.FormatGuidSerialNumber,
                IsComingFromFreemium = IsComingFromFreemium,
                IsCardNew = CardValidationViewModel.Card.Status == CardStatus.New
            };

            EmailVerificationViewModel.NextRequested += GoToConfirmation;
            EmailVerificationViewModel.PreviousRequested += GoToPreviousStep;

            // ProceedToNextStep runs only after the awaited check completes, moving the index from
            // 1 to 2.
            await InternetConnectivity.CheckInternetAvailabilityAsync();
            ProceedToNextStep();
        }

        /// <summary>
        /// Affiche une boîte de dialogue d'erreur.
        /// </summary>
        private void ShowErrorPopup(string title, string message)
        {
            // A null or empty message is replaced by the localized "try later" text, so the dialog
            // never shows a blank body.
            if (string.IsNullOrEmpty(message)) { message = somethingWrongTryLater; }
            userInteraction.ShowMessageDialog(title, message, okBtn);
        }

        /// <summary>
        /// Navigue vers l'étape de confirmation finale.
        /// </summary>
        private void GoToConfirmation()
        {
            if (IsConfirmationPending())
            {
                // Reads the field set in PrepareUserForm: a new card shows the freemium
                // confirmation, any other card the standard one.
                if (isCardNew)
                {
                    FreemiumComfirmed = true;
                    IsConfirmedHidden = false;

                    // Queued at Loaded priority so focus is set after the layout pass that follows
                    // showing the panel; the focused element is then on screen.
                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            NewCardConfirmationViewModel.IsFocused = true;
                        }), DispatcherPriority.Loaded);
                }
                else
                {
                    CardConfirmed = true;
                    IsConfirmedHidden = false;

                    Application.Current.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            CardConfirmationViewModel.IsFocused = true;
                        }), DispatcherPriority.Loaded);
                }
            }
        }


        private bool IsConfirmationPending()
        {
            return !CardConfirmed;
        }

        /// <summary>
        /// Revient à l'étape précédente si possible.
        /// </summary>
        private void GoToPreviousStep()
        {
            // From email verification (2) this returns to the user form (1). PrepareUserForm is
            // not re-run, so the form keeps what was entered.
            if (SelectedStepIndex <= 2) SelectedStepIndex--;
        }

        /// <summary>
        /// Ferme la fenêtre modale.
        /// </summary>
        private void ClosePopup()
        {
            // The null-conditional invoke lets the close request pass silently when no view is
            // listening.
            OnRequestClose?.Invoke(this, EventArgs.Empty);
        }

    }
}
