/*
 * Drives the card-entry screen: a typed serial number is checked against a regex, converted to a
 * Guid and looked up through the card store manager, and a hit raises NextStep(false) after a
 * short pause. A second path claims a free card: the freemium panel and then the camera-validation
 * panel are shown in turn by flipping two hidden flags. The camera step reads an identifier from
 * the current infrared image, checks its format and asks the card store manager to claim the
 * freemium for that camera. A successful claim raises NextStep(true); a refused claim shows who
 * already holds it and opens card activation through the main view model.
 */
using CommunityToolkit.Mvvm.Input;
using WeldaTix.Model.Images;
using WeldaTix.ViewModel;
using WeldaTix.Exceptions;
using WeldaTix.Languages;
using WeldaTix.Model.Card;
using WeldaTix.Model.Extensions;
using WeldaTix.Model.Utilities;
using WeldaTix.Model.Utilities.Formater;
using WeldaTix.Services;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using RelayCommand = WeldaTix.ViewModel.RelayCommand;

namespace WeldaTix.ViewModel.Card
{
    internal class CardValidationViewModel : ViewModelBase
    {
        #region fields

        #region Resources
        /// <summary>
        /// Localized strings filled by LoadRessources and refreshed on every UI culture change;
        /// they are read at the moment a message is shown.
        /// </summary>
        private string invalidSerialMsg;
        private string notDiaCamImage;
        private string somethingWrongTryLater;
        private string cameraIdInvalid;
        private string invalidImageTitle;
        private string freemiumAlreadyActivated;
        private string okBtn;
        private string errorOccurred;
        #endregion

        private MainViewModel mainViewModel;

        private FreemiumDiscoveryViewModel freemiumDiscoveryViewModel;

        private CameraValidationViewModel cameraValidationViewModel;

        private ICardStoreManager cardManager;

        private IUserInteraction userInteraction;

        private string serialNumber;

        /// <summary>
        /// Guid form of the serial number; set from the typed text before the lookup and replaced
        /// by the found card's Id afterwards.
        /// </summary>
        private Guid formattedGuid;

        private CardModel card;

        private string cameraId;

        private string error;

        private bool isFound;

        private bool isBusy;

        private bool isCodeInvalid;

        private bool isFreemiumHidden;

        private bool isCameraValidationHidden;
        #endregion fields

        #region ScreenState

        /// <summary>
        /// The argument is true when the step is reached through a freemium claim and false after a
        /// serial-number lookup.
        /// </summary>
        public event Action<bool> NextStep;

        public event Action ClosePopup;

        #endregion ScreenState

        #region Automatic binding to View ( ViewModel -> View )

        public MainViewModel MainViewModel
        {
            get => mainViewModel;

            set
            {
                mainViewModel = value;
                OnPropertyChanged(nameof(MainViewModel)); 
            }
        }

        public FreemiumDiscoveryViewModel FreemiumConfirmationViewModel
        {
            get => freemiumDiscoveryViewModel;

            set
            {
                freemiumDiscoveryViewModel = value;
                OnPropertyChanged(nameof(FreemiumConfirmationViewModel));
            }
        }

        public CameraValidationViewModel CameraValidationViewModel
        {
            get => cameraValidationViewModel;

            set
            {
                cameraValidationViewModel = value;
                OnPropertyChanged(nameof(CameraValidationViewModel));
            }
        }

        /// <summary>
        /// Eight groups of four uppercase hex digits joined by hyphens, 39 characters and 32 hex
        /// digits in all; lowercase input fails. CanSubmit validates against these attributes.
        /// </summary>
        [Required]
        [RegularExpression(@"^([A-F0-9]{4}-){7}[A-F0-9]{4}$")]
        public string SerialNumber
        {
            get => serialNumber;

            set
            {
                serialNumber = value;

                OnPropertyChanged(nameof(SerialNumber));
                // CanSubmit and IsEnable are notified after the store so the bound button re-reads
                // validity. InvalidateRequerySuggested asks WPF to re-query commands hooked to
                // CommandManager, while the toolkit AsyncRelayCommand re-evaluates only on an
                // explicit NotifyCanExecuteChanged. Reading CheckCardNumCommand here creates it if
                // needed.
                Validate(nameof(SerialNumber), value);
                OnPropertyChanged(nameof(CanSubmit));
                OnPropertyChanged(nameof(IsEnable));
                CommandManager.InvalidateRequerySuggested();
                ((AsyncRelayCommand)CheckCardNumCommand).NotifyCanExecuteChanged();
            }
        }

