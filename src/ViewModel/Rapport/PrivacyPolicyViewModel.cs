/*
 * Exposes the path of a terms-of-use PDF under the application's base directory for a view to bind
 * to, plus a close command that raises OnRequestClose so whoever subscribed can close the view.
 */
using WeldaTix.ViewModel;
using System;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Rapport
{
    public class PrivacyPolicyViewModel : ViewModelBase
    {
        // Event to indicate that a close request has been made.
        public event EventHandler OnRequestClose;

        private string filePath;
        public string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                // Notifies on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(FilePath));
            }
        }

        private ICommand closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                // Created on first read, then the same instance is returned.
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(Close);
                }
                return closeCommand;
            }
        }

        public PrivacyPolicyViewModel()
        {
            // With base directory C:\App\ this gives C:\App\Languages\Privacy
            // policy\TermsAndConditionsOfUse.pdf, and the file's existence is not checked.
            FilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", "Privacy policy", "TermsAndConditionsOfUse.pdf");
            Console.WriteLine(FilePath);
        }

        private void Close()
        {
            // Does nothing if no handler is subscribed.
            OnRequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
