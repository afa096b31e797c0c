/*
 * Binds the logged-in customer's profile from the active card to an editable form, checks its
 * fields with data-annotation attributes and saves edits through the card store. LoadUserProfile
 * refills the form at construction, on card events, when editing is cancelled and after each save
 * attempt. Edit checks connectivity, then UpdateUserAsync either stores the updated user when the
 * email is unchanged, or, after confirmation, sends an email OTP. A returned verification id opens
 * a modal popup whose success handler saves the new email. Localized texts are cached in fields
 * and refreshed when the UI culture changes.
 */
using WeldaTix.ViewModel;
using WeldaTix.Model.Card;
using WeldaTix.Model.Helpers.PhoneNumber;
using WeldaTix.Model.Tooltip;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using WeldaTix.View.SouscriptionView;
using WeldaTix.ViewModel.UserControls;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WeldaTix.ViewModel.Validation;
using WeldaTix.Model.Verification;
using Resources = WeldaTix.Languages.Resources;
using Infralution.Localization.Wpf;


namespace WeldaTix.ViewModel.Souscription
{
    internal class UserProfileViewModel : ViewModelBase
    {
        // Fields
        private string okBtn;
        /// <summary>
        /// These localized strings are filled by UpdateResourceStrings and feed the dialogs shown
        /// by ShowError and ConfirmSendOtp.
        /// </summary>
        private string networkError;
        private string errorOccurred;
        private string confirmationTitle;
        private string somethingWrongTryLater;
        private string confirmationDescription;
        private CountryComboBoxViewModel countryComboBoxViewModel;
        private OTPVerificationViewModel otpVerificationViewModel;
        private ExampleTooltipData _exampleToolTip;
        private ICardStoreManager cardManager;
        private IUserInteraction userInteraction;
        private IActiveCardManager activeCardService;
        private ApplicationLayer.UseCases.IOTPVerificationUseCase otpVerificationUseCase;
        private bool isEditEmailButtonActive;
        private bool isEditingEmail;
        /// <summary>
        /// Becomes true on the first change of Country from any source, including LoadUserProfile
        /// and the combo box, and is never set back to false.
        /// </summary>
        private bool countryEdited;
        private bool isCodeValid;
        private bool isCodeSent;
        private bool isFocused;
        private bool isEditing;
        private string lastName;
        private string firstName;
        private string email;
        private string phone;
        private string company;
        private string country;
        private string city;
        private string address;
        private string activity;
        private string postalCode;
        private string oldEmail;
        private string error;
        private string cancel;
        private string confirm;
        private string edit;
        private string remainingSeconds;
        private string resendFeedback;
        /// <summary>
        /// Holds the id returned by a successful OTP send; it is passed to the verification popup.
        /// </summary>
        private string verificationId;
        private string requiredField;
        private string feedback;

