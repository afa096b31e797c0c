/*
 * Lets the user pick one PNG or BMP file through the Windows open dialog, keeps its path for the
 * submit state and a Uri for the preview, and hands navigation to the host through NextStep,
 * ClosePopup and GoToLogin. The commands only raise those events, so nothing happens when no
 * handler is attached. NextStep is raised only once a path is set; otherwise Error receives the
 * localized prompt.
 */
using WeldaTix.Model;
using WeldaTix.Services;
using WeldaTix.ViewModel;
using Resources = WeldaTix.Languages.Errors;
using System.Windows.Input;
using System;
using WeldaTix.Languages;

namespace WeldaTix.ViewModel.Card
{
    internal class CameraValidationViewModel : ViewModelBase
    {
        /// <summary>
        /// Read from the resources once, when the object is built, so a later language change does
        /// not update this prompt.
        /// </summary>
        private string selectImage = Resources.SelectImage;
        private bool isFreemiumAlreadyClaimed;
        private string filePath;
        private string error;
        private bool isBusy;
        public event Action NextStep;
        public event Action ClosePopup;
        public event Action GoToLogin;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                // IsNotBusy is derived from IsBusy, so it has to be raised here for bindings to it
                // to refresh.
                OnPropertyChanged(nameof(IsNotBusy));
            }
        }
        public bool IsNotBusy => !IsBusy;
        private Uri image;
        public Uri Image
        {
            get => image;
            set
            {
                if (image != value)
                {
                    image = value;
                    OnPropertyChanged(nameof(Image));
                }
            }
        }
        public string Error
        {
            get { return error; }
            set
            {
                error = value;
                OnPropertyChanged(nameof(Error));
                OnPropertyChanged(nameof(IsImageValide));
            }
        }
        /// <summary>
        /// True whenever any message is set, an empty string included; only null makes it false.
        /// </summary>
        public bool IsImageValide => error != null;
        public string FilePath
        {
            get => filePath;
            set
            {
                if (filePath != value)
                {
                    filePath = value;
                    OnPropertyChanged(nameof(FilePath));
                    // CanSubmit depends on the path, hence the second notification.
                    OnPropertyChanged(nameof(CanSubmit));
                }
            }
        }
        public bool CanSubmit => !string.IsNullOrEmpty(FilePath);
        public bool IsFreemiumAlreadyClaimed
        {
            get => isFreemiumAlreadyClaimed;
            set
            {
                isFreemiumAlreadyClaimed = value;
                OnPropertyChanged(nameof(IsFreemiumAlreadyClaimed));
            }
        }


        public ICommand BrowseFileCommand { get; }
        public ICommand NextStepCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand LoginCommand { get; }
        public CameraValidationViewModel()
        {
            BrowseFileCommand = new RelayCommand(OpenFileExplorer);
            NextStepCommand = new RelayCommand(GoToNextStep);
            CloseCommand = new RelayCommand(() => ClosePopup?.Invoke());
            LoginCommand = new RelayCommand(() => GoToLogin?.Invoke());
        }
        private void GoToNextStep()
        {
            // A missing file sets the error and NextStep is not raised.
            if (string.IsNullOrEmpty(filePath))
            {
                Error = selectImage;
                return;
            }
            NextStep?.Invoke();
        }

        private void OpenFileExplorer()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = false,
                Filter = "Image files (*.png;*.bmp)|*.png;*.bmp"
            };
            // ShowDialog returns a nullable bool; a cancelled or closed dialog leaves the path and
            // the preview unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                FilePath = openFileDialog.FileName;
                // FileName holds a full path, which the Uri constructor turns into a file URI for
                // the preview.
                Image = new Uri(FilePath);
            }
        }
    }
}
