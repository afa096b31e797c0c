/*
 * Contract for user-facing interactions: closing a waiting dialog, showing messages and popups,
 * dispatcher calls, and confirm or warning prompts.
 */
using System;
using WeldaTix.ViewModel.PopupDialogs;

namespace WeldaTix.Model.Utilities;

public interface IUserInteraction
{
    void CloseWaitingDialogIfOpened();
    
    void ShowMessageDialog(string title, string message, string yesText);
    void ShowPopup(DialogViewModel dialogViewModel);
    void DispatcherInvoke(Action action);
    void DispatcherRefreshUI();
    /// <summary>
    /// Confirm and Warning each come in two forms: one passes the bool answer to a callback, the
    /// other returns it.
    /// </summary>
    void Confirm(string title, string message, string yesText,  string noText, Action<bool> onConfirm);
    bool Confirm(string title, string message, string yesText, string noText);
    void Warning(string title, string message, string yesText, string noText, Action<bool> onConfirm);
    bool Warning(string title, string message, string yesText, string noText);
    void OpenPopup(DialogViewModel dialogViewModel);
}