        /// <summary>
        /// Raised by CloseOTPVerificationPopup; OpenEmailVerificationPopup subscribes a handler
        /// that closes the popup window.
        /// </summary>
        public event EventHandler OnCloseRequest;
        public CountryComboBoxViewModel CountryComboBoxViewModel
        {
            get { return countryComboBoxViewModel; }
            set
            {
                if (countryComboBoxViewModel != value)
                {
                    countryComboBoxViewModel = value;
                    OnPropertyChanged(nameof(CountryComboBoxViewModel));
                }
            }
        }
        /// <summary>
        /// Replaced with a new instance each time the verification popup opens.
        /// </summary>
        public OTPVerificationViewModel OTPVerificationViewModel
        {
            get { return otpVerificationViewModel; }
            set
            {
                otpVerificationViewModel = value;
                OnPropertyChanged(nameof(OTPVerificationViewModel));
            }
        }
        public IActiveCardManager ActiveCardManager
        {
            get { return activeCardService; }
            set
            {
                if (activeCardService != value)
                {
                    activeCardService = value;
                    OnPropertyChanged(nameof(ActiveCardManager));
                }
            }
        }
        public ExampleTooltipData ExampleToolTip
        {
            get { return _exampleToolTip; }
            set { _exampleToolTip = value; OnPropertyChanged(nameof(ExampleToolTip)); }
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
        public bool IsEditing
        {
            get { return isEditing; }
            set
            {
                isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
            }
        }
        public bool IsEditingEmail
        {
            get { return isEditingEmail; }
            set
            {
                isEditingEmail = value;
                OnPropertyChanged(nameof(IsEditingEmail));
            }
        }
        public bool IsEditEmailButtonActive
        {
            get { return isEditEmailButtonActive; }
            set
            {
                isEditEmailButtonActive = value;
                OnPropertyChanged(nameof(IsEditEmailButtonActive));
            }
        }
        /// <summary>
        /// The Required attributes on these properties are what CanSubmit evaluates; an empty
        /// string fails them as well as null.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string LastName
        {
            get => lastName;
            set
            {
                lastName = value;
                OnPropertyChanged(nameof(LastName));
                // After validating, the setter raises CanSubmit and asks WPF to requery
                // CanExecute, so bound commands re-evaluate at once.
                Validate(nameof(LastName), lastName);
                OnPropertyChanged(nameof(CanSubmit));
                CommandManager.InvalidateRequerySuggested();
            }
        }
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string FirstName
        {
            get => firstName;
            set
            {
                firstName = value;
                OnPropertyChanged(nameof(FirstName));
                Validate(nameof(FirstName), firstName);
                OnPropertyChanged(nameof(CanSubmit));
                CommandManager.InvalidateRequerySuggested();
            }
        }
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        [RegularExpression(@"^[^@\s]+@[^@\s]+\.[^@\s]+$",
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.InvalidEmail))]
        public string Email
        {
            get => email;
            set
            {
                email = value;
                OnPropertyChanged(nameof(Email));
                Validate(nameof(Email), email);
                OnPropertyChanged(nameof(CanSubmit));
                CommandManager.InvalidateRequerySuggested();
            }
        }
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        [PhoneValidation(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.InvalidPhone))]
        public string Phone
        {
            get => phone;
            set
            {
                phone = value;
                OnPropertyChanged(nameof(Phone));
                Validate(nameof(Phone), phone);
                OnPropertyChanged(nameof(CanSubmit));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string Company
        {
            get => company;
            set
            {
                company = value;
                OnPropertyChanged(nameof(Company));
                Validate(nameof(Company), company);
                OnPropertyChanged(nameof(CanSubmit));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Activity and Address carry no attributes, so they never block CanSubmit, and their
        /// setters do not raise it.
        /// </summary>
        public string Activity
        {
            get => activity;
            set
            {
                activity = value;
                OnPropertyChanged(nameof(Activity));
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string PostalCode
        {
            get => postalCode;
            set
            {
                postalCode = value;
                OnPropertyChanged(nameof(PostalCode));
                Validate(nameof(PostalCode), postalCode);
                OnPropertyChanged(nameof(CanSubmit));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public string Address
        {
            get => address;
            set
            {
                address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        public string RequiredField
        {
            get => requiredField;
            set
            {
                requiredField = value;
                OnPropertyChanged(nameof(RequiredField));
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string City
        {
            get => city;
            set
            {
                city = value;
                OnPropertyChanged(nameof(City));
                Validate(nameof(City), city);
                OnPropertyChanged(nameof(CanSubmit));
                CommandManager.InvalidateRequerySuggested();
            }
        }
        /// <summary>
        /// This attribute applies to Country despite the blank line between them.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]

        public string Country
        {
            get => country;
            set
            {
                // The equality guard means countryEdited, validation and notifications run only on
                // a real change; SetCountry and LoadUserProfile both go through here.
                if (country != value)
                {
                    countryEdited = true;
                    country = value;
                    OnPropertyChanged(nameof(Country));
                    OnPropertyChanged(nameof(IsCountryEmpty));
                    Validate(nameof(Country), country);
                    OnPropertyChanged(nameof(CanSubmit));
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }
        /// <summary>
        /// Example: on start Country is null and countryEdited is false, so this is false; once a
        /// load sets "FR" and the user then clears the selection, it becomes true.
        /// </summary>
        public bool IsCountryEmpty => string.IsNullOrEmpty(Country) && countryEdited;
        public string OldEmail
        {
            get => oldEmail;
            set
            {
                oldEmail = value;
                OnPropertyChanged(nameof(OldEmail));
            }
        }

        /// <summary>
        /// Each read runs the full validation again; with validateAllProperties set to true, the
        /// regular expression and phone checks run too, not only Required.
        /// </summary>
        public bool CanSubmit
        {
            get
            {
                var validationResults = new List<ValidationResult>();
                var context = new ValidationContext(this);
                bool isValid = Validator.TryValidateObject(this, context, validationResults, true);
                return isValid;
            }
        }

        /// <summary>
        /// UpdateResourceStrings writes the edit and cancel fields directly, which raises no change
        /// notification for EditResx or Cancel.
        /// </summary>
        public string EditResx
        {
            get => edit;
            set
            {
                edit = value;
                OnPropertyChanged(nameof(EditResx));
            }
        }

        public string Cancel
        {
            get => cancel;
            set
            {
                cancel = value;
                OnPropertyChanged(nameof(Cancel));
            }
        }

        public string RemainingSeconds
        {
            get => remainingSeconds;
            set
            {
                remainingSeconds = value;
                OnPropertyChanged(nameof(RemainingSeconds));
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
        /// <summary>
        /// Receives the OTP send failure message from HandleError, is shown by
        /// SendOtpAndShowVerificationAsync and is cleared when the popup closes.
        /// </summary>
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

        // Commands
        public ICommand ToggleEditCommand { get; }
        public ICommand EditCommand { get; }

        // Constructor
        public UserProfileViewModel(ICardStoreManager cardStoreService,
            IActiveCardManager activeCardManager,
            ApplicationLayer.UseCases.IOTPVerificationUseCase otpVerificationUseCase,
            IUserInteraction userInteraction
            )
        {
            cardManager = cardStoreService;
            ActiveCardManager = activeCardManager;
            this.userInteraction = userInteraction;
            this.otpVerificationUseCase = otpVerificationUseCase;
            CountryComboBoxViewModel = new CountryComboBoxViewModel();
            // AsyncRelayCommand from the MVVM toolkit reports CanExecute as false while a run is
            // in progress by default, so Edit cannot overlap itself.
            EditCommand = new CommunityToolkit.Mvvm.Input.AsyncRelayCommand(Edit);
            ToggleEditCommand = new RelayCommand(ToggleEdit);

            // Any update or switch of the card reloads the form, which also overwrites unsaved
            // edits.
            cardManager.CardStatsWasUpdated += LoadUserProfile;
            ActiveCardManager.CurrentCardWasUpdated += LoadUserProfile;
            ActiveCardManager.CurrentCardWasChanged += LoadUserProfile;
            CountryComboBoxViewModel.SelectedItemChanged+= SetCountry;
            CultureManager.UICultureChanged += OnLanguageChanged;
            // The strings must be loaded before LoadUserProfile, because its catch block calls
            // ShowError, which needs errorOccurred, okBtn and the fallback message.
            UpdateResourceStrings();
            LoadUserProfile();
        }
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateResourceStrings();
        }
        private void UpdateResourceStrings()
        {
            edit = Resources.Edit;
            okBtn = Resources.OkBtn;
            cancel = Resources.Cancel;
            confirm = Resources.Confirm;
            networkError = WeldaTix.Languages.Errors.NETWORK_ERROR;
            RequiredField = Resources.RequiredField;
            errorOccurred = Resources.ErrorOccurred;
            resendFeedback = Resources.ResendFeedback;
            confirmationTitle = Resources.Confirmation;
            somethingWrongTryLater = WeldaTix.Languages.Errors.SomethingWrongTryLater;
            confirmationDescription = Resources.ConfirmationSendOTPDescription;
            // The phone example tooltip is rebuilt so that it follows the new language.
            ExampleToolTip = TooltipFactory.CreatePhoneExample();

        }
        private void SetCountry()
        {
            // No selection gives a null Country, which then fails Required and disables CanSubmit.
            Country = CountryComboBoxViewModel.SelectedItem?.Code;
        }
        private void LoadUserProfile()
        {
            try
            {
                // When no user is logged in, the fields keep whatever they held before.
                if (ActiveCardManager.IsLoggedIn)
                {
                    var user = ActiveCardManager.CurrentCard.Customer;
                    if (user is not null)
                    {
                        LastName = user.LastName;
                        FirstName = user.FirstName;
                        Email = user.Email;
                        Phone = user.Phone;
                        Activity = user.Activity;
                        Company = user.Company;
                        Address = user.Street;
                        Country = user.Country;
                        City = user.City;
                        PostalCode = user.PostalCode;
                        OldEmail = user.Email;
                        // Keeps the combo box in step with the loaded country code.
                        CountryComboBoxViewModel.SetSelectedItem(user.Country);
                    }
                    else
                    {
                        // The chained assignment runs its setters from PostalCode back to
                        // LastName, and each one validates, so every required field reports as
                        // empty.
                        LastName = FirstName = Email = Phone = Company = Activity =
                            Address = Country = City = PostalCode = string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                // A null message makes ShowError fall back to the generic try-later text.
                ShowError(null);
            }
        }
        /// <summary>
        /// Null or empty messages are replaced by the localized try-later text; the title and
        /// button come from the cached resource strings.
        /// </summary>
        private void ShowError(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                message = somethingWrongTryLater;
            }

            userInteraction.ShowMessageDialog(errorOccurred, message, okBtn);
        }
        /// <summary>
        /// The first call enters edit mode; the next one reloads the stored profile, discarding
        /// unsaved input, and leaves edit mode. No await occurs, so it runs synchronously.
        /// </summary>
        private async void ToggleEdit()
        {
            if (!IsEditing)
            {
                IsFocused = true;
                IsEditing = true;
                IsEditingEmail = false;
                return;
            }
            LoadUserProfile();
            IsFocused = false;
            IsEditing = false;
            IsEditingEmail = false;
        }
        /// <summary>
        /// When offline, the network error is shown and edit mode stays on. When online but logged
        /// out, edit mode is left without saving.
        /// </summary>
        private async Task Edit()
        {
            if (await InternetConnectivity.CheckInternetAvailabilityAsync())
            {
                if (ActiveCardManager.IsLoggedIn)
                {
                    await UpdateUserAsync();
                }
                // These flags are cleared only after UpdateUserAsync returns, which includes
                // waiting for the modal OTP popup to close.
                IsEditing = false;
                IsEditingEmail = false;
            }
            else
            {
                ShowError(networkError);
            }
        }
        private async Task UpdateUserAsync()
        {
            try
            {
                // The card is fetched fresh from the store, so the email comparison below uses the
                // stored customer, not the cached CurrentCard.
                var guid = ActiveCardManager.CurrentCard.Id;
                var result = await cardManager.GetCard(guid);
                // A failed GetCard result shows no message; the finally block still reloads the
                // form.
                if (result.IsSuccess)
                {
                    var card = result.Value;
                    var existingUser = card.Customer;

                    if (existingUser.Email == Email)
                    {
                        var user = CreateUpdatedUser(existingUser);
                        var res = await cardManager.AssignUserToCard(card.Id, user);

                        if (!res.IsSuccess)
                        {
                            // A result without a message falls back to a fixed English text rather
                            // than a localized one.
                            ShowError(res.Message ?? "Failed to update user profile.");
                            return;
                        }
                    }
                    else
                    {
                        await ConfirmAndSendOtpAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
            finally
            {
                // Reloading here makes the form show the stored values after a success, a failure,
                // a declined confirmation or a finished OTP flow.
                LoadUserProfile();
            }
        }

        private UserFormModel CreateUpdatedUser(UserFormModel existingUser)
        {
            // The stored email is always kept here. Blank required values fall back to the stored
            // ones, while Activity and Address pass through as typed, so clearing them clears the
            // stored values. The phone is normalized first, and a blank result keeps the stored
            // number.
            return new UserFormModel(
                UseOrFallback(LastName, existingUser.LastName),
                UseOrFallback(FirstName, existingUser.FirstName),
                UseOrFallback(Company, existingUser.Company),
                Activity,
                new AddressModel
                {
                    Country = UseOrFallback(Country, existingUser.Country),
                    City = UseOrFallback(City, existingUser.City),
                    Street = Address,
                    PostalCode = UseOrFallback(PostalCode, existingUser.PostalCode)
                },
                UseOrFallback(PhoneNumberNormalizer.Normalize(Phone), existingUser.Phone),
                existingUser.Email,
                existingUser.Consents);
        }

        /// <summary>
        /// Example: ("  ", "Smith") returns "Smith", and ("Doe", "Smith") returns "Doe"; null,
        /// empty or whitespace all count as blank.
        /// </summary>
        private static string UseOrFallback(string value, string fallback)
            => !string.IsNullOrWhiteSpace(value) ? value : fallback;

        /// <summary>
        /// Declining returns without sending anything; the caller's finally then reloads the form
        /// and restores the stored email.
        /// </summary>
        private async Task ConfirmAndSendOtpAsync()
        {
            if (!ConfirmSendOtp())
                return;

            await SendOtpAndShowVerificationAsync();
        }
        private bool ConfirmSendOtp()
        {
            // The arguments are the title, description, confirm text and cancel text, in that
            // order.
            return userInteraction.Confirm(confirmationTitle,confirmationDescription,confirm, cancel);
        }
        private async Task SendOtpAndShowVerificationAsync()
        {
            // If sending fails, the error is shown and the popup does not open.
            verificationId = null;
            // verificationId was cleared just before, so an id left over from an earlier send
            // cannot open the popup. An exception thrown by the send goes up to UpdateUserAsync's
            // catch.
            await SendOTPAsync();
            if (string.IsNullOrEmpty(verificationId))
            {
                ShowError(Error);
                return;
            }
            OpenEmailVerificationPopup();
        }
        private void OpenEmailVerificationPopup()
        {
            // Each opening builds a new verification model bound to the current Email and
            // verificationId.
            InitializeOTPVerificationViewModel();

            var popupUI = new EmailVerificationPopupView
            {
                DataContext = OTPVerificationViewModel
            };

            // SingleOrDefault throws if more than one window reports itself as active; with none,
            // the popup has no owner.
            var activeOwner = Application.Current.Windows
                .OfType<Window>()
                .SingleOrDefault(w => w.IsActive);

            // The overlay takes the main window's current size and uses black at alpha 128 of 255,
            // about half opacity, behind a fixed 460 by 380 white card that hosts the view.
            var popupWindow = new Window
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                ShowInTaskbar = false,
                Background = System.Windows.Media.Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                Owner = activeOwner,
                Width = Application.Current.MainWindow.ActualWidth,
                Height = Application.Current.MainWindow.ActualHeight,
                Content = new System.Windows.Controls.Grid
                {
                    Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 0, 0, 0)),
                    Children =
            {
                new System.Windows.Controls.Border
                {
                    Width = 460,
                    Height = 380,
                    Background = System.Windows.Media.Brushes.White,
                    CornerRadius = new CornerRadius(6),
                    Child =popupUI
                }
            }
                }
            };

            // A closing handler is added on each opening; raising OnCloseRequest is the only way
            // the code shown here closes the popup.
            OnCloseRequest += (s, e) => popupWindow.Close();

            // After the popup closes, the main window is activated and focused again so input
            // returns to it.
            popupWindow.Closed += (s, e) =>
            {
                var mainWindow = Application.Current.MainWindow;
                if (mainWindow != null)
                {
                    mainWindow.Activate();
                    mainWindow.Focus();
                }
            };

            // ShowDialog blocks until the window closes, which keeps the caller's await chain and
            // Edit waiting here.
            popupWindow.ShowDialog();
        }
        private void InitializeOTPVerificationViewModel()
        {
            OTPVerificationViewModel = new OTPVerificationViewModel(otpVerificationUseCase, userInteraction,Email, verificationId)
            {
            };
            // On success the new email is saved, and then the popup is closed through
            // SaveNewEmail.
            OTPVerificationViewModel.OnVerificationSuccess += async () =>
            {
                await SaveNewEmail();
            };
            OTPVerificationViewModel.OnCloseRequest += CloseOTPVerificationPopup;

        }

        private void CloseOTPVerificationPopup()
        {
            // Error is cleared so that the next verification attempt does not show an old message.
            Error = string.Empty;
            OnCloseRequest?.Invoke(this, EventArgs.Empty);
        }
        private async Task SendOTPAsync()
        {
            var request = BuildVerificationRequest();
            // On success, the response's Message carries the verification id rather than display
            // text.
            var response = await otpVerificationUseCase.SendOTPAsync(request);

            if (!response.IsSuccess)
            {
                HandleError(response.Message);
                return;
            }
            verificationId = response.Message;
        }
        private VerificationRequest BuildVerificationRequest()
        {
            var culture = CultureManager.UICulture.ToString();
            // The recipient is the new email typed in the form; the culture is the current UI
            // culture name, such as "en-US".
            return new VerificationRequest
            {
                Recipient = Email,
                Channel = "email",
                Culture = culture
            };
        }
        private void HandleError( string message)
        {
            // A null message falls back to the localized try-later text.
            IsCodeValid = false;
            Error = message ?? somethingWrongTryLater;
        }
        private async Task SaveNewEmail()
        {
            await SaveVerifiedEmail();
            CloseOTPVerificationPopup();
        }
        /// <summary>
        /// Fetches the card again and stores the user with the verified email from the form. The
        /// form is reloaded after success, failure or a failed fetch, but not when an exception is
        /// thrown.
        /// </summary>
        private async Task SaveVerifiedEmail()
        {
            try
            {
                var guid = ActiveCardManager.CurrentCard.Id;
                var result = await cardManager.GetCard(guid);

                if (result.IsSuccess)
                {
                    var card = result.Value;
                    var existingUser = card.Customer;

                    var updatedUser = UpdateUserWithEmail(existingUser);
                    var assignmentResult = await cardManager.AssignUserToCard(card.Id, updatedUser);

                    if (!assignmentResult.IsSuccess)
                    {
                        ShowError(assignmentResult.Message ?? "Failed to update user profile.");
                    }
                }

                LoadUserProfile();
            }
            catch (Exception ex)
            {
                ShowError("Unexpected error: " + ex.Message);
            }
        }
        /// <summary>
        /// Matches CreateUpdatedUser except that the email comes from the form, falling back to the
        /// stored one when it is blank.
        /// </summary>
        private UserFormModel UpdateUserWithEmail(UserFormModel existingUser)
        {
            return new UserFormModel(
                UseOrFallback(LastName, existingUser.LastName),
                UseOrFallback(FirstName, existingUser.FirstName),
                UseOrFallback(Company, existingUser.Company),
                Activity,
                new AddressModel
                {
                    Country = UseOrFallback(Country, existingUser.Country),
                    City = UseOrFallback(City, existingUser.City),
                    Street = Address,
                    PostalCode = UseOrFallback(PostalCode, existingUser.PostalCode)
                },
                UseOrFallback(PhoneNumberNormalizer.Normalize(Phone), existingUser.Phone),
                UseOrFallback(Email , existingUser.Email),
                existingUser.Consents);
        }
    }
}
