/*
 * Runs the resources tab of the report screen, which has two jobs. The first is an AI analysis
 * gated by a prepaid card: a command checks the login and the card status, asks the user to
 * confirm, builds a request from the active inspection's images and measurement parameters, and
 * sends it to IAnalysisProvider. The result goes into a popup, and the popup's events copy the
 * chosen text back into the inspection. The second job moves image thumbnails between the
 * open-images list and the inspections list. It keeps the UI items, ListeInspectionViewModel and
 * Rapport.ListeInspectionModel in step, and tracks selection through ExplorerSelectedPath and
 * InspectionSelectedPath on the report view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ICSharpCode.SharpZipLib.Tar;
using Infralution.Localization.Wpf;
using Microsoft.Extensions.DependencyInjection;
using OxyPlot;
using WeldaTix.Languages;
using WeldaTix.Model.AI;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Analysis.Images;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;
using WeldaTix.Services;
using WeldaTix.Services.ImageLoader;
using WeldaTix.Model.Images;
using WeldaTix.View;
using WeldaTix.View.RapportView;
using WeldaTix.ViewModel.Converter;
using WeldaTix.ViewModel.Releve;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static OxyPlot.Model;

namespace WeldaTix.ViewModel.Rapport
{
    /// <summary>
    /// Each thumbnail control is identified by its imageExplorer.Tag, which holds the image's local
    /// path. The add, remove, select and drop methods below look thumbnails up by comparing that
    /// Tag with a path string.
    /// </summary>
    internal class RessourceTabViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised only after the user confirms a card prompt. Subscribers open the card activation
        /// screen; with no subscriber the confirmation has no effect.
        /// </summary>
        public event Action OuvrirCarteActivation;

        /// <summary>
        /// Holds the popup from the latest analysis run. Each run replaces it, and ValidateAiAnalys
        /// and FillWithAdjustedAssessment read the inspection text from whichever popup is stored
        /// here at the time they run.
        /// </summary>
        private RapportAnalysePopupViewModel AssessmentPopupViewModel { get; set; }

        public MainViewModel MainViewModel => mainViewModel;

        /// <summary>
        /// Taken from the App.Services container in the constructor, not passed in. It is also
        /// handed to each popup view model.
        /// </summary>
        private IAnalysisProvider analysisProvider;
        private IActiveCardManager _activeCardManager;
        private ICardStoreManager _cardStoreService;
        private IUserInteraction userInteraction;

        private MainViewModel mainViewModel;

        #region Updated status
        // les traductions
        private string okBtn;
        private string cancel;
        private string addCard;
        private string confirm;
        private string aiAnalysis;
        private string confirmationTitle;
        private string networkError;
        private string errorOccurred;
        private string noBalanceTitle;
        private string cardExpiredTitle;
        private string noBalanceDescription;
        private string noCardRegisteredTitle;
        private string cardExpiredDescription;
        private string somethingWrongTryLater;
        private string errorGeneratingAnalysis;
        private string confirmationDescription;
        private string noCardRegisteredDescription;

        // affichage des crédits restants
        private string usesRemaining;
        /// <summary>
        /// Shown as "remaining/original". Setting it also raises a change for IsCardEmpty, so
        /// bindings on both refresh together.
        /// </summary>
        public string UsesRemaining
        {
            get => usesRemaining;
            set
            {
                usesRemaining = value;
                OnPropertyChanged(nameof(UsesRemaining));
                OnPropertyChanged(nameof(IsCardEmpty));
            }
        }

        // Permet de changer l'état du bouton du partie droite de l'onglet ressource
        private bool isBusy;
        /// <summary>
        /// Drives the button on the right side of the tab. Each set also raises IsNotBusy, so XAML
        /// can bind to either polarity.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set { isBusy = value; 
                OnPropertyChanged(nameof(IsBusy)); 
                OnPropertyChanged(nameof(IsNotBusy));
            }
        }

        // Chekcer si l'utilisateur est loggé
        private bool isLoggedIn;

        /// <summary>
        /// Set only once, in the constructor, from ActiveCardManager.IsLoggedIn. Nothing in this
        /// class updates it afterwards.
        /// </summary>
        public bool IsLoggedIn
        {
            get => isLoggedIn;
            set {
                isLoggedIn = value;
                OnPropertyChanged(nameof(IsLoggedIn));
            }
        }
        public bool IsNotBusy => !IsBusy;

        private bool isCardEmpty;

        /// <summary>
        /// Raises a change only when the value actually changes. UpdateUsesRemaining sets it only
        /// while a user is logged in, so it keeps its last value after logout.
        /// </summary>
        public bool IsCardEmpty
        {
            get => isCardEmpty;
            set
            {
                if (isCardEmpty != value)
                {
                    isCardEmpty = value;
                    OnPropertyChanged(nameof(IsCardEmpty));
                }
            }
        }

        /// <summary>
        /// Swapping the manager raises a change for IsCardEmpty without recomputing it, and leaves
        /// the event subscriptions made in the constructor on the old manager. The constructor
        /// writes the field directly, so no notifications fire there.
        /// </summary>
        public IActiveCardManager ActiveCardManager
        {
            get => _activeCardManager;
            set
            {
                if (_activeCardManager != value)
                {
                    _activeCardManager = value;

                    OnPropertyChanged(nameof(IsCardEmpty));
                    OnPropertyChanged(nameof(ActiveCardManager));
                }
            }
        }

        #endregion

        #region Commands - analyse 
        private ICommand _generateRecommendationsCommand;
        /// <summary>
        /// Created on first read and reused afterwards. It runs the whole access check, which may
        /// end in the analysis or in a card prompt.
        /// </summary>
        public ICommand GenerateRecommendationsCommand
        {
            get
            {
                if (_generateRecommendationsCommand == null)
                {
                    _generateRecommendationsCommand = new AsyncRelayCommand(CheckIfAccessAllowedToAiAnalysis);
                }
                return _generateRecommendationsCommand;
            }
        }

        #endregion
        /// <summary>
        /// Requires mainViewModel.MainWindow with its Rapport views already built, because their
        /// controls are dereferenced here to attach drop and mouse handlers.
        /// </summary>
        public RessourceTabViewModel(MainViewModel mainViewModel, ICardStoreManager cardStoreManager, IActiveCardManager activeCardManager, IUserInteraction userInteraction)
        {
            analysisProvider = App.Services.GetRequiredService<IAnalysisProvider>();

            this.mainViewModel = mainViewModel;

            _cardStoreService = cardStoreManager;
            _activeCardManager = activeCardManager;
            this.userInteraction = userInteraction;

            // This is the only place IsLoggedIn is assigned.
            IsLoggedIn = ActiveCardManager.IsLoggedIn;

            // Three events feed the credit display: an update to the current card, a switch to
            // another card, and a status change reported by the card store. All three recompute
            // UsesRemaining and IsCardEmpty.
            ActiveCardManager.CurrentCardWasUpdated += UpdateUsesRemaining;
            ActiveCardManager.CurrentCardWasChanged += UpdateUsesRemaining;
            cardStoreManager.CardStatusWasUpdated += UpdateUsesRemaining;

            // Dropping files on the inspections list adds them as inspections. Dropping on the
            // open-images list removes them from the inspections. Double-clicking the preview
            // image or the analysis image opens that survey for editing.
            mainViewModel.MainWindow.Rapport.RapportRessources.listeInspections.Drop += new DragEventHandler(doDropInspections);
            mainViewModel.MainWindow.Rapport.RapportRessources.listeImagesOuvertes.Drop += new DragEventHandler(doDropImagesIROuvertes);
            mainViewModel.MainWindow.Rapport.RapportRessources.ApercuImageHitTestable.MouseLeftButtonDown += new MouseButtonEventHandler(DoEditerReleve);
            mainViewModel.MainWindow.Rapport.RapportAnalyse.RapportAnalyseImage.ImageIRHitTestable.MouseLeftButtonDown += new MouseButtonEventHandler(DoEditerReleveInspectionActive);

            // Strings are loaded once now and reloaded on every UI culture change, so dialogs
            // opened later use the current language.
            CultureManager.UICultureChanged += OnLanguageChanged;
            UpdateResourceStrings();

            UpdateUsesRemaining();
        }

        #region update status
        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateResourceStrings();
        }

        /// <summary>
        /// Copies the localized texts into fields. Dialog code reads these fields, not the resource
        /// classes directly.
        /// </summary>
        private void UpdateResourceStrings()
        {
            okBtn = Resources.OkBtn;
            cancel = Resources.Cancel;
            addCard = Resources.AddCard;
            confirm = Resources.Confirm;
            aiAnalysis = Resources.AIAnalysis;
            networkError = Errors.NETWORK_ERROR;
            confirmationTitle = Resources.Confirmation;
            errorOccurred = Resources.ErrorOccurred;
            noBalanceTitle = Resources.NoBalanceTitle;
            cardExpiredTitle = Resources.CardExpiredTitle;
            noBalanceDescription = Resources.NoBalanceDescription;
            cardExpiredDescription = Resources.CardExpiredDescription;
            somethingWrongTryLater = Errors.SomethingWrongTryLater;
            noCardRegisteredTitle = Resources.NoCardRegisteredTitle;
            errorGeneratingAnalysis = Errors.ErrorGeneratingAnalysis;
            confirmationDescription = Resources.ConfirmationDescription;
            noCardRegisteredDescription = Resources.NoCardRegisteredDescription;
        }

        /// <summary>
        /// Called from the constructor and from the three card events.
        /// </summary>
        private void UpdateUsesRemaining()
        {
            if (ActiveCardManager.IsLoggedIn)
            {
                // Only CardStatus.Empty marks the card empty here. Expired or other statuses leave
                // IsCardEmpty false.
                IsCardEmpty = ActiveCardManager.CurrentCard.Status == CardStatus.Empty;
                // Example: 3 uses left out of 10 gives "3/10".
                UsesRemaining = $"{ActiveCardManager.CurrentCard.UsesRemaining}/{ActiveCardManager.CurrentCard.OriginalUses}";
            }
            else
            {
                // Logged out shows an empty string rather than a count.
                UsesRemaining = "";
            }
            Console.WriteLine("UsesRemaining " +  UsesRemaining);

        }
        #endregion

        #region CheckingAccessAnalysis
        /// <summary>
        /// Entry point of the command. A user who is not logged in, or who has no current card,
        /// gets the registration prompt. Otherwise the card's status decides between running the
        /// analysis and prompting for a new card. Any exception becomes an error dialog that uses
        /// the default title.
        /// </summary>
        private async Task CheckIfAccessAllowedToAiAnalysis()
        {
            try
            {
                if (!_activeCardManager.IsLoggedIn)
                {
                    PromptCardRegistration();
                    return;
                }

                // Asks the store for the card, then reads the active manager's current card.
                var card = await GetCurrentCardAsync();
                if (card == null)
                {
                    PromptCardRegistration();
                    return; 
                }
                // Status checks run only after the card has been read back from the store.
                HandleCardStatus(card); 

            }
            catch (Exception ex)
            {
                // Passing null for the title makes ShowErrorPopup fall back to the localized
                // "error occurred" title.
                ShowErrorPopup(null, ex.Message); 
            }
        }

        private void PromptCardRegistration()
        {
            OpenCardActivationIfConfirmed(
                noCardRegisteredTitle,
                noCardRegisteredDescription,
                cancel,
                addCard);
        }

        /// <summary>
        /// The value returned by GetCard is discarded. The result is whatever
        /// _activeCardManager.CurrentCard holds once that call has completed.
        /// </summary>
        private async Task<CardModel?> GetCurrentCardAsync()
        {
            // CurrentCard is dereferenced before the store call, so a logged-in manager is
            // expected to expose a current card here.
            await _cardStoreService.GetCard(_activeCardManager.CurrentCard.Id); 
            return _activeCardManager.CurrentCard; 
        }

        /// <summary>
        /// Three cases are handled. An active card with uses left starts the analysis. An empty
        /// card gets the no-balance prompt. An expired card gets the expired prompt. Any other
        /// combination, such as an active card with 0 uses, returns without a dialog.
        /// </summary>
        private void HandleCardStatus(CardModel? card)
        {
            // Both the status and a positive use count are required. Example: Active with 0 uses
            // skips this branch and, not being Empty or Expired, ends with no action.
            if (card.Status == CardStatus.Active && card.UsesRemaining > 0)
            {
                // The analysis starts without this method waiting for it to finish.
                TryGenerateAnalysis();
                return;
            }
            if (card.Status ==  CardStatus.Empty)
            {
                PromptCardActivation( noBalanceTitle, noBalanceDescription);
                return; 
            }
            if (card.Status  == CardStatus.Expired)
            {
                PromptCardActivation( cardExpiredTitle,  cardExpiredDescription);
                return; 
            }
        }

        /// <summary>
        /// Shares the registration prompt's buttons and differs only in title and description.
        /// </summary>
        private void PromptCardActivation(string title, string description)
        {
            OpenCardActivationIfConfirmed(
                title,
                description,
                cancel,
                addCard); 
        }

        /// <summary>
        /// The parameters named cancel and addCard shadow the fields of the same names, so the
        /// values passed in are the ones used.
        /// </summary>
        private void OpenCardActivationIfConfirmed(string title, string description, string cancel, string addCard)
        {
            // The confirm button is labelled with addCard. The callback receives the user's
            // choice, and only a true choice raises OuvrirCarteActivation.
            userInteraction.Confirm(
                title,
                description,
                addCard,
                cancel,
                OpenCardActivation);
        }

        /// <summary>
        /// A cancelled dialog does nothing.
        /// </summary>
        private void OpenCardActivation(bool isConfirmed)
        {
            if (isConfirmed)
            {
                OuvrirCarteActivation?.Invoke();
            }
        }


        /// <summary>
        /// A null or empty title or message is replaced by a localized default, so the dialog never
        /// shows a blank field.
        /// </summary>
        private void ShowErrorPopup(string? title, string? message)
        {
            if (string.IsNullOrEmpty(message))
            {
                message = somethingWrongTryLater;
            }
            if (string.IsNullOrEmpty(title))
            {
                title = errorOccurred;
            }
            userInteraction.ShowMessageDialog(title, message, okBtn);
        }

        /// <summary>
        /// Handle generation of ai analys 
        /// </summary>
        public async Task TryGenerateAnalysis()
        {
            // Stops quietly if the user declines. GenerateAnalysis runs only after a yes.
            if (!ComfirmToGenerateAnalysis()) return;
            await GenerateAnalysis();
        }

        /// <summary>
        /// Uses the blocking Confirm overload that returns the choice as a bool, unlike the
        /// callback overload used for the card prompts.
        /// </summary>
        private bool ComfirmToGenerateAnalysis()
        {
            return userInteraction.Confirm(
                confirmationTitle,
                confirmationDescription,
                confirm,
                cancel);
        }

        /// <summary>
        /// Runs in order: busy on, path checks, request built, popup opened, provider called. On
        /// success the result is applied. On a failed result or an exception it waits 600 ms, shows
        /// an error and closes the popup. The busy flag is cleared in finally on every exit,
        /// including the early return for a missing path.
        /// </summary>
        private async Task GenerateAnalysis()
        {
            try
            {
                // Set before the popup exists, so at this point only the tab's own IsBusy changes,
                // unless a popup from an earlier run is still stored.
                SetBusyState(true);
                
                string imagePath = GetImagePath();
                string validatedPath = ValidateImagePath(imagePath); 

                // ValidateImagePath has already shown the "No image selected." dialog, so this
                // return is silent.
                if (string.IsNullOrEmpty(validatedPath)) return;

                ImageIR imageIR = CreateImageIR(validatedPath);

                string realImagePath = GetRealImagePath(validatedPath);

                AnalysisRequest request = BuildAnalysisRequest(imageIR, validatedPath, realImagePath);

                // The popup opens before the network call, so the user sees it in its busy state
                // while the analysis runs.
                OpenAnalysisPopup();

                // A result with IsSuccess false is handled below. Exceptions thrown by the
                // provider go to the catch block.
                var result = await ExecuteAnalysisAsync(request);
                
                if (result.IsSuccess)
                {
                    await ApplyAnalysisResult(result.Value); 
                    return;
                }
                // The 600 ms pause comes before the error dialog and before the popup closes. The
                // exception branch below does the same.
                await Task.Delay(600);
                ShowErrorPopup(errorOccurred, result.Message);
                this.AssessmentPopupViewModel.Close();

            } catch (Exception ex)
            {
                await Task.Delay(600);
                ShowErrorPopup(errorOccurred, ex.Message);
                this.AssessmentPopupViewModel.Close();
            } finally
            {
                
                // Clears IsBusy on both the tab and the current popup, whichever path ended the
                // run.
                SetBusyState(false); 
            }
        }

        private string GetImagePath()
        {
            return mainViewModel.RapViewModel.InspectionActive.ImageIRViewModel.LocalPath; 
        }

        private void SetBusyState(bool state)
        {
            IsBusy = state;
            if (AssessmentPopupViewModel != null)
                AssessmentPopupViewModel.IsBusy = state;
        }

        /// <summary>
        /// Null, empty or whitespace-only paths show a dialog and return null. Any other path is
        /// returned unchanged.
        /// </summary>
        private string ValidateImagePath(string imagePath)
        {
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                ShowErrorPopup(null, "No image selected.");
                return null;
            }
            return imagePath;
        }

        private ImageIR CreateImageIR(string path)
        {
            return new ImageIR(new Uri(path), mainViewModel.Palette);
        }

        /// <summary>
        /// The argument is not read. The path comes from the active inspection's visible-light
        /// image and is kept only if File.Exists finds it, so a missing image or a missing file
        /// gives null.
        /// </summary>
        private string GetRealImagePath(string irImagePath)
        {
            string path = mainViewModel.RapViewModel.InspectionActive.ImageNumeriqueViewModel?.LocalPath; 
            return File.Exists(path) ? path : null; 
        }

        /// <summary>
        /// The IR image is always the first entry in the image list. The visible-light image is
        /// added second, only when realPath is present. Both files are read in full and sent as
        /// base64 with a MIME type worked out from the extension. An unsupported extension throws
        /// here, before the popup opens.
        /// </summary>
        private AnalysisRequest BuildAnalysisRequest(ImageIR imageIR, string irPath, string? realPath)
        {
            string irExtension = Path.GetExtension(irPath);
            string fileName = Path.GetFileNameWithoutExtension(irPath);
            string normalizedLabel = NormalizeLabel(fileName);
            // The physical measurements may be null. Each influence value then falls back to 0.
            var grandeurs = mainViewModel.RapViewModel.InspectionActive.ImageIRViewModel.GrandeursPhysiquesActuelles;

            // GetMimeType throws NotSupportedException for extensions outside its table.
            // GenerateAnalysis catches it and shows it as an error.
            List<AnalysisImage> analysisImages = new List<AnalysisImage>()
    {
        new AnalysisImage
        {
            ContentType = GetMimeType(irExtension),
            ContentInBase64 = ConvertToBase64String(irPath),
        }
    };

            // An analysis with only the IR image is still sent when no visible-light file exists.
            if (!string.IsNullOrEmpty(realPath))
            {
                var realImage = new AnalysisImage
                {
                    ContentType = GetMimeType(Path.GetExtension(realPath)),
                    ContentInBase64 = ConvertToBase64String(realPath),
                };
                analysisImages.Add(realImage);
            }

            // Example: humidity 45.7 becomes HumidityInPercent 45, because the int cast truncates.
            // The min and max temperatures come from the freshly built ImageIR, not from the view
            // model.
            return new AnalysisRequest
            {
                CardId = ActiveCardManager.CurrentCard.Id,
                Label = normalizedLabel,
                Culture = CultureManager.UICulture.ToString(),
                Influences = new InfluenceParameters
                {
                    Emissivity = grandeurs?.Emissivite ?? 0f,
                    HumidityInPercent = (int)(grandeurs?.Humidite ?? 0f),
                    AmbientTemperatureInCelsius = grandeurs?.TempAmbiante ?? 0f,
                    EffectiveDistanceInMeters = grandeurs?.DistanceEffective ?? 0f,
                    MinTemperatureInCelsius = imageIR.TempMin,
                    MaxTemperatureInCelsius = imageIR.TempMax
                },
                Images = analysisImages,
            };
        }


        /// <summary>
        /// Removes a trailing "_IR" in any letter case. Example: "wall_ir" becomes "wall", while
        /// "wall_IR2" stays as it is.
        /// </summary>
        private string NormalizeLabel(string fileName)
        {
            return fileName.EndsWith("_IR", StringComparison.OrdinalIgnoreCase)
                ? fileName.Substring(0, fileName.Length - 3)
                : fileName;
        }

        /// <summary>
        /// A null path gives null. Otherwise the whole file is loaded into memory before encoding,
        /// and a missing file throws from File.ReadAllBytes.
        /// </summary>
        public static string ConvertToBase64String(string imagePath)
        {
            if (imagePath == null) return null;
            byte[] imageBytes = System.IO.File.ReadAllBytes(imagePath);
            return Convert.ToBase64String(imageBytes);
        }


        /// <summary>
        /// Builds a new popup view model on every run and stores it in AssessmentPopupViewModel
        /// before opening it. Handlers are attached only to this new instance.
        /// </summary>
        private void OpenAnalysisPopup()
        {
            AssessmentPopupViewModel = CreatePopupViewModel();
            // Both "validate" and "fill with original" copy the popup's unadjusted texts, so both
            // events share one handler.
            AssessmentPopupViewModel.ValidateAnalysis += ValidateAiAnalys;
            AssessmentPopupViewModel.FillWithOriginalAssessmentRequest += ValidateAiAnalys;
            AssessmentPopupViewModel.FillWithAdjustedAssessmentRequest += FillWithAdjustedAssessment;

            userInteraction.OpenPopup(AssessmentPopupViewModel);
        }

        /// <summary>
        /// The popup starts with IsBusy true and shows the active inspection's preview images while
        /// the request runs.
        /// </summary>
        private RapportAnalysePopupViewModel CreatePopupViewModel()
        {
            var popup = new RapportAnalysePopupViewModel(userInteraction, analysisProvider)
            {
                IsBusy = true
            };

            // Missing IR or visible-light view models produce DisplayImage entries with null name
            // and image, because of the null-conditional reads in CreateAnalysisImageSet.
            popup.InitializeWithImages(CreateAnalysisImageSet());

            return popup;
        }

        private AnalysisImageSet CreateAnalysisImageSet()
        {
            InspectionViewModel vm = mainViewModel.RapViewModel.InspectionActive;

            DisplayImage irImage = new DisplayImage(vm.ImageIRViewModel?.Nom, vm.ImageIRViewModel?.ApercuImage);
            DisplayImage realImage = new DisplayImage(vm.ImageNumeriqueViewModel?.Nom, vm.ImageNumeriqueViewModel?.ApercuImage);

            return new AnalysisImageSet(irImage, realImage);
        }

        private async Task<Result<AnalysisResult>> ExecuteAnalysisAsync(AnalysisRequest request)
        {
            return  await analysisProvider.Analyze(request);
        }

        /// <summary>
        /// Runs the response check first, then updates the card credits from analysis.Credit. The
        /// requery at the end lets command CanExecute states react to the new credit values.
        /// </summary>
        private async Task ApplyAnalysisResult(AnalysisResult analysis)
        {
            await ExtractResponse(analysis);
            UpdateCurrentCardStates(analysis.Credit);

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// A response whose observations contain the [FILTER_ERROR] marker is treated as an error.
        /// The marker is removed, the remaining trimmed text is shown as the message, and the popup
        /// closes. Example: "[FILTER_ERROR] category" shows "category". Any other response is
        /// loaded into the popup, which is marked initialized and no longer busy.
        /// </summary>
        private async Task ExtractResponse(AnalysisResult analysisResult)
        {
            // The search is case-insensitive, but the Replace on the next line uses the marker
            // exactly as written.
            if (analysisResult.Observations.IndexOf("[FILTER_ERROR]", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string errorCategory = analysisResult.Observations.Replace("[FILTER_ERROR]", "").Trim();
                await Task.Delay(600);
                ShowErrorPopup(aiAnalysis, errorCategory);
                this.AssessmentPopupViewModel.Close();
                return;
            }

            this.AssessmentPopupViewModel.AnalysisResult = analysisResult;
            this.AssessmentPopupViewModel.IsInitialized = true;
            this.AssessmentPopupViewModel.IsBusy = false;
            return;
        }


        /// <summary>
        /// The credit update is skipped when nobody is logged in.
        /// </summary>
        private void UpdateCurrentCardStates(CreditInfo credit)
        {
            if (ActiveCardManager.IsLoggedIn)
            {
                _activeCardManager.UpdateCurrentCardStats(credit);
            }
        }

        /// <summary>
        /// The extension is lower-cased first, so ".PNG" and ".png" both map to image/png. Only
        /// png, jpg/jpeg, gif, webp and bmp are accepted; anything else throws.
        /// </summary>
        private static string GetMimeType(string extension)
        {
            string ext = extension.ToLower();
            return ext switch
            {
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".gif" => "image/gif",
                ".webp" => "image/webp",
                ".bmp" => "image/bmp",
                _ => throw new NotSupportedException($"Unsupported image format: {ext}. Should have been converted.")
            };
        }

    

        /// <summary>
        /// Copies the popup's original recommendations, observations and priority into the active
        /// inspection, replacing whatever it held.
        /// </summary>
        private void ValidateAiAnalys()
        {
            mainViewModel.RapViewModel.InspectionActive.Recommandations = AssessmentPopupViewModel.Recommandations;
            mainViewModel.RapViewModel.InspectionActive.Observations = AssessmentPopupViewModel.Observations;
            mainViewModel.RapViewModel.InspectionActive.Priorite = AssessmentPopupViewModel.Priorite;
        }

        /// <summary>
        /// Same as ValidateAiAnalys but takes the adjusted versions of the three values from the
        /// popup.
        /// </summary>
        private void FillWithAdjustedAssessment()
        {
            mainViewModel.RapViewModel.InspectionActive.Recommandations = AssessmentPopupViewModel.AdjustedRecommandations;
            mainViewModel.RapViewModel.InspectionActive.Observations = AssessmentPopupViewModel.AdjustedObservations; 
            mainViewModel.RapViewModel.InspectionActive.Priorite = AssessmentPopupViewModel.AdjustedPriorite;
        }

        #endregion


        /// <summary>
        /// The new thumbnail's Tag is set to the image's local path, which serves as its key
        /// everywhere in this class. Its border brush is bound to the explorer or the inspection
        /// selection path, with the Tag as converter parameter. The control is added to the
        /// matching list and also returned.
        /// </summary>
        public ExplorerImageIR GenererExplorerImageIR(ImageIRViewModel imageIRVM, bool inspection)
        {
            ExplorerImageIR explorerImageIR = new();
            explorerImageIR.DataContext = imageIRVM;
            explorerImageIR.imageExplorer.Tag = imageIRVM.Uri.LocalPath;
            // Two handlers share the left click: selection handling here and dragging in the
            // explorer view model.
            explorerImageIR.imageExplorer.MouseLeftButtonDown += new MouseButtonEventHandler(mainViewModel.RapViewModel.RessourceTabViewModel.OnSelection);
            explorerImageIR.imageExplorer.MouseLeftButtonDown += new MouseButtonEventHandler(mainViewModel.RelViewModel.ExplorerViewModel.doDragImageExplorer);
            // inspection false places the thumbnail in the open-images list with a border tied to
            // ExplorerSelectedPath. true places it in the inspections list with a border tied to
            // InspectionSelectedPath.
            if (!inspection)
            {
                Binding binding = new Binding("ExplorerSelectedPath")
                {
                    Source = mainViewModel.RapViewModel,
                    Mode = BindingMode.OneWay,
                    ConverterParameter = explorerImageIR.imageExplorer.Tag,
                    Converter = new StringCompareToBrushConverter()
                };
                explorerImageIR.imageBorderExplorer.SetBinding(Border.BorderBrushProperty, binding);
                mainViewModel.MainWindow.Rapport.RapportRessources.spImagesOuvertes.Items.Add(explorerImageIR);
            }
            else
            {
                Binding binding = new Binding("InspectionSelectedPath")
                {
                    Source = mainViewModel.RapViewModel,
                    Mode = BindingMode.OneWay,
                    ConverterParameter = explorerImageIR.imageExplorer.Tag,
                    Converter = new StringCompareToBrushConverter()
                };
                explorerImageIR.imageBorderExplorer.SetBinding(Border.BorderBrushProperty, binding);
                mainViewModel.MainWindow.Rapport.RapportRessources.spInspectionsOuvertes.Items.Add(explorerImageIR);
            }
            return explorerImageIR;
        }

        /// <summary>
        /// Handles three cases for a path. If it is in the open-images list, it is moved into the
        /// inspections. If it is already an inspection, it is reordered to where the mouse is.
        /// Otherwise the file is opened and, if an open-images thumbnail exists for it afterwards,
        /// that thumbnail is added.
        /// </summary>
        public void DoAjouterInspection(string path)
        {
            UIElement inspectionUI = null;
            UIElement uiElement = null;
            // Matching is exact string equality between the Tag and the path.
            foreach (ExplorerImageIR explorerImageOuverte in mainViewModel.MainWindow.Rapport.RapportRessources.spImagesOuvertes.Items)
            {
                if (explorerImageOuverte.imageExplorer.Tag.ToString().Equals(path))
                {
                    inspectionUI = explorerImageOuverte;
                    break;
                }
            }

            if (inspectionUI != null)
            {
                mainViewModel.RapViewModel.ExplorerSelectedPath = path;
                AddInspection((ExplorerImageIR)inspectionUI);
            }
            else
            {
                // Reordering uses the current screen mouse position, so it gives a meaningful
                // position only when called during a drop onto the list.
                System.Drawing.Point mousePosition = System.Windows.Forms.Control.MousePosition;
                int index = -1;
                int i = 0;
                double distMin = 1e+9;
                // For each inspection thumbnail above the mouse (positive Y in its own
                // coordinates) that is closer than any earlier one, index is incremented. i counts
                // the thumbnails before the one whose Tag equals path. Example: with thumbnails A,
                // B, C stacked top to bottom and the mouse inside B, A and B pass, so index is 1.
                // Dropping C there gives i = 2, and C moves to position 1.
                foreach (ExplorerImageIR explorerImageIR in mainViewModel.MainWindow.Rapport.RapportRessources.spInspectionsOuvertes.Items)
                {
                    Point pos = explorerImageIR.PointFromScreen(new Point(mousePosition.X, mousePosition.Y));
                    if (pos.Y > 0)
                    {
                        pos = explorerImageIR.PointFromScreen(new Point(mousePosition.X, mousePosition.Y));
                        if (Math.Abs(pos.Y) < distMin)
                        {
                            pos = explorerImageIR.PointFromScreen(new Point(mousePosition.X, mousePosition.Y));
                            distMin = Math.Abs(pos.Y);
                            index++;
                        }
                    }
                    if (explorerImageIR.imageExplorer.Tag.ToString().Equals(path))
                    {
                        uiElement = explorerImageIR;
                    }

                    // i stops growing once the matching thumbnail is found, so it ends as that
                    // thumbnail's position. If there is no match, it ends as the item count.
                    if (uiElement == null)
                    {
                        i++;
                    }
                   
                }
                // uiElement is set only when the path is already an inspection. Otherwise the else
                // branch opens the file.
                if (uiElement != null)
                {
                    // When the mouse is above every thumbnail, no item passes the test and index
                    // stays -1. It is then clamped to 0 so the item moves to the top.
                    if (!i.Equals(index))
                    {
                        if (index.Equals(-1))
                        {
                            index = 0;
                        }
                        // The same move is applied to the UI items, ListeInspectionViewModel and
                        // Rapport.ListeInspectionModel, which keeps the three lists in the same
                        // order by position.
                        ExplorerImageIR insp = (ExplorerImageIR)mainViewModel.MainWindow.Rapport.RapportRessources.spInspectionsOuvertes.Items.GetItemAt(i);
                        InspectionViewModel inspVM = mainViewModel.RapViewModel.ListeInspectionViewModel[i];
                        mainViewModel.MainWindow.Rapport.RapportRessources.spInspectionsOuvertes.Items.RemoveAt(i);
                        mainViewModel.MainWindow.Rapport.RapportRessources.spInspectionsOuvertes.Items.Insert(index, insp);

                        mainViewModel.RapViewModel.ListeInspectionViewModel.RemoveAt(i);
                        mainViewModel.RapViewModel.ListeInspectionViewModel.Insert(index, inspVM);

                        mainViewModel.RapViewModel.Rapport.ListeInspectionModel.RemoveAt(i);
                        mainViewModel.RapViewModel.Rapport.ListeInspectionModel.Insert(index, inspVM.InspectionModel);
                    }
                    mainViewModel.MainWindow.Rapport.RapportRessources.scrollviewerInspections.ScrollToBottom();
                    mainViewModel.RapViewModel.InspectionSelectedPath = path;
                    mainViewModel.RapViewModel.ExplorerSelectedPath = null;
                    CommandManager.InvalidateRequerySuggested();

                    // After a reorder, the first inspection becomes active, whichever item was
                    // moved.
                    mainViewModel.RapViewModel.InspectionActive = mainViewModel.RapViewModel.ListeInspectionViewModel[0];
                    mainViewModel.MainWindow.Rapport.RapportAnalyse.ComboboxGraphiques.SelectedIndex = 0;
                }
                else
                {
                    // Opening the file is expected to register an ImageIRViewModel among
                    // MdiChildren. The loops below look for it and then for its thumbnail in the
                    // open-images list. If either is missing, nothing is added.
                    mainViewModel.RelViewModel.GestionImageEtVideoViewModel.OpenFile(new Uri(path), false);
                    ImageIRViewModel imageIRVM = null;
                    foreach (MdiChildViewModel mdi in mainViewModel.RelViewModel.MdiChildren)
                    {
                        if (mdi is ImageIRViewModel imageIRViewModel && imageIRViewModel.Uri.LocalPath.Equals(path))
                        {
                            imageIRVM = imageIRViewModel;
                        }
                    }
                    if (imageIRVM != null)
                    {
                        foreach(ExplorerImageIR explorerImageIR in mainViewModel.MainWindow.Rapport.RapportRessources.spImagesOuvertes.Items)
                        {
                            if (explorerImageIR.imageExplorer.Tag.ToString().Equals(path))
                            {
                                mainViewModel.RapViewModel.ExplorerSelectedPath = path;
                                AddInspection(explorerImageIR);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a view model and its model to the parallel lists. The first inspection ever added
        /// becomes active. The thumbnail is rebound to InspectionSelectedPath and moved from the
        /// open-images list to the inspections list, and the selection moves from the explorer side
        /// to the inspection side.
        /// </summary>
        void AddInspection(ExplorerImageIR explorerImageIR)
        {
            AddInListeInspection(new InspectionViewModel(mainViewModel, (ImageIRViewModel)explorerImageIR.DataContext));
            // A count of exactly 1 means the list was empty before this add.
            if (mainViewModel.RapViewModel.ListeInspectionViewModel.Count == 1)
            {
                mainViewModel.RapViewModel.InspectionActive = mainViewModel.RapViewModel.ListeInspectionViewModel[0];
            }
            // Rebinding replaces the explorer-side border binding, so the highlight now follows
            // InspectionSelectedPath.
            Binding binding = new Binding("InspectionSelectedPath")
            {
                Source = mainViewModel.RapViewModel,
                Mode = BindingMode.OneWay,
                ConverterParameter = explorerImageIR.imageExplorer.Tag,
                Converter = new StringCompareToBrushConverter()
            };
            explorerImageIR.imageBorderExplorer.SetBinding(Border.BorderBrushProperty, binding);

            mainViewModel.MainWindow.Rapport.RapportRessources.spImagesOuvertes.Items.Remove(explorerImageIR);
            mainViewModel.MainWindow.Rapport.RapportRessources.spInspectionsOuvertes.Items.Add(explorerImageIR);

            mainViewModel.MainWindow.Rapport.RapportRessources.scrollviewerInspections.ScrollToBottom();

            // InspectionSelectedPath takes the explorer selection, which callers set to this
            // thumbnail's path just before the call.
            mainViewModel.RapViewModel.InspectionSelectedPath = mainViewModel.RapViewModel.ExplorerSelectedPath;
            mainViewModel.RapViewModel.ExplorerSelectedPath = null;
            CommandManager.InvalidateRequerySuggested();

            // Resets the chart selector to its first entry whenever an inspection is added.
            mainViewModel.MainWindow.Rapport.RapportAnalyse.ComboboxGraphiques.SelectedIndex = 0;

        }

        /// <summary>
        /// The view-model list and the report model list must change together, or the positional
        /// moves in DoAjouterInspection would address different inspections.
        /// </summary>
        void AddInListeInspection(InspectionViewModel inspectionViewModel)
        {
            mainViewModel.RapViewModel.ListeInspectionViewModel.Add(inspectionViewModel);
            mainViewModel.RapViewModel.Rapport.ListeInspectionModel.Add(inspectionViewModel.InspectionModel);
        }

        /// <summary>
        /// Removes by reference from both lists. An item missing from either list is simply not
        /// found there.
        /// </summary>
        void RemoveInListeInspection(InspectionViewModel inspectionViewModel)
        {
            mainViewModel.RapViewModel.ListeInspectionViewModel.Remove(inspectionViewModel);
            mainViewModel.RapViewModel.Rapport.ListeInspectionModel.Remove(inspectionViewModel.InspectionModel);
        }

        /// <summary>
        /// If several inspections refer to the same image, the last match is the one removed.
        /// </summary>
        public void RemoveListeInspectionViewModel(ImageIRViewModel imageIRVM)
        {
            InspectionViewModel? insp = null;
            foreach (InspectionViewModel inspectionViewModel in mainViewModel.RapViewModel.ListeInspectionViewModel)
            {
                if (inspectionViewModel.ImageIRViewModel == imageIRVM)
                {
                    insp = inspectionViewModel;
                }
            }
            RemoveInListeInspection(insp);
        }

        /// <summary>
        /// Adding is allowed only while a thumbnail is selected in the open-images list.
        /// </summary>
        public bool CanDoAjouterInspection()
        {
            if (mainViewModel.RapViewModel.ExplorerSelectedPath != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only paths found in the inspections list are removed. Other paths are ignored. The path
        /// is selected first because SupprInspection hands that selection back to the explorer
        /// side.
        /// </summary>
        public void DoSupprimerInspection(string path)
        {
            UIElement? inspectionUI = null;
            foreach (ExplorerImageIR explorerImageIR in mainViewModel.MainWindow.Rapport.RapportRessources.spInspectionsOuvertes.Items)
            {
                if (explorerImageIR.imageExplorer.Tag.ToString().Equals(path))
                {
                    inspectionUI = explorerImageIR as UIElement;
                    break;
                }
            }
            if (inspectionUI != null)
            {
                mainViewModel.RapViewModel.InspectionSelectedPath = path;
                SupprInspection((ExplorerImageIR)inspectionUI);
            }
        }

        /// <summary>
        /// Reverses AddInspection. The inspection is removed from both lists, the active inspection
        /// is reassigned if needed, the thumbnail is rebound and moved back to the open-images
        /// list, the preview is cleared and the two selection paths are recomputed.
        /// </summary>
        void SupprInspection(ExplorerImageIR explorerImageIR)
        {
            InspectionViewModel? inspectionViewModel = null;
            foreach (InspectionViewModel inspectionVM in mainViewModel.RapViewModel.ListeInspectionViewModel)
            {
                if (inspectionVM.ImageIRViewModel == explorerImageIR.DataContext)
                {
                    inspectionViewModel = inspectionVM;
                }
            }

            if (inspectionViewModel != null)
            {
                RemoveInListeInspection(inspectionViewModel);
            }

            // With no inspections left, the tab control switches to index 1 and there is no active
            // inspection. Otherwise, removing the active inspection makes the first remaining one
            // active.
            if (mainViewModel.RapViewModel.ListeInspectionViewModel.Count == 0)
            {
                mainViewModel.MainWindow.Rapport.Onglets.SelectedIndex = 1;
                mainViewModel.RapViewModel.InspectionActive = null;
            }
            else if (inspectionViewModel == mainViewModel.RapViewModel.InspectionActive)
            {
                mainViewModel.RapViewModel.InspectionActive = mainViewModel.RapViewModel.ListeInspectionViewModel[0];
            }

            // The border now follows ExplorerSelectedPath again, matching the list the thumbnail
            // returns to.
            Binding binding = new Binding("ExplorerSelectedPath")
            {
                Source = mainViewModel.RapViewModel,
                Mode = BindingMode.OneWay,
                ConverterParameter = explorerImageIR.imageExplorer.Tag,
                Converter = new StringCompareToBrushConverter()
            };
            explorerImageIR.imageBorderExplorer.SetBinding(Border.BorderBrushProperty, binding);

            mainViewModel.MainWindow.Rapport.RapportRessources.spInspectionsOuvertes.Items.Remove(explorerImageIR);
            mainViewModel.MainWindow.Rapport.RapportRessources.spImagesOuvertes.Items.Add(explorerImageIR);

            // Clears the preview, which MiseAJoursApercu fills from InspectionSelectedPath.
            mainViewModel.MainWindow.Rapport.RapportRessources.ApercuImage.DataContext = null;

            // The removed path becomes the explorer selection, because DoSupprimerInspection had
            // placed it in InspectionSelectedPath.
            mainViewModel.RapViewModel.ExplorerSelectedPath = mainViewModel.RapViewModel.InspectionSelectedPath;
            // The inspection selection moves to the first remaining inspection's path, or to null
            // when the list is empty. The loop breaks after its first item.
            if (mainViewModel.RapViewModel.ListeInspectionViewModel.Count == 0)
            {
                mainViewModel.RapViewModel.InspectionSelectedPath = null;
            }
            else
            {
                foreach (InspectionViewModel inspVM in mainViewModel.RapViewModel.ListeInspectionViewModel)
                {
                    mainViewModel.RapViewModel.InspectionSelectedPath = inspVM.ImageIRViewModel.Uri.LocalPath;
                    break;
                }
            }
            CommandManager.InvalidateRequerySuggested();
        }

        public bool CanDoSupprimerInspection()
        {
            if (mainViewModel.RapViewModel.InspectionSelectedPath != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Click handler for every thumbnail image. The path comes from the image's Tag, and clicks
        /// on anything without a Tag are ignored.
        /// </summary>
        public void OnSelection(object sender, MouseButtonEventArgs e)
        {
            string? path = null;
            System.Windows.Controls.Image? image = sender as System.Windows.Controls.Image;
            if (image != null && image.Tag != null)
            {
                path = image.Tag.ToString();
            }
            if (path != null)
            {
                bool canBeInspection = false;
                try
                {
                    // Climbs six parent levels to find whether the image sits inside
                    // spInspectionsOuvertes. A failed cast or a null parent throws, is caught, and
                    // the image is then treated as an open image.
                    if (((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)((FrameworkElement)image.Parent).Parent).Parent).Parent).Parent).Parent).Name.Equals("spInspectionsOuvertes"))
                    {
                        canBeInspection = true;
                    }
                }
                catch
                {
                    //in case image load has failed
                }

                // Open images: a double click adds the image as an inspection and clears the
                // explorer selection. A single click on the selected image deselects it, and a
                // single click on any other image selects it.
                if (!canBeInspection)
                {
                    // The first click of a double click has already run the single-click branch
                    // and changed the selection once before this branch runs.
                    if (e.ClickCount == 2)
                    {
                        DoAjouterInspection(path);
                        mainViewModel.RapViewModel.ExplorerSelectedPath = null;
                    }
                    else if (mainViewModel.RapViewModel.ExplorerSelectedPath != null && mainViewModel.RapViewModel.ExplorerSelectedPath.Equals(path))
                    {
                        mainViewModel.RapViewModel.ExplorerSelectedPath = null;
                    }
                    else
                    {
                        mainViewModel.RapViewModel.ExplorerSelectedPath = path;
                    }
                }
                else
                {
                    // Inspections: a click on the selected one deselects it, any other click
                    // selects the clicked one. There is no double-click action here.
                    if (mainViewModel.RapViewModel.InspectionSelectedPath != null && mainViewModel.RapViewModel.InspectionSelectedPath.Equals(path))
                    {
                        mainViewModel.RapViewModel.InspectionSelectedPath = null;
                    }
                    else
                    {
                        mainViewModel.RapViewModel.InspectionSelectedPath = path;
                    }
                }

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Points the preview at the open ImageIRViewModel whose path equals
        /// InspectionSelectedPath. With no match, including a null selection, the preview gets
        /// null.
        /// </summary>
        public void MiseAJoursApercu()
        {
            ImageIRViewModel? imageIRVM = null;
            foreach (MdiChildViewModel mdi in mainViewModel.RelViewModel.MdiChildren)
            {
                if (mdi is ImageIRViewModel imageIRViewModel && imageIRViewModel.Uri.LocalPath.Equals(mainViewModel.RapViewModel.InspectionSelectedPath))
                {
                    imageIRVM = imageIRViewModel;
                }
            }
            mainViewModel.MainWindow.Rapport.RapportRessources.ApercuImage.DataContext = imageIRVM;
        }

        /// <summary>
        /// Looks up the MDI window for the selected inspection's path, focuses it, switches the
        /// ribbon to tab 0 and enters survey mode. Nothing happens without a selection or a
        /// matching open window.
        /// </summary>
        public void DoEditerReleve()
        {
            if (mainViewModel.RapViewModel.InspectionSelectedPath != null)
            {
                ImageIRViewModel? imageIRVM = null;
                foreach (MdiChildViewModel mdi in mainViewModel.RelViewModel.MdiChildren)
                {
                    if (mdi is ImageIRViewModel imageIRViewModel && imageIRViewModel.Uri.LocalPath.Equals(mainViewModel.RapViewModel.InspectionSelectedPath))
                    {
                        imageIRVM = imageIRViewModel;
                    }
                }

                if (imageIRVM != null)
                {
                    imageIRVM.MdiChild.Focus();
                    mainViewModel.MainWindow.Rubban.Ribbon.SelectedIndex = 0;
                    mainViewModel.DoOuvrirModeReleveCommand();
                }
            }
        }

        /// <summary>
        /// Mouse wrapper used for the preview image. Only a double click opens editing.
        /// </summary>
        public void DoEditerReleve(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                DoEditerReleve();
            }
        }

        /// <summary>
        /// Same as DoEditerReleve, but the window is matched by reference to the active
        /// inspection's ImageIRViewModel rather than by the selected path.
        /// </summary>
        public void DoEditerReleveInspectionActive(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                ImageIRViewModel? imageIRVM = null;
                foreach (MdiChildViewModel mdi in mainViewModel.RelViewModel.MdiChildren)
                {
                    if (mdi is ImageIRViewModel imageIRViewModel && imageIRViewModel == mainViewModel.RapViewModel.InspectionActive.ImageIRViewModel)
                    {
                        imageIRVM = imageIRViewModel;
                    }
                }

                if (imageIRVM != null)
                {
                    imageIRVM.MdiChild.Focus();
                    mainViewModel.MainWindow.Rubban.Ribbon.SelectedIndex = 0;
                    mainViewModel.DoOuvrirModeReleveCommand();
                }
            }
        }

        /// <summary>
        /// Editing needs a selected inspection path. Whether a matching window exists is checked
        /// only when editing runs.
        /// </summary>
        public bool CanDoEditerReleve()
        {
            return mainViewModel.RapViewModel.InspectionSelectedPath != null;
        }

        /// <summary>
        /// Switches to tab index 2 only when at least one inspection exists.
        /// </summary>
        public void DoPasserOngletAnalyse()
        {
            if (mainViewModel.RapViewModel.ListeInspectionViewModel.Count > 0)
            {
                mainViewModel.MainWindow.Rapport.Onglets.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// After switching tabs, makes the inspection whose image path equals
        /// InspectionSelectedPath active. If several match, the last one wins, and with no
        /// selection the active inspection is left unchanged.
        /// </summary>
        public void DoPasserOngletAnalyseSpeficique()
        {
            DoPasserOngletAnalyse();
            if (mainViewModel.RapViewModel.InspectionSelectedPath != null)
            {
                foreach (InspectionViewModel inspectionViewModel in mainViewModel.RapViewModel.ListeInspectionViewModel)
                {
                    if (inspectionViewModel.ImageIRViewModel.Uri.LocalPath.Equals(mainViewModel.RapViewModel.InspectionSelectedPath))
                    {
                        mainViewModel.RapViewModel.InspectionActive = inspectionViewModel;
                    }
                }
            }
        }

        public bool CanDoPasserOngletAnalyse()
        {
            return mainViewModel.RapViewModel.ListeInspectionViewModel.Count > 0;
        }

        /// <summary>
        /// Only DataObject payloads carrying a file drop list are handled. Each dropped path goes
        /// through DoAjouterInspection in drop order.
        /// </summary>
        public void doDropInspections(object sender, DragEventArgs e)
        {
            if (e.Data is DataObject)
            {
                DataObject d = e.Data as DataObject;
                if (d != null)
                {
                    if (d.ContainsFileDropList())
                    {
                        foreach (String path in d.GetFileDropList())
                        {
                            DoAjouterInspection(path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dropping onto the open-images list removes each dropped path from the inspections. Paths
        /// that are not inspections are ignored by DoSupprimerInspection.
        /// </summary>
        private void doDropImagesIROuvertes(object sender, DragEventArgs e)
        {
            if (e.Data is DataObject)
            {
                DataObject d = e.Data as DataObject;
                if (d != null)
                {
                    if (d.ContainsFileDropList())
                    {
                        foreach (String path in d.GetFileDropList())
                        {
                            DoSupprimerInspection(path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes an open image completely. If it is an inspection, it is first moved back to the
        /// open-images list. Its thumbnail is then removed from that list, and the explorer
        /// selection is cleared if it pointed at this image.
        /// </summary>
        public void DoSupprimerImageOuverte(ImageIRViewModel imageIRVM)
        {
            // This must run before the search below, because it may move the thumbnail into
            // spImagesOuvertes, where the removal loop looks for it.
            mainViewModel.RapViewModel.RessourceTabViewModel.DoSupprimerInspection(imageIRVM.Uri.LocalPath);
            ExplorerImageIR? itemDelete = null;
            foreach (ExplorerImageIR explorerImageIR in mainViewModel.MainWindow.Rapport.RapportRessources.spImagesOuvertes.Items)
            {
                if (explorerImageIR.DataContext != null)
                {
                    if (explorerImageIR.DataContext == imageIRVM)
                    {
                        itemDelete = explorerImageIR;
                    }
                }
            }
            if (itemDelete != null)
            {
                mainViewModel.MainWindow.Rapport.RapportRessources.spImagesOuvertes.Items.Remove(itemDelete);
                // The selection string is compared with the Tag object through Equals(object),
                // which matches when the Tag is a string with the same text.
                if (mainViewModel.RapViewModel.ExplorerSelectedPath != null && mainViewModel.RapViewModel.ExplorerSelectedPath.Equals(itemDelete.imageExplorer.Tag))
                {
                    mainViewModel.RapViewModel.ExplorerSelectedPath = null;
                }
            }
        }

        /// <summary>
        /// Runs on collection changes. It forces the chart combobox's ItemsSource multibinding to
        /// recompute, if one is set, and then selects the first chart.
        /// </summary>
        public void UpdateBindingGrapheList(object sender, NotifyCollectionChangedEventArgs e)
        {
            MultiBindingExpression multiBindingExpression = BindingOperations.GetMultiBindingExpression(MainViewModel.MainWindow.Rapport.RapportAnalyse.ComboboxGraphiques, ItemsControl.ItemsSourceProperty);
            if (multiBindingExpression != null)
            {
                multiBindingExpression.UpdateTarget();
            }
            mainViewModel.MainWindow.Rapport.RapportAnalyse.ComboboxGraphiques.SelectedIndex = 0;
        }
    }
}
