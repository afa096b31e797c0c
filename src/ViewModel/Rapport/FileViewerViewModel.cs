/*
 * Holds a file path for a viewer and exposes a close command that only raises OnRequestClose,
 * leaving the actual closing to whoever subscribes.
 */
using WeldaTix.ViewModel;
using System;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Rapport
{
    public class FileViewerViewModel:ViewModelBase
    {
  

        private ICommand closeCommand;
        private string filePath;
        public event EventHandler OnRequestClose;
        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }
        public ICommand CloseCommand
        {
            get
            {
                // Created on the first read and reused afterwards.
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(Close);
                }
                return closeCommand;
            }
        }
        public FileViewerViewModel(string filePath) 
        {
            FilePath = filePath;
            // The path is also echoed to standard output on every construction.
            Console.WriteLine(FilePath);
        }
        private void Close()
        {
            OnRequestClose?.Invoke(this, EventArgs.Empty);
        }

    }
}
