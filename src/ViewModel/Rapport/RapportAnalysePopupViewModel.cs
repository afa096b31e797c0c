/*
 * Backs a popup that shows an AI analysis result and lets the user edit its observations,
 * recommendations and priority before validating, rejecting or filling the report. Assigning
 * AnalysisResult copies the original and any adjusted assessment into bindable properties, sets
 * the credit count and timestamp, and tags the result as edited or rejected from its feedback
 * kind. Once IsInitialized is true, each field setter compares the edited fields with the original
 * and updates AssessmentWasUpdated, which together with IsEditing drives CanUpdate. Validating
 * sends the edited assessment as adjusted feedback only when it differs, then raises
 * ValidateAnalysis if auto-populate is on and closes.
 */
using CommunityToolkit.Mvvm.Input;
using WeldaTix.Languages;
using WeldaTix.Model.AI;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Analysis.Images;
using WeldaTix.Model.AnalysisFeedback;
using WeldaTix.Model.Card;
using WeldaTix.Model.Tooltip;
using WeldaTix.Model.Utilities;
using WeldaTix.ViewModel.PopupDialogs;
using WeldaTix.ViewModel.UserControls;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Rapport;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Rapport
{
    internal class RapportAnalysePopupViewModel : DialogViewModel
    {
        /// <summary>
        /// Raised just before the dialog closes on validation, and only while IsAutoPopulateEnabled
        /// is true.
        /// </summary>
        public event Action ValidateAnalysis;
        /// <summary>
        /// Both fill requests are forwarded from the DiffViewModel wired in HandleAdjusted; each is
        /// raised and then the dialog closes.
        /// </summary>
        public event Action FillWithAdjustedAssessmentRequest;
        public event Action FillWithOriginalAssessmentRequest;

        private string tag;
        public string Tag
        { get { return tag; } set { tag = value; OnPropertyChanged(); } }

        private TagTooltipData tagTooltip;

        private DiffViewModel diffViewModel;
        public DiffViewModel DiffViewModel
        { get { return diffViewModel; } set { diffViewModel = value; OnPropertyChanged(); } }

        private AnalysisResult analysisResult;
        /// <summary>
        /// The setter has no equality check, so every assignment, even of the same object, reruns
        /// ExtractAssessment and overwrites any edits in the original fields.
        /// </summary>
        public AnalysisResult AnalysisResult
        {
            get
            {
                return analysisResult;
            }
            set
            {
                analysisResult = value;
                OnPropertyChanged();
                ExtractAssessment();
            }
        }

        /// <summary>
        /// Rebuilt from the edited fields on every AnalysisChanged call; TrySendFeedbackAsync sends
        /// whatever it last held, which ValidateAnalysisPopup refreshes just before sending.
        /// </summary>
        private Assessment newAnalysisResult;
        public Assessment NewAnalysisResult
         { get { return newAnalysisResult; } set { newAnalysisResult = value; OnPropertyChanged(); } }


        /// <summary>
        /// Has no setter, so both AssessmentWasUpdated and IsEditing raise its change notification
        /// themselves.
        /// </summary>
        public bool CanUpdate
        {
            get { return AssessmentWasUpdated && IsEditing; }
        }

        private bool assessmentWasUpdated;
        public bool AssessmentWasUpdated
        {
            get { return assessmentWasUpdated; }

            set
            {
                assessmentWasUpdated = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CanUpdate));
            }
        }

        private bool isAutoPopulateEnabled;
        public bool IsAutoPopulateEnabled
        {
            get { return isAutoPopulateEnabled; }
            set
            {
                isAutoPopulateEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The computed properties below read IsBusy and have no setters, so each one that depends
        /// on it is notified here.
        /// </summary>
        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsNotBusy));
                OnPropertyChanged(nameof(IsReadOnly));
                OnPropertyChanged(nameof(IsEnabled));
                OnPropertyChanged(nameof(IsAnalysisExists));
                OnPropertyChanged(nameof(IsAnalysisModified));
            }
        }

        /// <summary>
        /// Copied from AnalysisResult.Credit; IsAnalysisExists and IsAnalysisModified depend on it,
        /// so both are notified.
        /// </summary>
        private int lastCharge;
        public int LastCharge
        {
            get { return lastCharge; }
            set
            {
                lastCharge = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsAnalysisExists));
                OnPropertyChanged(nameof(IsAnalysisModified));
            }
        }

        private bool isEditing;
        public bool IsEditing
        {
            get { return isEditing; }
            set
            {
                isEditing = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsReadOnly));
                OnPropertyChanged(nameof(IsEnabled));
                OnPropertyChanged(nameof(CanUpdate));
            }
        }

        private bool isAdjusted;
        public bool IsAdjusted
        {
            get { return isAdjusted; }
            set
            {
                isAdjusted = value;
                OnPropertyChanged();
            }
        }

        private bool isRejected;
        public bool IsRejected
        {
            get { return isRejected; }
            set
            {
                isRejected = value;
                OnPropertyChanged();
            }
        }


        public bool IsNotBusy => !IsBusy;
        /// <summary>
        /// Busy overrides editing: with IsBusy false and IsEditing true, IsReadOnly is false and
        /// IsEnabled true, but turning IsBusy on makes both fields read-only regardless of
        /// IsEditing.
        /// </summary>
        public bool IsReadOnly => IsBusy || !IsEditing;
        public bool IsEnabled => !IsReadOnly;
        /// <summary>
        /// True only for a LastCharge of exactly zero while not busy; a LastCharge of 2 gives
        /// false.
        /// </summary>
        public bool IsAnalysisExists => LastCharge == 0 && IsNotBusy;

        /// <summary>
        /// A result without feedback yields a null Kind, which is not Retained, so such a result
        /// counts as modified whenever it exists.
        /// </summary>
        public bool IsAnalysisModified =>
            IsAnalysisExists && AnalysisResult?.Feedback?.Kind != FeedbackKind.Retained;

        private ProgressBarViewModel progressBarViewModel;
        public ProgressBarViewModel ProgressBarViewModel
        {
            get { return progressBarViewModel; }
            set
            {
                progressBarViewModel = value;
                OnPropertyChanged();
            }
        }

        private ImagesPreviewViewModel imagesPreviewViewModel;
        public ImagesPreviewViewModel ImagesPreviewViewModel
        {
            get { return imagesPreviewViewModel; }
            set
            {
                // Notifies only when a different instance is assigned.
                if (imagesPreviewViewModel != value)
                {
                    imagesPreviewViewModel = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Until this is true, field setters skip the comparison, so the bulk assignments in
        /// ExtractAssessment don't mark the assessment as updated; setting it runs one comparison
        /// immediately.
        /// </summary>
        private bool isInitialized;
        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }

            set
            {
                isInitialized = value;
                OnPropertyChanged();
                this.CheckAnalysisChanged();
            }
        }

        private string analyzedAtLocal;
        public string AnalyzedAtLocal
        {
            get { return analyzedAtLocal; }
            set
            {
                analyzedAtLocal = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }


        private string recommandations;
        public string Recommandations
        {
            get { return recommandations; }
            set
            {
                recommandations = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }

        /// <summary>
        /// Adjusted fields are display only: AnalysisChanged compares just Observations,
        /// Recommandations and Priorite, so setting these reruns the check without being able to
        /// change its outcome.
        /// </summary>
        private string adjustedRecommandations;
        public string AdjustedRecommandations
        {
            get { return adjustedRecommandations; }
            set
            {
                adjustedRecommandations = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }

        private string observations;
        public string Observations
        {
            get { return observations; }
            set
            {
                observations = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }
        private string adjustedObservations;
        public string AdjustedObservations
        {
            get { return adjustedObservations; }
            set
            {
                adjustedObservations = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }

        private Priorite priorite;
        public Priorite Priorite
        {
            get { return priorite; }
            set
            {
                priorite = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }

        private Priorite adjustedPriorite;
        public Priorite AdjustedPriorite
        {
            get { return adjustedPriorite; }
            set
            {
                adjustedPriorite = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }


        /// <summary>
        /// Must be set before UpdateTagTooltip, which reads it to build the tooltip.
        /// </summary>
        private string tooltipDescription;
        public string TooltipDescription
        {
            get { return tooltipDescription; }
            set
            {
                tooltipDescription = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }

        public TagTooltipData TagTooltip
        {
            get
            {
                return tagTooltip;
            }
            set
            {
                tagTooltip = value;
                OnPropertyChanged();
                CheckAnalysisChanged();
            }
        }
        /// <summary>
        /// Commands are created on first read and cached, so bindings always get the same instance;
        /// with the toolkit's default options an AsyncRelayCommand cannot execute while its task is
        /// still running, so a second click doesn't start a second send.
        /// </summary>
        public ICommand ValidateAndClosePopupCommand
        {
            get
            {
                if (validateAndClosePopupCommand == null)
                {
                    validateAndClosePopupCommand =
                        new AsyncRelayCommand(ValidateAnalysisPopup);
                }

                return validateAndClosePopupCommand;
            }
        }

        public ICommand RejectAndClosePopupCommand
        {
            get
            {
                if (rejectAndClosePopupCommand == null)
                {
                    rejectAndClosePopupCommand =
                        new AsyncRelayCommand(RejectAndClosePopup);
                }

                return rejectAndClosePopupCommand;
            }
        }
        public ICommand ClosePopupCommand
        {
            get
            {
                if (closePopupCommand == null)
                {
                    closePopupCommand =
                        new RelayCommand(CloseDialog);
                }

                return closePopupCommand;
            }
        }

        public ICommand ToggleEditCommand
        {
            get
            {
                if (toggleEditCommand == null)
                {
                    toggleEditCommand = new RelayCommand(ToggleEdit);
                }

                return toggleEditCommand;
            }
        }

        public ICommand UndoChangesCommand
        {
            get
            {
                if (undoChangesCommand == null)
                {
                    undoChangesCommand = new RelayCommand(UndoChanges);
                }

                return undoChangesCommand;
            }
        }


        ICommand closePopupCommand;

        ICommand toggleEditCommand;

        ICommand undoChangesCommand;

        private IUserInteraction userInteraction;
        private IAnalysisProvider analysisProvider;
        private ICommand rejectAndClosePopupCommand;
        private ICommand validateAndClosePopupCommand;
        /// <summary>
        /// Resource strings are read once, when the view model is constructed.
        /// </summary>
        private string okBtn = Resources.OkBtn;
        private string cancel = Resources.Cancel;
        private string edited = Resources.Edited;
        private string rejected = Resources.Rejected;
        private string aiAnalysis = Resources.AIAnalysis;
        private string undoChanges = Resources.UndoChanges;
        private string youAreExpert = Resources.YouAreExpert;
        private string provideReason = Resources.ProvideReason;
        private string sharemyfeedback = Resources.Sharemyfeedback;
        private string analysisExistsConsultHistory = Resources.AnalysisExistsConsultHistory;

        public RapportAnalysePopupViewModel(
            IUserInteraction userInteraction,
            IAnalysisProvider analysisProvider
            )
        {
            ProgressBarViewModel = new ProgressBarViewModel();
            // Preview images are limited to 250 by 250.
            ImagesPreviewViewModel = new ImagesPreviewViewModel(maxWidth: 250, maxHeight: 250);
            this.analysisProvider = analysisProvider;
            this.userInteraction = userInteraction;

            // Auto-populate starts enabled, so validation raises ValidateAnalysis unless a caller
            // turns it off.
            IsAutoPopulateEnabled = true;
        }

        /// <summary>
        /// Only feeds the preview; it does not depend on AnalysisResult and can run before or after
        /// it is set.
        /// </summary>
        public void InitializeWithImages(AnalysisImageSet imageSet)
        {
            ImagesPreviewViewModel.Update(imageSet);
        }

        /// <summary>
        /// The original fields are filled before the adjusted ones and before the tag, because
        /// SetAnalysisTag builds its DiffViewModel from the result itself. AnalysisResult must not
        /// be null here, since Credit is read directly.
        /// </summary>
        private void ExtractAssessment()
        {
            ExtractOriginalAssessment();
            ExtractAdjustedAssessment();

            LastCharge = AnalysisResult.Credit.LastCharge;
            AnalyzedAtLocal = AnalysisResult.AnalyzedAtLocal;

            SetAnalysisTag();
        }

        private void ExtractOriginalAssessment()
        {
            Recommandations = AnalysisResult?.Recommendations;
            Observations = AnalysisResult?.Observations;
            Priorite = AnalysisResult.RepairPriority;
        }

        private void ExtractAdjustedAssessment()
        {
            // A new analysis has no feedback yet. With no assessment the adjusted fields keep their
            // earlier values.
            var assessment = AnalysisResult?.Feedback?.Assessment;
            if (assessment != null)
            {
                AdjustedRecommandations = assessment.Recommendations;
                AdjustedObservations = assessment.Observations;
                AdjustedPriorite = assessment.RepairPriority;
            }
        }

        private void SetAnalysisTag()
        {
            var feedback = AnalysisResult.Feedback;
            // Only Adjusted and Contested set a tag; any other kind, or no feedback, leaves Tag, the
            // flags and the tooltip as they were.
            switch (feedback?.Kind)
            {
                case FeedbackKind.Adjusted:
                    HandleAdjusted();
                    break;

                case FeedbackKind.Contested:
                    HandleContested(feedback);
                    break;
                default:
                    break;
            }
        }

        private void HandleAdjusted()
        {
            // A fresh DiffViewModel is built on every call, and its two fill requests are routed
            // to this popup's handlers, which raise the matching events and close.
            DiffViewModel = new DiffViewModel(AnalysisResult, shouldShowFillReportButton: true);
            DiffViewModel.FillWithAdjustedAssessmentRequest += FillWithAdjustedAssessment;
            DiffViewModel.FillWithOriginalAssessmentRequest += FillWithOriginalAssessment;

            // Tag must be set before the format call, which inserts it into the history message,
            // and IsAdjusted before UpdateTagTooltip reads it.
            Tag = edited;
            IsAdjusted = true;
            TooltipDescription = string.Format(analysisExistsConsultHistory, Tag);
            UpdateTagTooltip();
        }

        private void UpdateTagTooltip()
        {
            TagTooltip = TooltipFactory.CreateTagTooltip(TooltipDescription, IsAdjusted, IsRejected);
        }

        private void HandleContested(Feedback feedback)
        {
            Tag = rejected;
            IsRejected = true;
            // The tooltip shows the feedback's Reason text as is, not a formatted message.
            TooltipDescription = feedback.Reason;
            UpdateTagTooltip();
        }

        /// <summary>
        /// Only ever raises AssessmentWasUpdated to true; leaving edit mode keeps the flag, and
        /// CanUpdate turns false only because IsEditing does. An edit made while IsInitialized was
        /// false is caught here on the next toggle.
        /// </summary>
        private void ToggleEdit()
        {
            IsEditing = !IsEditing;

            if (AnalysisChanged())
                AssessmentWasUpdated = true;
        }

        private async Task ValidateAnalysisPopup()
        {
            // Unchanged fields skip the provider call and just close; this check also refreshes
            // NewAnalysisResult, which SendFeedbackAsync then sends.
            if (AnalysisChanged())
            {
                await SendFeedbackAsync();
                return;
            }

            ValidateAndClosePopup();
        }

        private async Task SendFeedbackAsync()
        {
            // If sending or closing throws, the exception message is shown in a warning and the
            // dialog stays open for another attempt; ValidateAnalysis is not raised in that case.
            try
            {
                await TrySendFeedbackAsync();
                ValidateAndClosePopup();
            }
            catch (Exception ex)
            {
                ConfirmWarning(aiAnalysis, ex.Message);
                return;
            }
        }

        private async Task TrySendFeedbackAsync()
        {
            // The edited assessment is wrapped as adjusted feedback and sent under the current
            // result's Id.
            var feedback = new AdjustedFeedback(NewAnalysisResult);

            await analysisProvider.SendFeedback(AnalysisResult.Id, feedback);
        }

        private void ValidateAndClosePopup()
        {
            if (IsAutoPopulateEnabled)
            {
                ValidateAnalysis?.Invoke();
                CloseDialog();
            }
            else
            {
                CloseDialog();
            }
        }

        private bool AnalysisChanged()
        {
            // Besides returning a value, this replaces NewAnalysisResult on every call. The
            // original side carries its stored culture and the edited side the current culture's
            // name, and the two are compared with the Assessment type's != operator.
            var result = new Assessment(
                AnalysisResult.Observations,
                AnalysisResult.Recommendations,
                AnalysisResult.RepairPriority,
                AnalysisResult.Culture);
            
            NewAnalysisResult = new Assessment(Observations, Recommandations, Priorite, CultureInfo.CurrentCulture.ToString());

            return result != NewAnalysisResult;
        }

        private async Task RejectAndClosePopup()
        {
            var result = await ShowRejectionPopup(title: youAreExpert, description: provideReason);
            // Any unsuccessful result leaves the popup open; only a successful one closes it.
            if (result.IsSuccess)
            {
                CloseDialog();
            }
        }


        private void UndoChanges()
        {
            // After confirmation, the three editable fields return to the result's values and each
            // setter reruns the check; the flag is also cleared explicitly so it resets even while
            // IsInitialized is false. Adjusted fields and IsEditing stay unchanged.
            if (ConfirmWarning(aiAnalysis, undoChanges))
            {
                Observations = AnalysisResult.Observations;
                Recommandations = AnalysisResult.Recommendations;
                Priorite = AnalysisResult.RepairPriority;
                AssessmentWasUpdated = false;
            }
        }

        private void CheckAnalysisChanged()
        {
            if (IsInitialized)
            {
                // A null result sets the flag to false instead of letting AnalysisChanged
                // dereference it.
                AssessmentWasUpdated = AnalysisResult != null && AnalysisChanged();
            }
        }
        private async Task<Result<string>> ShowRejectionPopup(string title, string description)
        {
            // The title and description become the popup text alongside the share-feedback and
            // cancel labels.
            var contestedFeedbackText = new PopupText(title, description, sharemyfeedback, cancel);

            var result = await OkCancelPopupOpener.OpenRejectionReasonPopup(
                analysisProvider, userInteraction, this.AnalysisResult.Id, contestedFeedbackText);

            return result;
        }
        private bool ConfirmWarning(string title, string description)
        {
            // Returns the user's choice from the warning; UndoChanges acts only on true, while
            // SendFeedbackAsync ignores the value.
            return userInteraction.Warning(title, description, okBtn, cancel);
        }

        /// <summary>
        /// Lets code outside the bound commands close the dialog directly.
        /// </summary>
        public void Close()
        {
            CloseDialog();
        }

        private void FillWithAdjustedAssessment()
        {
            // Subscribers are notified before the dialog closes, while this view model still holds
            // the current result.
            FillWithAdjustedAssessmentRequest?.Invoke();
            CloseDialog();
        }

        private void FillWithOriginalAssessment()
        {
            FillWithOriginalAssessmentRequest?.Invoke();
            CloseDialog();
        }
    }
}
