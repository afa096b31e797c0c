/*
 * Drives a WPF customer form that shows an existing user's details masked, tracks which fields the
 * person actually retypes, validates them with data annotations, and sends an email one-time code
 * before building the final user. FillForm (also run by the Skip command) pushes masked values
 * through the property setters, restores the unmasked email and phone, and then clears every
 * edited flag. Each setter decides whether typing over a masked value counts as an edit. Submit
 * runs VerifyEmail, which builds the request, sends the code, stores the returned id, then
 * CreateUser picks typed or original values per field and NextStep is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Infralution.Localization.Wpf;
using WeldaTix.ApplicationLayer.UseCases;
using WeldaTix.Languages;
using WeldaTix.Model.Card;
using WeldaTix.Model.Helpers.PhoneNumber;
using WeldaTix.Model.Tooltip;
using WeldaTix.Model.Utilities;
using WeldaTix.Model.Utilities.Masker;
using WeldaTix.Model.Verification;
using WeldaTix.View.UserControls;
using WeldaTix.ViewModel.Rapport;
using WeldaTix.ViewModel.UserControls;
using WeldaTix.ViewModel.Validation;
using WeldaTix.Model;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.Card
{
    internal class UserFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Localized button and title text for the error dialog, cached here and refreshed by
        /// UpdateResourceStrings whenever the UI culture changes.
        /// </summary>
        private string okBtn;
        private string errorOccurred;

        #region Attributes
        private CardModel card;
        private UserFormModel user;
        private ExampleTooltipData exampleToolTip;
        private CountryComboBoxViewModel countryComboBoxViewModel;
        private readonly IOTPVerificationUseCase? otpVerificationUseCase;
        private readonly IUserInteraction? userInteraction;

        // Fields
        private string lastName, firstName, company, activity, phone, postalCode;
        private string email, city, country, street;
        private bool privacyPolicy, shareMyInfo, isFocused;
        /// <summary>
        /// Edited flags are false right after FillForm; a setter turns its flag on when the field
        /// changes. CreateUser reads them to choose between the typed value and the stored
        /// original.
        /// </summary>
        private bool lastNameEdited, firstNameEdited, companyEdited, activityEdited, emailEdited;
        private bool phoneEdited, streetEdited, cityEdited, countryEdited, postalCodeEdited;
        private bool isBusy;
        /// <summary>
        /// Unmasked email and phone, used in place of the masked text whenever the field has not
        /// been edited.
        /// </summary>
        private string realEmail, realPhone;

        // Validation state
        private string requiredField;

        // Relay commands
        private ICommand privacyPolicyCommand, termsAndConditionsCommand, submit, skip;
        #endregion

        #region Properties
        /// <summary>
        /// Filled from the message of a successful code send in SendVerificationCodeAsync.
        /// </summary>
        public string VerificationId { get; set; }
        public bool PhoneEdited { get => phoneEdited; set => phoneEdited = value; }
        public string RealEmail { get => realEmail; set => realEmail = value; }
        public string RealPhone { get => realPhone; set => realPhone = value; }
        /// <summary>
        /// Raised by SubmitForm after CreateUser has replaced User.
        /// </summary>
        public event Action NextStep;

        public CountryComboBoxViewModel CountryComboBoxViewModel
        {
            get => countryComboBoxViewModel;
            set
            {
                if (countryComboBoxViewModel != value)
                {
                    countryComboBoxViewModel = value;
                    OnPropertyChanged(nameof(CountryComboBoxViewModel));
                }
            }
        }

        public UserFormModel User
        {
            get => user;
            set
            {
                if (user != value)
                {
                    user = value;
                    OnPropertyChanged(nameof(User));
                    OnPropertyChanged(nameof(HasUser));
                }
            }
        }

        public CardModel Card
        {
            get => card;
            set
            {
                if (card != value)
                {
                    this.card = value;
                    OnPropertyChanged(nameof(Card));
                    OnPropertyChanged(nameof(HasUser));

                }
            }
        }

        /// <summary>
        /// Depends on Card, yet the User setter raises it as well, so bindings refresh on either
        /// change.
        /// </summary>
        public bool HasUser => Card?.Customer != null;

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string LastName
        {
            get => lastName;
            set
            {
                if (lastName == value)
                    return;

                // First change since FillForm: decides whether the text is the untouched mask or
                // the user typing over it. Empty input and later changes store the value as given.
                if (lastNameEdited == false && !string.IsNullOrEmpty(value))
                {
                    // Text without bullets, or text that no longer equals the mask of the stored
                    // name, counts as a real edit.
                    if (!value.Contains("•") || Mask(User.LastName) != value)
                    {
                        lastNameEdited = true;

                        // Typing over masked text keeps only the new character. Example: a masked
                        // name plus a typed 'x' at the end becomes "x". A deletion that still
                        // leaves a trailing bullet clears the field.
                        if (value.LastOrDefault() == '•')
                            lastName = string.Empty;
                        else
                            lastName = value.Contains("•") ? value.LastOrDefault().ToString() : value;
                    }
                    else
                    {
                        // Value equals the mask of the stored name, as FillForm sets it; it is
                        // kept as shown, and FillForm clears the flag afterwards.
                        lastNameEdited = true;
                        lastName = value;
                    }
                }
                else
                {
                    lastNameEdited = true;
                    lastName = value;
                }

                OnPropertyChanged(nameof(LastName));
                // Per-field error for the view; CanSubmit then re-runs validation on the whole
                // object.
                Validate(nameof(LastName), value);
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
                // Makes WPF re-query CanExecute, so the Submit command follows the new validity.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string FirstName
        {
            get => firstName;
            set
            {
                if (firstName == value)
                    return;

                // Same masked-edit handling as LastName, compared against the stored first name.
                if (firstNameEdited == false && !string.IsNullOrEmpty(value))
                {
                    if (!value.Contains("•") || Mask(User.FirstName) != value)
                    {
                        firstNameEdited = true;

                        if (value.LastOrDefault() == '•')
                            firstName = string.Empty;
                        else
                            firstName = value.Contains("•") ? value.LastOrDefault().ToString() : value;
                    }
                    else
                    {
                        firstNameEdited = true;
                        firstName = value;
                    }
                }
                else
                {
                    firstNameEdited = true;
                    firstName = value;
                }

                OnPropertyChanged(nameof(FirstName));
                Validate(nameof(FirstName), value);
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string Company
        {
            get => company;
            set
            {
                if (company == value)
                    return;

                // Same masked-edit handling as LastName, compared against the stored company.
                if (companyEdited == false && !string.IsNullOrEmpty(value))
                {
                    if (!value.Contains("•") || Mask(User.Company) != value)
                    {
                        companyEdited = true;

                        if (value.LastOrDefault() == '•')
                            company = string.Empty;
                        else
                            company = value.Contains("•") ? value.LastOrDefault().ToString() : value;
                    }
                    else
                    {
                        companyEdited = true;
                        company = value;
                    }
                }
                else
                {
                    companyEdited = true;
                    company = value;
                }

                OnPropertyChanged(nameof(Company));
                Validate(nameof(Company), value);
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Set once in the constructor; UpdateResourceStrings does not refresh it on a culture
        /// change.
        /// </summary>
        public string RequiredField
        {
            get => requiredField;
            set
            {
                requiredField = value;
                OnPropertyChanged(nameof(RequiredField));
            }
        }

        /// <summary>
        /// Optional field: no Required attribute, no Validate call and no CanSubmit notification.
        /// The masked-edit handling matches LastName.
        /// </summary>
        public string Activity
        {
            get => activity;
            set
            {
                if (activity == value)
                    return;

                if (activityEdited == false && !string.IsNullOrEmpty(value))
                {
                    if (!value.Contains("•") || Mask(User.Activity) != value)
                    {
                        activityEdited = true;

                        if (value.LastOrDefault() == '•')
                            activity = string.Empty;
                        else
                            activity = value.Contains("•") ? value.LastOrDefault().ToString() : value;
                    }
                    else
                    {
                        activityEdited = true;
                        activity = value;
                    }
                }
                else
                {
                    activityEdited = true;
                    activity = value;
                }

                OnPropertyChanged(nameof(Activity));
                OnPropertyChanged(nameof(IsButtonEnabled));
            }
        }

        /// <summary>
        /// Optional like Activity; the masked-edit handling matches LastName.
        /// </summary>
        public string Street
        {
            get => street;
            set
            {
                if (street == value)
                    return;

                if (streetEdited == false && !string.IsNullOrEmpty(value))
                {
                    if (!value.Contains("•") || Mask(User.Street) != value)
                    {
                        streetEdited = true;

                        if (value.LastOrDefault() == '•')
                            street = string.Empty;
                        else
                            street = value.Contains("•") ? value.LastOrDefault().ToString() : value;
                    }
                    else
                    {
                        streetEdited = true;
                        street = value;
                    }
                }
                else
                {
                    streetEdited = true;
                    street = value;
                }

                OnPropertyChanged(nameof(Street));
                OnPropertyChanged(nameof(IsButtonEnabled));
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string Country
        {
            get => country;
            set
            {
                // No mask handling; any change marks the country edited, including changes from
                // FillForm or from the combo box via SetCountry.
                if (country != value)
                {
                    countryEdited = true;
                    country = value;
                    OnPropertyChanged(nameof(Country));
                    OnPropertyChanged(nameof(IsCountryEmpty));
                    Validate(nameof(Country), value);
                    OnPropertyChanged(nameof(CanSubmit));
                    OnPropertyChanged(nameof(IsButtonEnabled));
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// True only once the country has been changed to empty. A form that starts with no country
        /// shows no error until then.
        /// </summary>
        public bool IsCountryEmpty => string.IsNullOrEmpty(Country) && countryEdited;

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string City
        {
            get => city;
            set
            {
                if (city == value)
                    return;

                // Same masked-edit handling as LastName, compared against the stored city.
                if (cityEdited == false && !string.IsNullOrEmpty(value))
                {
                    if (!value.Contains("•") || Mask(User.City) != value)
                    {
                        cityEdited = true;

                        if (value.LastOrDefault() == '•')
                            city = string.Empty;
                        else
                            city = value.Contains("•") ? value.LastOrDefault().ToString() : value;
                    }
                    else
                    {
                        cityEdited = true;
                        city = value;
                    }
                }
                else
                {
                    cityEdited = true;
                    city = value;
                }

                OnPropertyChanged(nameof(City));
                Validate(nameof(City), value);
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        public string PostalCode
        {
            get => postalCode;
            set
            {
                if (postalCode == value)
                    return;

                // Same masked-edit handling as LastName, compared against the stored postal code.
                if (postalCodeEdited == false && !string.IsNullOrEmpty(value))
                {
                    if (!value.Contains("•") || Mask(User.PostalCode) != value)
                    {
                        postalCodeEdited = true;

                        if (value.LastOrDefault() == '•')
                            postalCode = string.Empty;
                        else
                            postalCode = value.Contains("•") ? value.LastOrDefault().ToString() : value;
                    }
                    else
                    {
                        postalCodeEdited = true;
                        postalCode = value;
                    }
                }
                else
                {
                    postalCodeEdited = true;
                    postalCode = value;
                }

                OnPropertyChanged(nameof(PostalCode));
                Validate(nameof(PostalCode), value);
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        [MaskedPhoneValidation(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.InvalidPhone))]
        public string Phone
        {
            get => phone;
            set
            {
                if (phone == value)
                    return;

                if (phoneEdited == false && !string.IsNullOrEmpty(value))
                {
                    // Compares against the phone-specific mask. Unlike the other fields, the
                    // branches that keep the value unchanged do not set phoneEdited.
                    if (!value.Contains("•") || MaskPhone(User.Phone) != value)
                    {
                        phoneEdited = true;

                        if (value.LastOrDefault() == '•')
                            phone = string.Empty;
                        else
                            phone = value.Contains("•") ? value.LastOrDefault().ToString() : value;
                    }
                    else
                        phone = value;
                }
                else
                    phone = value;

                // While unedited, realPhone keeps the stored number, so a masked phone never
                // replaces the real one.
                this.realPhone = phoneEdited ? phone : User?.Phone;
                OnPropertyChanged(nameof(Phone));
                // Validates the stored field, which can differ from the incoming value when it was
                // cut to its last character.
                Validate(nameof(Phone), phone);
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
        [RegularExpression(@"^[^@\s]+@[^@\s]+\.[^@\s]+$",ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.InvalidEmail))]
        public string Email
        {
            get => email;
            set
            {
                if (email == value)
                    return;

                // No mask detection: every change counts as an edit and is copied to RealEmail.
                // That is why FillForm reassigns realEmail after setting the masked email.
                emailEdited = true;
                email = value;
                this.RealEmail = value;
                OnPropertyChanged(nameof(Email));
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
                Validate(nameof(Email), value);
                CommandManager.InvalidateRequerySuggested();

            }
        }

        /// <summary>
        /// Both this box and ShareMyInfo carry MustBeTrue, so both must be ticked before CanSubmit
        /// is true.
        /// </summary>
        [MustBeTrue(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.MustAcceptPolicy))]
        public bool PrivacyPolicy
        {
            get => privacyPolicy;
            set
            {
                if (privacyPolicy == value)
                    return;

                privacyPolicy = value;
                OnPropertyChanged(nameof(PrivacyPolicy));
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
            }
        }

        [MustBeTrue(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.MustAcceptPolicy))]
        public bool ShareMyInfo
        {
            get => shareMyInfo;
            set
            {
                if (shareMyInfo == value)
                    return;

                shareMyInfo = value;
                OnPropertyChanged(nameof(ShareMyInfo));
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsButtonEnabled));
            }
        }

        public bool IsFocused
        {
            get => isFocused;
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
        /// No equality check, so every assignment raises notifications and re-evaluates
        /// IsButtonEnabled.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                this.isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                OnPropertyChanged(nameof(IsNotBusy));
                OnPropertyChanged(nameof(IsButtonEnabled));
            }
        }
        public bool IsNotBusy => !IsBusy;
        /// <summary>
        /// Runs full attribute validation on every read; no result is cached.
        /// </summary>
        public bool CanSubmit
        {
            get
            {
                var results = new List<ValidationResult>();
                var context = new ValidationContext(this);
                return Validator.TryValidateObject(this, context, results, validateAllProperties: true);
            }
        }

        /// <summary>
        /// Button state combines validity with not busy, so a click during a pending send is
        /// blocked.
        /// </summary>
        public bool IsButtonEnabled => CanSubmit && IsNotBusy;
        #endregion

        #region Public Methods
        // Commands
        public ICommand Submit => submit ??= new RelayCommand(VerifyEmail, () => CanSubmit);

        public ExampleTooltipData ExampleToolTip
        {
            get => exampleToolTip;
            set
            {
                exampleToolTip = value;
                OnPropertyChanged(nameof(ExampleToolTip));
            }
        }

        /// <summary>
        /// Created once on first access and reused afterwards.
        /// </summary>
        public ICommand PrivacyPolicyCommand
        {
            get
            {
                if (privacyPolicyCommand == null)
                    privacyPolicyCommand = new RelayCommand(OpenPrivacyPolicy);
                return privacyPolicyCommand;
            }
        }
        /// <summary>
        /// Generic toolkit command: the command parameter is passed on as the owner window of the
        /// viewer.
        /// </summary>
        public ICommand TermsAndConditionsCommand
        {
            get
            {
                if (termsAndConditionsCommand == null)
                    termsAndConditionsCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<Window>(ShowTermsAndConditions);
                return termsAndConditionsCommand;
            }
        }
        /// <summary>
        /// Reloads the stored user's masked values through FillForm.
        /// </summary>
        public ICommand Skip => skip ??= new RelayCommand(FillForm);
        #endregion

        #region Ctors
        public UserFormViewModel(IOTPVerificationUseCase otpVerificationUseCase, IUserInteraction userInteraction)
        {
            this.otpVerificationUseCase = otpVerificationUseCase;
            this.userInteraction = userInteraction;
            RequiredField = Resources.RequiredField;

            CountryComboBoxViewModel = new CountryComboBoxViewModel();
            // Country follows the combo box: every selection change runs SetCountry.
            CountryComboBoxViewModel.SelectedItemChanged += SetCountry;

            // Subscribes to a static event, so this instance stays referenced while subscribed;
            // the initial call fills the strings for the current culture.
            CultureManager.UICultureChanged += OnLanguageChanged;
            UpdateResourceStrings();
        }
        #endregion

        #region Private Methods
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateResourceStrings();
        }

        private void UpdateResourceStrings()
        {
            okBtn = Resources.OkBtn;
            errorOccurred = Resources.ErrorOccurred;
            // The phone example tooltip is rebuilt so it matches the new culture.
            ExampleToolTip = TooltipFactory.CreatePhoneExample();
        }

        public void FillForm()
        {
            // Raised before the null check so the country error state refreshes even with no user.
            OnPropertyChanged(nameof(IsCountryEmpty));
            if (User == null)
                return;

            // Each masked value passes through its setter's equals-mask branch, so it is kept as
            // displayed.
            LastName = Mask(User.LastName);
            FirstName = Mask(User.FirstName);
            Company = Mask(User.Company);
            Activity = Mask(User.Activity);
            Email = MaskEmail( User.Email);
            Phone = MaskPhone(User.Phone);
            // Must follow the Email and Phone assignments, whose setters would otherwise leave the
            // masked text here.
            realEmail = User.Email;
            realPhone = User.Phone;
            Street = Mask(User.Street);
            Country = User.Country;
            City = Mask(User.City);
            PostalCode = Mask(User.PostalCode);
            PrivacyPolicy = User.PrivacyPolicy;
            ShareMyInfo = User.MarketingOptIn;
            // Selecting the item raises SelectedItemChanged, which runs SetCountry and sets
            // Country again to the combo's code.
            CountryComboBoxViewModel.SetSelectedItem(User.Country);

            // Cleared last, after every setter above has turned its flag on, so prefilled values
            // count as untouched.
            lastNameEdited =
            firstNameEdited =
            companyEdited =
            activityEdited =
            emailEdited =
            phoneEdited =
            streetEdited =
            cityEdited =
            countryEdited =
            postalCodeEdited = false;
        }
        private void SetCountry()
        {
            // Sets Country to null when nothing is selected.
            Country = CountryComboBoxViewModel.SelectedItem?.Code;
        }

        private string Mask(string value)
        {
            return StringMasker.Mask(value);
        }

        private string MaskEmail(string email)
        {
            return EmailMasker.Mask(email);
        }

        private string MaskPhone(string phone)
        {
            return PhoneMasker.Mask(phone);
        }
        /// <summary>
        /// Async void so it can back a plain command; SendVerificationCodeAsync handles its own
        /// exceptions.
        /// </summary>
        private async void VerifyEmail()
        {
          await SendVerificationCodeAsync();
        }
        private async Task SendVerificationCodeAsync()
        {
            try
            {
                // Disables the button through IsButtonEnabled while the request runs.
                IsBusy = true;
                VerificationRequest request = BuildVerificationRequest();
                Result result = await otpVerificationUseCase.SendOTPAsync(request);
                // A failed result is not reported; only IsBusy is reset in finally.
                if (result.IsSuccess)
                {
                    this.VerificationId = result.Message;
                    // Runs inside the try, so an exception from CreateUser also ends in the error
                    // dialog.
                    SubmitForm();
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                this.userInteraction.ShowMessageDialog(errorOccurred, ex.Message, okBtn);
            }
            finally
            {
                IsBusy = false;
            }
        }
        private VerificationRequest BuildVerificationRequest()
        {
            string culture = CultureManager.UICulture.ToString();
            // Edited: trimmed field text. Otherwise the stored email, falling back to the field
            // when User or its email is null.
            string userEmail = emailEdited ? this.Email.Trim() : this.User?.Email ?? this.Email;

            // The recipient is lowercased, and the culture is the UI culture name, for example
            // "fr-FR".
            var verificationRequest = new VerificationRequest()
            {
                Recipient = userEmail.ToLower(),
                Channel = "email",
                Culture = culture
            };
            return verificationRequest;
        }

        private void SubmitForm()
        {
            // User is replaced before NextStep, so handlers see the new model.
            CreateUser();
            NextStep?.Invoke();
        }

        private void CreateUser()
        {
            // Each field takes the trimmed typed text if edited, otherwise the stored original.
            // Company falls back to the field, and Activity also falls back to empty, when the
            // original is null.
            string? lastName = !lastNameEdited ? User?.LastName : LastName.Trim();
            string? firstName = firstNameEdited ? FirstName.Trim() : User?.FirstName;
            string? company = !companyEdited ? User?.Company ?? Company : Company.Trim();
            string? activity = !activityEdited ? User?.Activity ?? Activity ?? string.Empty : Activity.Trim();

            // Unedited address parts come from User.Address; Street falls back to the field and
            // then to empty.
            AddressModel address = new AddressModel
            {
                Country = countryEdited ? Country : User?.Address?.Country,
                City = cityEdited ? City.Trim() : User?.Address?.City,
                Street = !streetEdited ? User?.Address?.Street ?? Street ?? string.Empty : Street.Trim(),
                PostalCode = postalCodeEdited ? PostalCode.Trim() : User?.Address?.PostalCode
            };

            // An edited phone is normalized before storing, and an untouched one keeps realPhone.
            // Email is lowercased either way. ShareMyInfo is stored as TermsOfUse.
            User = new UserFormModel(
                nom: lastName,
                prenom: firstName,
                societe: company,
                activite: activity,
                address: address,
                telephone: phoneEdited ?  PhoneNumberNormalizer.Normalize(this.Phone)  : realPhone,
                email: emailEdited ? Email.Trim().ToLower() : realEmail.ToLower(),
                consents: new ConsentsModel
                {
                    PrivacyPolicy = PrivacyPolicy,
                    TermsOfUse = ShareMyInfo
                });
        }

        private void OpenPrivacyPolicy()
        {
            // UseShellExecute lets the shell open the address in the default browser; on .NET
            // Core, Process.Start cannot open a URL without it.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://www.vendor.example/fr/privacy-policy",
                UseShellExecute = true,
            });
        }

        private void ShowTermsAndConditions(Window? owner)
        {

            // The PDF is looked up beneath the application's base directory.
            var pdfPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", "Privacy policy", "TermsAndConditionsOfUse.pdf");
            FileViewerViewModel vm = new FileViewerViewModel(pdfPath);

            FileViewer window = new FileViewer
            {
                DataContext = vm,
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            // The viewer is modeless (Show), centered on the owner, and closes when its view model
            // asks to close.
            vm.OnRequestClose += (s, e) => window.Close();
            window.Show();
        }
        #endregion
    }
}
