/*
 * Shows modal dialogs over the main window and forwards work to the UI thread. GetPopup builds
 * each dialog as a PopupWindow from a dialog view model, and most methods show it through
 * IDispatcherAccess.Invoke, which together with ShowDialog blocks until the dialog closes. The
 * bool-returning Confirm and Warning capture the answer in a local through the view model's
 * callback, while the Action overloads hand the callback to the caller. The last
 * YesNoDialogViewModel argument is false for Confirm and true for Warning.
 */
using WeldaTix;
using WeldaTix.View;
using WeldaTix.ViewModel.PopupDialogs;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace WeldaTix.Model.Utilities
{
    public class UserInteraction : IUserInteraction
    {
        private readonly IDispatcherAccess dispatcherAccess;
        private PopupWindow? currentWaitingWindow;
        private readonly MainWindow mainWindow;

        public UserInteraction(IDispatcherAccess dispatcherAccess, MainWindow mainWindow)
        {
            this.dispatcherAccess = dispatcherAccess ?? throw new ArgumentNullException(nameof(dispatcherAccess));
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// Closes the window on the UI thread, then clears the field after Invoke has returned.
        /// </summary>
        public void CloseWaitingDialogIfOpened()
        {
            dispatcherAccess.Invoke(() =>
            {
                currentWaitingWindow?.Close();
            });
            currentWaitingWindow = null;
        }

        public void ShowMessageDialog(string title, string message, string yesText)
        {
            dispatcherAccess.Invoke(() =>
            {
                OKDialogViewModel vm = new OKDialogViewModel(title, message, yesText);
                PopupWindow popup = GetPopup(vm);
                popup.ShowDialog();
            });
        }

        public void Confirm(string title, string message, string yesText, string noText, Action<bool> onConfirm)
        {
            dispatcherAccess.Invoke(() =>
            {
                YesNoDialogViewModel vm = new YesNoDialogViewModel(title, message, yesText, noText, onConfirm, false);
                PopupWindow popup = GetPopup(vm);

                popup.ShowDialog();
            });
        }

        public bool Confirm(string title, string message, string yesText, string noText)
        {
            // Stays false unless the view model calls the callback before the dialog closes.
            // Reading it afterwards works because Invoke and ShowDialog both block until then.
            bool confirmed = false;
            dispatcherAccess.Invoke(() =>
            {
                YesNoDialogViewModel vm = new YesNoDialogViewModel(title, message, yesText, noText, (result) =>
                {
                    confirmed = result;
                },
                false);
                PopupWindow popup = GetPopup(vm);

                popup.ShowDialog();
            });
            return confirmed;
        }

        public bool Warning(string title, string message, string yesText, string noText)
        {
            bool confirmed = false;
            dispatcherAccess.Invoke(() =>
            {
                YesNoDialogViewModel vm = new YesNoDialogViewModel(title, message, yesText, noText, (result) =>
                {
                    confirmed = result;
                },
                true);
                PopupWindow popup = GetPopup(vm);

                popup.ShowDialog();
            });
            return confirmed;
        }

        public void OpenPopup(DialogViewModel dialogViewModel)
        {
            // Returns at once: Task.Run moves the dispatch off the caller's thread, so the caller
            // does not wait for the dialog, and any exception ends up in the discarded task.
            _ = Task.Run(() =>
            {
                dispatcherAccess.Invoke(() =>
                {
                    PopupWindow popup = GetPopup(dialogViewModel);
                    popup.ShowDialog();
                });
            });
        }

        public void Warning(string title, string message, string yesText, string noText, Action<bool> onConfirm)
        {
            dispatcherAccess.Invoke(() =>
            {
                YesNoDialogViewModel vm = new YesNoDialogViewModel(title, message, yesText, noText, onConfirm, true);
                PopupWindow popup = GetPopup(vm);
                popup.ShowDialog();
            });
        }

        public void ShowPopup(DialogViewModel dialogViewModel)
        {
            // There is no dispatcher hop here, so this must be called on the UI thread.
            PopupWindow popup = GetPopup(dialogViewModel);
            popup.ShowDialog();
        }

        public void DispatcherInvoke(Action action)
        {
            dispatcherAccess.Invoke(action);
        }

        public void DispatcherRefreshUI()
        {
            dispatcherAccess.RefreshUI();
        }

        private PopupWindow GetPopup(DialogViewModel dialogViewModel)
        {
            return PopupWindow.CreatePopup(dialogViewModel, mainWindow);
        }
    }
}
