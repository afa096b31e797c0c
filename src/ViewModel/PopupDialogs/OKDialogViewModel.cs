/*
 * Simple message dialog with a title, text and OK label. Its Close command calls the inherited
 * CloseDialog, which raises OnCloseDialog.
 */
using System.Windows;
using System.Windows.Input;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.PopupDialogs
{
    public class OKDialogViewModel : DialogViewModel
    {
        public string MessageTitle { get; private set; }
        /// <summary>
        /// Derived classes may replace the text after construction.
        /// </summary>
        public string MessageText { get; protected set; }
        public string OKText { get; private set; }

        private ICommand close;

        public OKDialogViewModel(string title, string text, string okText)
        {
            this.MessageTitle = title;
            this.MessageText = text;
            this.OKText = okText;
        }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand Close
        {
            get
            {
                if (close == null)
                {
                    close = new RelayCommand(CloseDialog);
                }
                return close;
            }
        }
    }
}
