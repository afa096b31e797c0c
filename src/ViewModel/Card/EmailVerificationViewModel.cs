/*
 * Links a user to a card once the emailed one-time code is confirmed, then makes that card the
 * active one and raises NextRequested. An OTPVerificationViewModel built from the user's email and
 * the verification ID handles code entry; its success event triggers the assignment through the
 * card store manager and the activation through the active card manager. Failures are shown inline
 * through Error and IsCodeValid, and some also as dialogs. SerialNumber, IsCardNew and
 * IsComingFromFreemium are read during activation, so they must be set before verification
 * succeeds.
 */
using WeldaTix.ViewModel;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Exceptions;
using WeldaTix.Languages;
using WeldaTix.Model.Card;
using WeldaTix.Model.Extensions;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using WeldaTix.ViewModel.UserControls;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Card
{
    internal class EmailVerificationViewModel : ViewModelBase
    {
        #region Resources

        private string somethingWrongTryLater;

        private string okBtn;

        private string feedback;

        private string emailSent;

        private string errorOccurred;

        private string emailSentSuccessfully;

        #endregion Resources

        #region members

        private IOTPVerificationUseCase otpVerificationUseCase;

        private IActiveCardManager activeCardManager;

        private IUserInteraction userInteraction;

        private ICardStoreManager cardManager;

        private OTPVerificationViewModel otpVerificationViewModel;

        private UserFormModel user;

        private Guid serialNumber;

        private string error;

        private bool isCodeValid;

        private bool isComingFromFreemium;

        #endregion members

        #region ScreenState

        public event Action FirstStepRequested;

        public event Action PreviousRequested;

        public event Action NextRequested;

        /// <summary>
        /// Cleared when assignment succeeds but the notification failed, which suppresses the
        /// email-sent dialog afterwards.
        /// </summary>
        public bool IsCardNew { get; set; }

        public bool IsComingFromFreemium
        {
            get => isComingFromFreemium;
            set
            {
                isComingFromFreemium = value;
                OnPropertyChanged(nameof(IsComingFromFreemium));
            }
        }

        #endregion ScreenState

        #region Bonded Properties

        public UserFormModel User
        {
            get => user;

            set
            {
                user = value;

                OnPropertyChanged(nameof(User));
            }
        }

        public OTPVerificationViewModel OTPVerificationViewModel
        {
            get => otpVerificationViewModel;

            set
            {
                otpVerificationViewModel = value;
                OnPropertyChanged(nameof(OTPVerificationViewModel));
            }
        }

        /// <summary>
        /// Card to assign and activate; read by both AssignUserToCard and SetActiveCard.
        /// </summary>
        public Guid SerialNumber
        {
            get => serialNumber;
            set
            {
                serialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        public string Error
        {
            get => error;

            set
            {
                error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        public string Feedback
        {
            get => feedback;

            set
            {
                feedback = value;
                OnPropertyChanged(nameof(Feedback));
            }
        }

        public bool IsCodeValid
        {
            get => isCodeValid;

            set
            {
                isCodeValid = value;

                OnPropertyChanged(nameof(IsCodeValid));
            }
        }

        #endregion Bonded Properties

        #region Ui Command

        private ICommand goBackCommand;

        /// <summary>
        /// Raises PreviousRequested directly; no state is reset here.
        /// </summary>
        public ICommand GoBackCommand =>
           goBackCommand ??= new RelayCommand(() => { PreviousRequested?.Invoke(); });

        #endregion Ui Command

        #region Constructor

        public EmailVerificationViewModel(ICardStoreManager cardManager, IActiveCardManager activeCardManager, IOTPVerificationUseCase otpVerificationUseCase, IUserInteraction userInteraction, UserFormModel user, string verificationId)
        {
            this.cardManager = cardManager;
            this.userInteraction = userInteraction;
            this.activeCardManager = activeCardManager;
            this.otpVerificationUseCase = otpVerificationUseCase;

            User = user;
            OTPVerificationViewModel = new OTPVerificationViewModel(otpVerificationUseCase, userInteraction, user.Email, verificationId);
            // Runs as an async event handler; ActivateCardAsync reports assignment and activation
            // failures itself.
            OTPVerificationViewModel.OnVerificationSuccess += async () => await ActivateCardAsync();

            Infralution.Localization.Wpf.CultureManager.UICultureChanged += OnLanguageChanged;
           
            LoadRessources();

            // Starts valid so no error shows before the first attempt.
            IsCodeValid = true;
        }

        #endregion Constructor
        
        #region Methods
        private void OnLanguageChanged(object sender, EventArgs e) =>
            LoadRessources();

        private void LoadRessources()
        {
            okBtn = Resources.OkBtn;
            emailSent = Resources.EmailSent;
            errorOccurred = Resources.ErrorOccurred;
            somethingWrongTryLater = Errors.SomethingWrongTryLater;
            emailSentSuccessfully = Resources.EmailSentSuccessfully;
        }

        private async Task ActivateCardAsync()
        {
            var result = await AssignUserToCard();

            // A failed assignment stops here, and the card is not activated.
            if (!result.IsSuccess)
            {
                HandleError(result.Message); 
            }
            else
            {
                // The email-sent notice appears only for a new freemium card whose notification
                // went out.
                if (IsComingFromFreemium && IsCardNew)
                {
                    userInteraction.ShowMessageDialog(emailSent, emailSentSuccessfully, okBtn);
                }
                
                // Activation errors are shown inline and skip NextRequested.
                try
                {
                    await SetActiveCard();
                }
                catch (Exception ex)
                {
                    HandleError(ex.Message);
                    return;
                }
                GoToNextStep();
            }
        }

        private void HandleError(string message)
        {
            IsCodeValid = false;
            // Only a null message falls back to the generic text.
            Error = message ?? somethingWrongTryLater;
        }

        private async Task SetActiveCard()
        {
            await activeCardManager.SetCardAsync(SerialNumber);
        }

        private async Task<Result> AssignUserToCard()
        {
            try
            {
                var result = await cardManager.AssignUserToCard(SerialNumber, User);

                if (result.IsSuccess)
                    return Result.Success();

                return Result.Fail(result.Message);
            }
            catch (HttpServiceException ex)
            {
                // A NOTIFICATION_FAILURE error counts as a successful assignment: the dialog
                // reports it, IsCardNew is cleared so no email-sent notice follows, and activation
                // proceeds.
                if (ex.ErrorCode == "NOTIFICATION_FAILURE")
                {
                    userInteraction
                    .ShowMessageDialog(errorOccurred, ex.Message, okBtn);
                    IsCardNew = false;
                    return Result.Success();
                }   

                // Other HTTP errors fail without a dialog, leaving the inline error to
                // ActivateCardAsync.
                return Result.Fail(ex.Message);
                
            }
            catch (Exception ex)
            {
                // Unexpected errors get a dialog here and also the inline error set by the caller.
                userInteraction
                    .ShowMessageDialog(errorOccurred, ex.Message, okBtn);

                return Result.Fail(ex.Message);
            }
        }

        private void GoToNextStep()
        {
            NextRequested?.Invoke();
        }

        #endregion Methods
    }
}
