/*
 * Yes/No dialog that reports the answer through a callback required at construction. The Yes and
 * No commands close the dialog and then invoke the callback with true or false. Close closes it
 * without calling the callback.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.PopupDialogs
{
    public class YesNoDialogViewModel : DialogViewModel
    {
        public string? MessageTitle { get; private set; }
        public string? MessageText { get; private set; }
        public bool IsWarning { get; set; }
        /// <summary>
        /// The defaults apply only until the constructor runs, which always overwrites both labels,
        /// even with null.
        /// </summary>
        public string? YesText { get; private set; } = "Yes";
        public string? NoText { get; private set; } = "No";

        private Action<bool>? action;

        private ICommand? yes;
        public ICommand Yes
        {
            get
            {
                if (yes == null)
                {
                    // Commands are created on first read and cached, so bindings share one
                    // instance.
                    yes = new RelayCommand(() => { DoAction(true); });
                }
                return yes;
            }
        }
        private ICommand? no;
        public ICommand No
        {
            get
            {
                if (no == null)
                {
                    no = new RelayCommand(() => { DoAction(false); });
                }
                return no;
            }
        }

        private ICommand? _close;

        public YesNoDialogViewModel(string title, string text, string yesText, string noText, Action<bool>? action, bool warning = false)
        {
            // The callback is required.
            if (action == null)
            {
                // A null callback is rejected up front.
                throw new ArgumentNullException("action");
            }

            this.action = action;
            this.MessageTitle = title;
            this.MessageText = text;
            this.IsWarning = warning;
            this.YesText = yesText;
            this.NoText = noText;
        }

        public ICommand Close
        {
            get
            {
                if (_close == null)
                {
                    // Closing this way never invokes the callback, so the caller gets no answer.
                    _close = new RelayCommand(CloseDialog);
                }
                return _close;
            }
        }

        private void DoAction(bool value)
        {
            // The dialog is closed first, so the callback runs after OnCloseDialog handlers.
            CloseDialog();
            action?.Invoke(value);
        }
    }
}
