/*
 * Backs the popup where the user contests an AI analysis by typing a reason. Confirm trims the
 * reason and sends it with the analysis id through the analysis provider. A successful result sets
 * Response to true and raises OnRequestClose. A failed result leaves the popup open silently, and
 * an exception is shown to the user through IUserInteraction. Cancel sets Response to false and
 * raises OnRequestClose. The opener reads Response and Reason after the window closes.
 */
using CommunityToolkit.Mvvm.Input;
using WeldaTix.Languages;
using WeldaTix.Model;
using WeldaTix.Model.AI;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;
using WeldaTix.View.UserControls;
using WeldaTix.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace WeldaTix.ViewModel.PopupDialogs;

public class AnalysisRejectionViewModel : ViewModelBase
{
    private readonly IAnalysisProvider analysisProvider;
    private readonly IUserInteraction userInteraction;

    public AnalysisRejectionViewModel(IAnalysisProvider analysisProvider, IUserInteraction userInteraction, PopupText bodyText, Guid id)
    {
        this.analysisProvider = analysisProvider;
        this.userInteraction = userInteraction;
        
        Title = bodyText.Title;
        Message = bodyText.Message;
        ConfirmBtn = bodyText.ConfirmBtn;
        CancelBtn = bodyText.CancelBtn;

        Confirm = new AsyncRelayCommand(ConfirmAction);
        Cancel = new WeldaTix.ViewModel.RelayCommand(CancelAction);
        // Identifier of the analysis being contested; OkCancelPopupOpener passes its history id
        // here.
        this.id = id;
    }

    private Guid id;

    public ICommand Confirm { get; }
    public ICommand Cancel { get; }

    public EventHandler? OnRequestClose;

    /// <summary>
    /// Localized texts read once at construction, used only for the error dialog in
    /// SendFeedbackAsync.
    /// </summary>
    private string okBtn = Resources.OkBtn;
    private string cancel = Resources.Cancel;
    private string aiAnalysis = Resources.AIAnalysis;

    private async Task ConfirmAction()
    {
        await SendFeedbackAsync();
    }

    private async Task SendFeedbackAsync()
    {
        try
        {
            // Any exception from sending, including one thrown by the provider, is caught here and
            // its message shown. The popup stays open so the user can retry or cancel.
            await TrySendFeedback();
        }
        catch (Exception ex)
        {
            userInteraction.Confirm(aiAnalysis, ex.Message, okBtn, cancel);
        }
    }

    private async Task TrySendFeedback()
    {
        // Only the trimmed reason is sent. A null reason gives a null argument.
        ContestedFeedback contestedFeedback = new(Reason?.Trim());
        Result result = await analysisProvider.SendFeedback(id, contestedFeedback);

        // A result that is not a success closes nothing and shows nothing.
        if (result.IsSuccess)
        {
            ClosePopup();
        }
    }

    void ClosePopup()
    {
        // Response becomes true only on this path, after a successful send.
        Response = true;
        OnRequestClose?.Invoke(this, EventArgs.Empty);
    }

    private void CancelAction()
    {
        Response = false;
        OnRequestClose?.Invoke(this, EventArgs.Empty);
    }

    private bool response;
    /// <summary>
    /// False until one of the actions sets it; the opener uses it to choose between Success and
    /// Fail.
    /// </summary>
    public bool Response
    {
        get
        {
            return response;
        }
        set
        {
            response = value;
            OnPropertyChanged(nameof(Response));
        }
    }
    private string? title;
    public string? Title
    {
        get
        {
            return title;
        }
        set
        {
            title = value;
            OnPropertyChanged(nameof(Title));
        }
    }
    private string? message;
    public string? Message
    {
        get
        {
            return message;
        }
        set
        {
            message = value;
            OnPropertyChanged(nameof(Message));
        }
    }
    private string? reason;
    [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceType = typeof(Languages.Resources), ErrorMessageResourceName = nameof(Resources.RequiredField))]
    [System.ComponentModel.DataAnnotations.MinLength(40, ErrorMessageResourceType = typeof(Languages.Resources), ErrorMessageResourceName = nameof(Resources.ReasonMinLength))]
    [System.ComponentModel.DataAnnotations.MaxLength(1000, ErrorMessageResourceType = typeof(Languages.Resources), ErrorMessageResourceName = nameof(Resources.ReasonMaxLength))]
    public string? Reason
    {
        get
        {
            return reason;
        }
        // Besides storing the value, the setter refreshes CanSubmit and the counter, runs
        // validation for this property, and asks the CommandManager to re-query CanExecute on
        // commands.
        set
        {
            reason = value;
            OnPropertyChanged(nameof(Reason));
            OnPropertyChanged(nameof(CanSubmit));
            OnPropertyChanged(nameof(RemainingCharacters));

            Validate(nameof(Reason), value);
            CommandManager.InvalidateRequerySuggested();
        }
    }

    public int MaxCharacters => 1000;

    /// <summary>
    /// Counts characters of the untrimmed text. For example, a 250-character reason shows
    /// "750/1000", and an empty or null one "1000/1000".
    /// </summary>
    public string RemainingCharacters => $"{MaxCharacters - (Reason?.Length ?? 0)}/{MaxCharacters}";

    private string? confirmeBtn;
    public string? ConfirmBtn
    {
        get
        {
            return confirmeBtn;
        }
        set
        {
            confirmeBtn = value;
            OnPropertyChanged(nameof(ConfirmBtn));
        }
    }
    private string? cancelBtn;
    public string? CancelBtn
    {
        get
        {
            return cancelBtn;
        }
        set
        {
            cancelBtn = value;
            OnPropertyChanged(nameof(CancelBtn));
        }
    }
    /// <summary>
    /// The constructor never sets it, so it stays false unless assigned from outside.
    /// </summary>
    private bool isWarning;
    public bool IsWarning
    {
        get
        {
            return isWarning;
        }
        set
        {
            isWarning = value;
            OnPropertyChanged(nameof(IsWarning));
        }
    }

    /// <summary>
    /// Recomputed on every read from the data annotations on this object. Reason must be present
    /// and between 40 and 1000 characters, measured before trimming.
    /// </summary>
    public bool CanSubmit
    {
        get
        {
            var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            var validationContext = new System.ComponentModel.DataAnnotations.ValidationContext(this);
            return System.ComponentModel.DataAnnotations.Validator.TryValidateObject(this, validationContext, validationResults, validateAllProperties: true);
        }
    }
}
