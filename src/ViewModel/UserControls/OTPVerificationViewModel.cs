/*
 * Handles entry of a six-digit one-time code sent by email. Six digit properties share one array,
 * and Otp joins them into the code that VerifyOtpAsync sends with the current verification id. On
 * success an event tells the owner. An OTPVerificationException appears inline through HasError
 * and ErrorMessage, and any other exception appears in a message dialog. ResendOtpAsync requests a
 * new code, takes the new verification id from the reply and shows a 30-second countdown while
 * IsResendInProgress is true. Closing only raises an event, and localized strings reload when the
 * UI culture changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Infralution.Localization.Wpf;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Exceptions;
using WeldaTix.Languages;
using WeldaTix.Model.Helpers.CountDown;
using WeldaTix.Model.Utilities;
using WeldaTix.Model.Verification;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.UserControls
{
    public class OTPVerificationViewModel : ViewModelBase
    {
        public event Action OnCloseRequest;
        public event Action OnVerificationSuccess;
        public event Action OnResendRequest;
        public ICommand VerifyOtpCommand { get; }
        public ICommand ResendOtpCommand { get; }        
        public ICommand CloseCommand { get; }

        private readonly IUserInteraction userInteraction;
        private readonly IOTPVerificationUseCase otpVerificationUseCase;
        private string recipientEmail;
        private string verificationId;
        /// <summary>
        /// Index 0 to 5 backs Digit1 to Digit6; a slot stays null until its digit is set.
        /// </summary>
        private string[] otpDigits = new string[6];
        private string statusMessage;
        private string errorMessage;
        private string okBtn;
        private string errorTitle;
        private string resendFeedback;
        private string genericErrorMessage;        

        private string resendCountdownSeconds;

        private bool isBusy;
        private bool hasError ;
        private bool isFocused;
        private bool isResendInProgress;

        public string Digit1
        {
            get { return otpDigits[0]; }
            set
            {
                otpDigits[0] = value;
                OnPropertyChanged(nameof(Digit1));
            }
        }
        public string Digit2
        {
            get { return otpDigits[1]; }
            set
            {
                otpDigits[1] = value;
                OnPropertyChanged(nameof(Digit2));
            }
        }
        public string Digit3
        {
            get { return otpDigits[2]; }
            set
            {
                otpDigits[2] = value;
                OnPropertyChanged(nameof(Digit3));
            }
        }
        public string Digit4
        {
            get { return otpDigits[3]; }
            set
            {
                otpDigits[3] = value;
                OnPropertyChanged(nameof(Digit4));
            }
        }
        public string Digit5
        {
            get { return otpDigits[4]; }
            set
            {
                otpDigits[4] = value;
                OnPropertyChanged(nameof(Digit5));
            }
        }
        public string Digit6
        {
            get { return otpDigits[5]; }
            set
            {
                otpDigits[5] = value;
                OnPropertyChanged(nameof(Digit6));
            }
        }

        /// <summary>
        /// string.Join treats null entries as empty, so digits "1","2",null,"4","5","6" produce
        /// "12456", five characters long.
        /// </summary>
        public string Otp
        {
            get
            {
                if (otpDigits == null || otpDigits.Length == 0)
                    return null;

                return string.Join("", otpDigits);
            }
        }

        public string ResendCountdownSeconds
        {
            get { return resendCountdownSeconds; }
            set
            {
                resendCountdownSeconds = value;
                OnPropertyChanged(nameof(ResendCountdownSeconds));
            }
        }

        public bool HasError
        {
            get { return hasError; }
            set
            {
                hasError = value;
                OnPropertyChanged(nameof(HasError));

            }
         }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            
            }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));

            }
        }
       
        /// <summary>
        /// IsNotBusy is derived from this value, so both names are raised to keep bindings on
        /// either one current.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                    OnPropertyChanged(nameof(IsNotBusy));
                }
            }
        }

        public bool IsNotBusy
        {
            get { return !IsBusy; }
        }
               

        /// <summary>
        /// IsNotSending is derived from this value, so it is raised along with it.
        /// </summary>
        public bool IsResendInProgress
        {
            get { return isResendInProgress; }
            set
            {
                if (isResendInProgress != value)
                {
                    isResendInProgress = value;
                    OnPropertyChanged(nameof(IsResendInProgress));
                    OnPropertyChanged(nameof(IsNotSending));
                }
            }
        }

        public bool IsNotSending
        {
            get { return !IsResendInProgress; }
        }

        public bool IsFocused
        {
            get { return isFocused; }
            set
            {
                if (isFocused != value)
                {
                    isFocused = value;
                    OnPropertyChanged(nameof(IsFocused));
                }
            }
        }

        /// <summary>
        /// The localized texts are loaded here so the error title, button text and fallback message
        /// exist before any command can fail.
        /// </summary>
        public OTPVerificationViewModel(IOTPVerificationUseCase otpVerificationUseCase,IUserInteraction userInteraction,string email,string verificationId)
        {
            IsFocused = true;
            recipientEmail = email;
            this.verificationId = verificationId;
            this.userInteraction = userInteraction;
            this.otpVerificationUseCase=otpVerificationUseCase;
            VerifyOtpCommand = new AsyncRelayCommand(VerifyOtpAsync);
            ResendOtpCommand = new AsyncRelayCommand(ResendOtpAsync);
            CloseCommand = new WeldaTix.ViewModel.RelayCommand(ClosePopup);
            CultureManager.UICultureChanged += OnLanguageChanged;
            LoadLocalizedTexts();
        }

        void ClosePopup()
        {
            OnCloseRequest?.Invoke();
        }

        void OnLanguageChanged(object sender, EventArgs e)
        {
           LoadLocalizedTexts();
        }

        private void LoadLocalizedTexts()
        {
            okBtn = Resources.OkBtn;
            errorTitle = Resources.ErrorOccurred;
            resendFeedback = Resources.ResendFeedback;
            genericErrorMessage = Errors.SomethingWrongTryLater;        
            
        }

        private void NotifyVerificationSucceeded()
        {
            OnVerificationSuccess?.Invoke();
        }

        /// <summary>
        /// The finally block clears IsBusy even when a call throws; a result that is not a success
        /// and raises no exception changes nothing visible.
        /// </summary>
        private async Task VerifyOtpAsync()
        {
            try
            {
                IsBusy = true;

                var verifyOtpResult = await otpVerificationUseCase.VerifyOTPAsync(verificationId, Otp);
                if(verifyOtpResult.IsSuccess)
                {                   
                   NotifyVerificationSucceeded();                  
                }
                

            }
            catch (OTPVerificationException ex)
            {
                // Verification failures stay inline next to the digits, unlike other exceptions,
                // which open a dialog.
                SetErrorState(ex.Message);
            }
            catch (Exception ex)
            {
                ShowErrorDialog(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// A null message falls back to the generic text; nothing in this class sets HasError back
        /// to false.
        /// </summary>
        private void SetErrorState(string message)
        {
            HasError = true;
            ErrorMessage = message ?? genericErrorMessage;
        }

        /// <summary>
        /// Both null and empty messages are replaced by the generic text before the dialog opens.
        /// </summary>
        private void ShowErrorDialog(string message)
        {
            if (string.IsNullOrEmpty(message))
                message = genericErrorMessage;

            userInteraction.ShowMessageDialog(
                errorTitle,
                message,
                okBtn
            );
        }       

        /// <summary>
        /// A failed send that throws no exception leaves the countdown and status message
        /// unchanged.
        /// </summary>
        private async Task ResendOtpAsync()
        {
            try
            {

                var otpRequest=CreateOtpRequest();
                
                var result=await otpVerificationUseCase.SendOTPAsync(otpRequest);
                if (result.IsSuccess) {
                    // The code just mailed belongs to the verification id the send returns.
                    verificationId = result.Message;
                    // The in-progress flag is set only after a successful send and stays true
                    // while the countdown is awaited.
                    IsResendInProgress = true;
                    StatusMessage = resendFeedback;
                    // The callback formats each value it receives, so 12 becomes "12 s".
                    await SecondCountdown.StartAsync(30, s => ResendCountdownSeconds = $"{s} s");                    
                }
               
                
            }
            catch (Exception)
            {
                // Any failure, including one during the countdown, shows the generic message
                // inline rather than the exception text.
                SetErrorState(null);
            }
            finally
            {
                IsResendInProgress = false;
                // Runs after success or failure, re-enabling the resend action and blanking the
                // countdown text.
                ResendCountdownSeconds = string.Empty;
                
            }
        }

        /// <summary>
        /// The request always uses the email channel and carries the current UI culture name, such
        /// as "fr-CA", taken when the request is built.
        /// </summary>
        private VerificationRequest CreateOtpRequest()
        {
            string culture=CultureManager.UICulture.ToString();
            return new VerificationRequest
            {
                Recipient = recipientEmail,
                Channel = "email",
                Culture = culture
            };
        }


    }
} 
