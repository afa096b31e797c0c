/*
 * Base for dialog view models: CloseDialog raises OnCloseDialog for its subscribers and does
 * nothing when none are attached.
 */
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.PopupDialogs
{
    public abstract class DialogViewModel : ViewModelBase
    {
        public delegate void CloseDialogEvent();
        public event CloseDialogEvent OnCloseDialog;

        public void CloseDialog()
        {
            OnCloseDialog?.Invoke();
        }
    }
}