        public Guid FormatGuidSerialNumber
        {
            get => formattedGuid;

            set
            {
                formattedGuid = value;
                OnPropertyChanged(nameof(FormatGuidSerialNumber));
            }
        }

        public string CameraId
        {
            get => cameraId;

            set
            {
                cameraId = value;
                OnPropertyChanged(nameof(CameraId));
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

        #endregion Automatic binding ( ViewModel -> View)

        #region Ui Button Visibility

        public bool IsFreemiumHidden
        {
            get => isFreemiumHidden;

            set
            {
                isFreemiumHidden = value;
                // Each flag change also notifies its inverse and IsHiddenCombined, since those are
                // computed and have no setter of their own.
                OnPropertyChanged(nameof(FreemiumConfirmed));
                OnPropertyChanged(nameof(IsFreemiumHidden));
                OnPropertyChanged(nameof(IsHiddenCombined));
            }
        }

        public bool FreemiumConfirmed => !IsFreemiumHidden;

        public bool IsCameraValidationHidden
        {
            get => isCameraValidationHidden;

            set
            {
                isCameraValidationHidden = value;
                OnPropertyChanged(nameof(CameraValidated));
                OnPropertyChanged(nameof(IsCameraValidationHidden));
                OnPropertyChanged(nameof(IsHiddenCombined));
            }
        }

        public bool CameraValidated => !IsCameraValidationHidden;

        /// <summary>
        /// True only while neither the freemium panel nor the camera panel is shown.
        /// </summary>
        public bool IsHiddenCombined => IsFreemiumHidden && IsCameraValidationHidden;

        #endregion Ui Button Visibility

        #region Properties

        public CardModel Card
        {
            get => card;

            set
            {
                card = value;

                OnPropertyChanged(nameof(Card));
            }
        }

        public bool IsCodeInvalid
        {
            get => isCodeInvalid;

            set
            {
                isCodeInvalid = value;

                OnPropertyChanged(nameof(IsCodeInvalid));
            }
        }

        public bool IsBusy
        {
            get => isBusy;

            set
            {
                isBusy = value;

                OnPropertyChanged(nameof(IsBusy));
                OnPropertyChanged(nameof(IsNotBusy));
                OnPropertyChanged(nameof(IsEnable));
                ((AsyncRelayCommand)CheckCardNumCommand).NotifyCanExecuteChanged();
            }
        }

        public bool IsNotBusy => !IsBusy;

        public bool IsFound
        {
            get => isFound;

            set
            {
                isFound = value;

                OnPropertyChanged(nameof(IsFound));
            }
        }

        /// <summary>
        /// The check button is enabled only with a valid serial number and no lookup running; the
        /// command's CanExecute uses this same value.
        /// </summary>
        public bool IsEnable => CanSubmit && IsNotBusy;

        public bool CanSubmit
        {
            get
            {
                var validationResult = new System.Collections.Generic.List<ValidationResult>();

                // Runs every attribute-decorated property through DataAnnotations on each read;
                // the collected errors are discarded and only pass or fail is returned. A null
                // SerialNumber fails the Required rule.
                bool isValid = Validator.TryValidateObject(
                    this,
                    new ValidationContext(this),
                    validationResult,
                    validateAllProperties: true);

                return isValid;
            }
        }

        #endregion Properties

        #region Ui Command

        /// <summary>
        /// Created on first read; the SerialNumber and IsBusy setters call NotifyCanExecuteChanged
        /// on it so the button tracks IsEnable.
        /// </summary>
        public ICommand CheckCardNumCommand =>
           checkCardNumCommand ??= new AsyncRelayCommand(ValidateSerialNumberAsync, () => IsEnable);

        public ICommand EssayergratuitementCommand =>
           essayergratuitementCommand ??= new RelayCommand(DiscoverFreemium);

        #endregion Ui Command

        #region Constructor

        public CardValidationViewModel(MainViewModel mainViewModel, ICardStoreManager CardManager, IUserInteraction userInteraction)
        {
            this.mainViewModel = mainViewModel;
            cardManager = CardManager;
            this.userInteraction = userInteraction;
            // Child view models are created and wired once here: freemium Next moves to the camera
            // panel, freemium Previous hides the panel, and the camera panel's events start the
            // claim, close the popup or go to login.
            freemiumDiscoveryViewModel = new FreemiumDiscoveryViewModel();
            cameraValidationViewModel = new CameraValidationViewModel();

            // Fields are set directly, so no change notifications go out before the view binds;
            // both panels start hidden.
            isCameraValidationHidden = true;
            isFreemiumHidden = true;
            FreemiumConfirmationViewModel.NextStep += ValidateCamera;
            FreemiumConfirmationViewModel.PreviousStep += ExitFreemium;
            // The claim task is started and discarded here; its failures are handled by
            // InitializeFreemiumCardAsync's own catch and popup.
            CameraValidationViewModel.NextStep += () => { InitializeFreemiumCardAsync(); };
            CameraValidationViewModel.ClosePopup += () => { ClosePopup?.Invoke(); };
            CameraValidationViewModel.GoToLogin += OpenLogin;

            // Keeps the cached message strings in the current UI language.
            Infralution.Localization.Wpf.CultureManager.UICultureChanged += OnLanguageChanged;
            
            LoadRessources(); 
        }

        #endregion Constructor

        #region methods

        private void OnLanguageChanged(object sender, EventArgs e) =>
            LoadRessources();


        private void LoadRessources()
        {
            okBtn = Resources.OkBtn;
            notDiaCamImage = Errors.NotDiaCamImage;
            errorOccurred = Resources.ErrorOccurred;
            cameraIdInvalid = Errors.CameraIdInvalid;
            invalidSerialMsg = Resources.InvalidSerialMsg;
            invalidImageTitle = Errors.InvalidImageTitle;
            freemiumAlreadyActivated = Resources.FreemiumAlreadyActivated;
            somethingWrongTryLater = Errors.SomethingWrongTryLater;
        }

        private async Task ValidateSerialNumberAsync()
        {
            // IsFound is published before the 1200 ms pause, so the view can show the found state
            // before NextStep(false) fires; on a miss nothing more happens here.
            IsFound = await CheckSerialNumberAsync();
            if (IsFound)
            {
                await Task.Delay(1200);
                GoToNextStep();
            }
        }

        private async Task<bool> CheckSerialNumberAsync()
        {
            try
            {
                IsBusy = true;
                // Waits a random 20 to 2999 ms (Random.Next excludes the upper bound) before the
                // lookup, with IsBusy already true so the button stays disabled.
                await Task.Delay(new Random().Next(20, 3000));
                var result = await CheckCardExists();
                if (result.IsSuccess)
                    return true;

                IsBusy = false;
                await HandleErrorAsync(result.Message);
                return false;
            }
            catch (HttpServiceException ex)
            {
                await HandleErrorAsync(ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                await HandleErrorAsync(ex.Message);
                return false;
            }
            finally
            {
                // Clears busy on every exit path, including a successful return and both catch
                // branches.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Marks the code invalid and shows the message inline; only a null message falls back to
        /// the generic text, while an empty string is shown as is.
        /// </summary>
        private async Task HandleErrorAsync(string message)
        {
            IsCodeInvalid = true;
            Error = message ?? somethingWrongTryLater;
        }

        private async Task<Result> CheckCardExists()
        {
            // The typed text is converted first and stored, so FormatGuidSerialNumber holds the
            // queried Guid even when the lookup fails.
            FormatGuidSerialNumber = SerialNumberFormater.FormatToGuid(SerialNumber);

            var result = await cardManager.GetCard(FormatGuidSerialNumber);
            if (result.IsSuccess)
            {
                // On success, Card and FormatGuidSerialNumber both come from the returned card.
                SetNewCard(result);
                return Result.Success();
            }

            return Result.Fail(result.Message);
        }

        private void DiscoverFreemium()
        {
            IsFreemiumHidden = false;
        }

        private void ExitFreemium()
        {
            IsFreemiumHidden = true;
        }

        private void ValidateCamera()
        {
            IsFreemiumHidden = true;
            IsCameraValidationHidden = false;
        }

        private async Task InitializeFreemiumCardAsync()
        {
            try
            {
                // Busy is set before the image is read and cleared in finally, so an invalid
                // camera ID that returns early still unlocks the panel.
                CameraValidationViewModel.IsBusy = true;
                string cameraId = GetCameraId();

                // A null ID means the image could not be used: a wrong camera has already shown
                // its popup, while a missing or too-short ID returns with no message.
                if (string.IsNullOrEmpty(cameraId))
                    return;

                await ClaimFreemiumAsync(cameraId);
            }
            catch (Exception ex)
            {
                CameraValidationViewModel.IsBusy = false;
                ShowErrorPopup(errorOccurred,ex.Message);
            }
            finally
            {
                CameraValidationViewModel.IsBusy = false;
            }
        }

        private async Task ClaimFreemiumAsync(string cameraId)
        {
            var result = await cardManager.ClaimFreemiumAsync(cameraId);

            if (result.IsSuccess)
            {
                SetNewCard(result);
                GoToNextStep(true);
            }
            else
            {
                CameraValidationViewModel.IsBusy = false;
                // Flags the camera panel as already claimed, then looks up who claimed this camera
                // to fill in the message.
                CameraValidationViewModel.IsFreemiumAlreadyClaimed = true;

                var claimer = await cardManager.GetFreemiumByCameraId(cameraId);
                if (claimer.IsSuccess)
                {
                    string claimerMail = claimer.Value.Claimer.Email;
                    claimerMail = claimerMail.Replace("*", "•");
                    // result.Message serves as a format string with {0} for the claimer's email,
                    // whose asterisks are swapped for bullets, e.g. "ab**" becomes "ab••".
                    string message = string.Format(result.Message, claimerMail);
                    ShowErrorPopup(freemiumAlreadyActivated, message);

                    OpenLogin();
                }
                else
                {
                    // Without a claimer, the placeholder is removed so the message reads without a
                    // name.
                    string msg = result.Message.Replace("{0}", "");
                    ShowErrorPopup(freemiumAlreadyActivated, msg);
                    // Either way, the popup closes and the card activation screen opens.
                    OpenLogin();
                }
            }
        }

        private void SetNewCard(Result<CardModel> result)
        {
            Card = CardFrom(result);
            FormatGuidSerialNumber = Card.Id;
        }

        private string GetCameraId()
        {
            // The identifier comes from the image's chunk metadata; a missing chunk or field
            // yields null through the null-conditional chain.
            string raw = ExtractCameraSerialNumber(GetImageIR());
            // Null, empty or under 9 characters is rejected quietly, before the Substring below
            // could fail.
            if (IsInvalideId(raw))
                return null;

            // Keeps the last 9 characters, e.g. raw "XX123456ABH" gives "123456ABH", which then
            // passes the six digits, two capitals, H pattern.
            string cameraId = ExtractPureId(raw);

            if (IsImageFromInvalidCamera(cameraId))
            {
                ShowErrorPopup(invalidImageTitle, notDiaCamImage);
                return null;
            }
            return cameraId;
        }

        private static string ExtractCameraSerialNumber(ImageIR imageIR) => imageIR?.ChunkInfo?.IDENT_;
        
        /// <summary>
        /// Built from the camera panel's current image and the palette held by the main view model.
        /// </summary>
        private ImageIR GetImageIR() => new ImageIR(CameraValidationViewModel.Image, mainViewModel.Palette);

        private CardModel CardFrom(Result<CardModel> result) => result.Value;

        private void ShowErrorPopup(string title, string message)
        {
            // Null or empty messages fall back to the generic retry text.
            if (string.IsNullOrEmpty(message))
                message = somethingWrongTryLater;
            userInteraction.ShowMessageDialog(title, message, okBtn);
        }

        private void OpenLogin()
        {
            // Closes this popup before asking the main view model to open card activation.
            ClosePopup?.Invoke();
            mainViewModel.OpenCarteActivation();
        }

        /// <summary>
        /// Accepts exactly six digits, two uppercase letters and a trailing H.
        /// </summary>
        private static bool IsImageFromInvalidCamera(string cameraId) => !Regex.IsMatch(cameraId, @"^\d{6}[A-Z]{2}H$");

        private static string ExtractPureId(string cameraId) => cameraId.Substring(cameraId.Length - 9, 9);

        private static bool IsInvalideId(string cameraId) => string.IsNullOrEmpty(cameraId) || cameraId.Length < 9;

        /// <summary>
        /// Defaults to false for the serial-number path; the freemium claim passes true.
        /// </summary>
        private void GoToNextStep(bool comingFromFreemium = false) => NextStep?.Invoke(comingFromFreemium);

        #endregion Methods

        #region Ui Properties

        private ICommand checkCardNumCommand;
        private ICommand essayergratuitementCommand;
        #endregion
    }
}
