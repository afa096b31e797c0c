/*
 * Fills a popup with the details of one history entry, all computed in the constructor from the
 * item passed in. The feedback kind picks the tag and the accepted, rejected or modified flags,
 * and the common fields and a summary line are copied next. Then a marker in the observations
 * either shows a filter rejection or fills the assessment fields; an adjusted entry gets both the
 * adjusted and the original text plus a diff view. ToggleOriginalCommand switches between the diff
 * and the original view, and CopyIdCommand copies an id to the clipboard and shows a copied flag
 * for two seconds.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Infralution.Localization.Wpf;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities.Formater;
using WeldaTix.Services.ImageLoader;
using WeldaTix.ViewModel.PopupDialogs;
using WeldaTix.ViewModel.UserControls;
using WeldaTix.Languages;
using WeldaTix.Model.Rapport;

namespace WeldaTix.ViewModel.History;
public class HistoryDetailsPopupViewModel : DialogViewModel
{
    public event Action OnRefreshImages;

    private DiffViewModel diffViewModel;
    private DisplayImage imageIR;
    private DisplayImage imageNumerique;
    private AnalysisHistoryItem analysisHistoryItem;
    private Priorite repairPriority;
    private Priorite originalRepairPriority;

    private Guid id;
    private int lastCharge;
    private int remainingSolde;

    private string tag;
    private string date;
    private string label;
    private string copied;
    private string edited;
    private string rejected;
    private string reason;
    private string summaryText;
    private string showOriginal;
    private string hideOriginal;
    private string observations;
    private string toggleBtnText;
    private string recommendations;
    private string analysisWasRejected;
    private string originalObservations;
    private string originalRecommendations;


    private bool hasNumericImage;
    private bool isRejected;
    private bool isExpired;
    private bool isBusy;
    private bool isModified;
    private bool isAccepted;
    private bool isTextCopied;
    private bool isOriginalVisible;
    private bool isRejectedByFilter;
    private bool isSameObservations;
    private bool isModeDiff;
    private bool isSameRepairPriority;
    private bool isSameRecommendations;

    public EventHandler OnRequestClose;
    private ImagesPreviewViewModel imagesPreviewViewModel;

    /// <summary>
    /// Besides itself, the setter raises notifications for Label and the original assessment
    /// properties, which LoadProperties fills from this item.
    /// </summary>
    public AnalysisHistoryItem AnalysisHistoryItem
    {
        get => analysisHistoryItem;
        set
        {
            analysisHistoryItem = value;
            OnPropertyChanged(nameof(AnalysisHistoryItem));
            OnPropertyChanged(nameof(Label));
            OnPropertyChanged(nameof(OriginalRecommendations));
            OnPropertyChanged(nameof(OriginalObservations));
            OnPropertyChanged(nameof(OriginalRepairPriority));
        }
    }

    /// <summary>
    /// Created only for adjusted entries; for every other entry it stays null.
    /// </summary>
    public DiffViewModel DiffViewModel
    {
        get => diffViewModel;
        set
        {
            diffViewModel = value;
            OnPropertyChanged(nameof(DiffViewModel));
        }
    }

    public ImagesPreviewViewModel ImagesPreviewViewModel
    {
        get => imagesPreviewViewModel;
        set
        {
            if (imagesPreviewViewModel != value)
            {
                imagesPreviewViewModel = value;
                OnPropertyChanged(nameof(ImagesPreviewViewModel));
            }
        }
    }

    #region String Property
    /// <summary>
    /// Filled only when the original observations carry the filter marker.
    /// </summary>
    public string AnalysisWasRejected
    {
        get => analysisWasRejected;
        set
        {
            analysisWasRejected = value;
            OnPropertyChanged(nameof(AnalysisWasRejected));
        }
    }

    /// <summary>
    /// Set only for contested feedback.
    /// </summary>
    public string Reason
    {
        get => reason;
        set
        {
            reason = value;
            OnPropertyChanged(nameof(Reason));
        }
    }

    public Guid Id
    {
        get => id;
        set
        {
            id = value;
            OnPropertyChanged(nameof(Id));
        }
    }

    public string Label
    {
        get => label;
        set
        {
            label = value;
            OnPropertyChanged(nameof(Label));
        }
    }

    public string Recommendations
    {
        get => recommendations;
        set
        {
            recommendations = value;
            OnPropertyChanged(nameof(Recommendations));
        }
    }

    public string Observations
    {
        get => observations;
        set
        {
            observations = value;
            OnPropertyChanged(nameof(Observations));
        }
    }

    public Priorite RepairPriority
    {
        get => repairPriority;
        set
        {
            repairPriority = value;
            OnPropertyChanged(nameof(RepairPriority));
        }
    }

    public string OriginalRecommendations
    {
        get => originalRecommendations;
        set
        {
            originalRecommendations = value;
            OnPropertyChanged(nameof(OriginalRecommendations));
        }
    }

    public string OriginalObservations
    {
        get => originalObservations;
        set
        {
            originalObservations = value;
            OnPropertyChanged(nameof(OriginalObservations));
        }
    }

    public Priorite OriginalRepairPriority
    {
        get => originalRepairPriority;
        set
        {
            originalRepairPriority = value;
            OnPropertyChanged(nameof(OriginalRepairPriority));
        }
    }

    public string Copied
    {
        get => copied;
        set
        {
            copied = value;
            OnPropertyChanged(nameof(Copied));
        }
    }

    public int LastCharge
    {
        get => lastCharge;
        set
        {
            lastCharge = value;
            OnPropertyChanged(nameof(LastCharge));
        }
    }

    public int RemainingSolde
    {
        get => remainingSolde;
        set
        {
            remainingSolde = value;
            OnPropertyChanged(nameof(RemainingSolde));
        }
    }

    public string SummaryText
    {
        get => summaryText;
        set
        {
            summaryText = value;
            OnPropertyChanged(nameof(SummaryText));
        }
    }
    public string Tag
    {
        get => tag;
        set
        {
            tag = value;
            OnPropertyChanged(nameof(Tag));
        }
    }

    public string Date
    {
        get => date;
        set
        {
            date = value;
            OnPropertyChanged(nameof(Date));
        }
    }

    public string ToggleBtnText
    {
        get => toggleBtnText;
        set
        {
            toggleBtnText = value;
            OnPropertyChanged(nameof(ToggleBtnText));
        }
    }
    #endregion

    #region Images


    public DisplayImage ImageIR
    {
        get => imageIR;
        set
        {
            imageIR = value;
            OnPropertyChanged(nameof(ImageIR));
            OnPropertyChanged(nameof(HasNumericImage));

        }
    }
    public DisplayImage ImageNumerique
    {
        get => imageNumerique;
        set
        {
            imageNumerique = value;
            OnPropertyChanged(nameof(ImageNumerique));
            OnPropertyChanged(nameof(HasNumericImage));
        }
    }

    #endregion Images

    #region  Booll

    public bool IsOriginalVisible
    {
        get => isOriginalVisible;
        set
        {
            isOriginalVisible = value;
            OnPropertyChanged(nameof(IsOriginalVisible));
        }
    }

    public bool IsModified
    {
        get => isModified;
        set
        {
            isModified = value;
            OnPropertyChanged(nameof(IsModified));
        }
    }

    public bool IsRejected
    {
        get => isRejected;
        set
        {
            isRejected = value;
            OnPropertyChanged(nameof(IsRejected));
        }
    }

    public bool IsAccepted
    {
        get => isAccepted;
        set
        {
            isAccepted = value;
            OnPropertyChanged(nameof(IsAccepted));
        }
    }

    /// <summary>
    /// ToggleOriginal keeps this and IsOriginalVisible opposite; an adjusted entry starts with diff
    /// mode on.
    /// </summary>
    public bool IsModeDiff
    {
        get => isModeDiff;
        set
        {
            isModeDiff = value;
            OnPropertyChanged(nameof(IsModeDiff));
        }

    }


    /// <summary>
    /// Set from the item's ImageSet by CheckImageNumeriqueExists; the image setters raise its
    /// notification but do not change its value.
    /// </summary>
    public bool HasNumericImage
    {
        get => hasNumericImage;
        set
        {
            hasNumericImage = value;
            OnPropertyChanged(nameof(HasNumericImage));
        }
    }

    /// <summary>
    /// True for two seconds after each use of CopyIdCommand.
    /// </summary>
    public bool IsTextCopied
    {
        get => isTextCopied;
        set
        {
            isTextCopied = value;
            OnPropertyChanged(nameof(IsTextCopied));
        }
    }

    public bool IsRejectedByFilter
    {
        get => isRejectedByFilter;
        set
        {
            isRejectedByFilter = value;
            OnPropertyChanged(nameof(IsRejectedByFilter));
        }
    }

    public bool IsExpired
    {
        get => isExpired;
        set
        {
            isExpired = value;
            OnPropertyChanged(nameof(IsExpired));
        }
    }

    public bool IsSameObservations
    {
        get => isSameObservations;
        set
        {
            isSameObservations = value;
            OnPropertyChanged(nameof(IsSameObservations));
        }
    }

    public bool IsSameRecommendations
    {
        get => isSameRecommendations;
        set
        {
            isSameRecommendations = value;
            OnPropertyChanged(nameof(IsSameRecommendations));
        }
    }

    public bool IsSameRepairPriority
    {
        get => isSameRepairPriority;
        set
        {
            isSameRepairPriority = value;
            OnPropertyChanged(nameof(IsSameRepairPriority));
        }
    }

    /// <summary>
    /// Also notifies IsNotBusy, which is derived from this value and has no setter.
    /// </summary>
    public bool IsBusy
    {
        get => isBusy;
        set
        {
            isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
            OnPropertyChanged(nameof(IsNotBusy));
        }
    }

    public bool IsNotBusy => !IsBusy;
    #endregion

    #region  Command
    public ICommand CloseCommand { get; }
    public ICommand RefreshImagesCommand { get; }
    public ICommand ToggleOriginalCommand { get; }
    #endregion

    public HistoryDetailsPopupViewModel(AnalysisHistoryItem analysisHistoryItem)
    {
        AnalysisHistoryItem = analysisHistoryItem;

        CloseCommand = new RelayCommand(CloseDialog);
        ToggleOriginalCommand = new RelayCommand(ToggleOriginal);
        CultureManager.UICultureChanged += OnLanguageChanged;
        ImagesPreviewViewModel = new ImagesPreviewViewModel(maxWidth: 230, maxHeight: 230);

        // Resource strings load before LoadProperties because SetAnalysisTag copies the edited and
        // rejected texts into Tag. The preview model above is created before UpdateImagesPreview
        // uses it.
        UpdateResourceStrings();
        // LoadProperties contains no await, so it completes synchronously here even though its
        // Task is not awaited.
        LoadProperties();
        UpdateImagesPreview();
        // Written to the field without notification, as the initial text before any binding; it
        // matches the starting state in which the original is hidden.
        toggleBtnText = showOriginal;


    }

    private void OnLanguageChanged(object sender, EventArgs e)
    {
        UpdateResourceStrings();
    }

    /// <summary>
    /// Only Copied is published directly. The other texts are kept in fields and reach the view
    /// only when SetAnalysisTag or ToggleOriginal assigns them, so a culture change does not
    /// rewrite a Tag or button text already shown.
    /// </summary>
    private void UpdateResourceStrings()
    {
        Copied = Resources.Copied;
        edited = Resources.Edited;
        rejected = Resources.Rejected;

        showOriginal = Resources.ShowOriginal;
        hideOriginal = Resources.HideOriginal;
    }

    private async Task LoadProperties()
    {
        ExtractResponse();
        CheckImageNumeriqueExists();
    }


    private void CheckImageNumeriqueExists()
    {
        // A null item yields false.
        HasNumericImage = AnalysisHistoryItem?.ImageSet.HasNumericImage ?? false;
    }

    /// <summary>
    /// SetAnalysisTag runs first because it sets IsModified, which SetAnalysisAssessment reads. An
    /// entry rejected by the filter keeps its tag and common fields but gets no assessment text.
    /// </summary>
    private void ExtractResponse()
    {
        SetAnalysisTag();
        SetCommunProperties();

        if (HasFilterError())
        {
            SetAnalysisRejectedByFilter();
            return;
        }
        SetAnalysisAssessment();
    }

    /// <summary>
    /// Adjusted feedback marks the entry modified and starts diff mode; Contested shows the
    /// feedback reason with the rejected tag; any other kind counts as accepted. An adjusted entry
    /// is left with IsAccepted false.
    /// </summary>
    private void SetAnalysisTag()
    {
        if (AnalysisHistoryItem.Feedback.Kind == FeedbackKind.Adjusted)
        {
            Tag = edited;
            IsModified = true;
            IsModeDiff = true;
        }
        else if (AnalysisHistoryItem.Feedback.Kind == FeedbackKind.Contested)
        {
            Reason = analysisHistoryItem.Feedback.Reason;
            Tag = rejected;
            IsAccepted = false;
            IsRejected = true;
        }
        else
        {
            IsAccepted = true;
        }
    }

    private void SetAnalysisRejectedByFilter()
    {
        AnalysisWasRejected = Resources.AnalysisWasRejected;
        IsRejectedByFilter = true;
    }

    private void SetAnalysisAssessment()
    {
        if (IsModified)
        {
            HandleAdjusted();
        }
        else
        {
            // An entry that was not adjusted fills only the Original fields; Recommendations,
            // Observations and RepairPriority keep their defaults.
            SetOriginalAssessment();
        }
    }

    /// <summary>
    /// An adjusted entry gets both versions: the feedback's adjusted assessment in the main fields
    /// and the item's own assessment as the original, plus a DiffViewModel built from
    /// AnalysisResult.
    /// </summary>
    private void HandleAdjusted()
    {
        DiffViewModel = new DiffViewModel(AnalysisHistoryItem.AnalysisResult, false);
        SetAdjustedAssessment();
        SetOriginalAssessment();
    }
    private void SetAdjustedAssessment()
    {
        Recommendations = AnalysisHistoryItem.Feedback.Assessment.Recommendations;
        Observations = AnalysisHistoryItem.Feedback.Assessment.Observations;
        RepairPriority = AnalysisHistoryItem.Feedback.Assessment.RepairPriority;
    }

    private void SetOriginalAssessment()
    {
        OriginalRecommendations = AnalysisHistoryItem.Assessment.Recommendations;
        OriginalObservations = AnalysisHistoryItem.Assessment.Observations;
        OriginalRepairPriority = AnalysisHistoryItem.Assessment.RepairPriority;
    }

    private void SetCommunProperties()
    {
        Id = AnalysisHistoryItem.Id;
        Label = AnalysisHistoryItem.Label;
        LastCharge = AnalysisHistoryItem.LastCharge;
        RemainingSolde = analysisHistoryItem.Remaining;
        Date = analysisHistoryItem.AnalyzedAtLocal;
        ImageIR = AnalysisHistoryItem.ImageSet.Ir;
        ImageNumerique = AnalysisHistoryItem.ImageSet.Numeric;

        // Must run after the assignments above, since it reads Date, LastCharge and
        // RemainingSolde.
        SetSummaryText();
    }

    private void SetSummaryText()
    {
        // Example: LastCharge 3 and RemainingSolde 12 give the date, then the LastCharge label
        // with 3, then the RemainingSolde label with 12, joined by bullets. The labels are read
        // from Resources each time this runs.
        SummaryText = $"{Date} • {Resources.LastCharge} : {LastCharge} • {Resources.RemainingSolde} : {RemainingSolde}";
    }

    private bool HasFilterError()
    {
        // The marker may appear anywhere and matches case-insensitively; only the item's original
        // Assessment.Observations is searched, never the feedback.
        return AnalysisHistoryItem.Assessment.Observations.IndexOf("[FILTER_ERROR]", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>
    /// Example: an adjusted entry starts with IsModeDiff true and IsOriginalVisible false. One
    /// toggle shows the original and changes the button text to hideOriginal, and a second toggle
    /// returns to the diff.
    /// </summary>
    private void ToggleOriginal()
    {
        if (IsOriginalVisible)
        {
            IsModeDiff = true;
            IsOriginalVisible = false;
            ToggleBtnText = showOriginal;
        }
        else
        {
            IsModeDiff = false;
            IsOriginalVisible = true;
            ToggleBtnText = hideOriginal;
        }
    }

    /// <summary>
    /// A new command is built on each read of the property. A Guid is formatted by
    /// SerialNumberFormater, a non-blank string is copied as it is, and anything else copies
    /// nothing; the copied flag shows in every case. DispalyTextCopied is not awaited, so the
    /// command returns at once.
    /// </summary>
    public ICommand CopyIdCommand => new RelayCommand<object>(
    (param) =>
    {
        if (param is Guid guidValue)
        {
            Clipboard.SetText(SerialNumberFormater.FormatToString(guidValue));
        }
        else if (param is string strValue && !string.IsNullOrWhiteSpace(strValue))
        {
            Clipboard.SetText(strValue);
        }

        DispalyTextCopied();
    });

    private async Task DispalyTextCopied()
    {
        IsTextCopied = true;
        // Two uses within two seconds overlap: the first delay ends first and clears the flag
        // before the second's two seconds have passed.
        await Task.Delay(2000);
        IsTextCopied = false;
    }
    private void UpdateImagesPreview()
    {
        // Only a null item clears the preview; otherwise the preview is given the item's ImageSet.
        if (AnalysisHistoryItem == null)
        {
            ImagesPreviewViewModel.Clear();
            return;
        }

        ImagesPreviewViewModel.Update(AnalysisHistoryItem.ImageSet);
    }
}
