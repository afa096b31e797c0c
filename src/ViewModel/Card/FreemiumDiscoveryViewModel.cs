/*
 * Backs the freemium discovery panel: it holds a focus flag and maps its two buttons to events,
 * GoBack to PreviousStep and Close to NextStep, leaving navigation to the subscriber.
 */
using WeldaTix.ViewModel;
using System;
using System.Windows.Input;

namespace WeldaTix.ViewModel.Card
{
    internal class FreemiumDiscoveryViewModel : ViewModelBase
    {
        #region Properties

        private bool isFocused;

        #endregion Properties

        #region Actions

        public event Action PreviousStep;

        public event Action NextStep;

        #endregion Actions

        #region Ui Command

        private ICommand goBackCommand;
        private ICommand closeCommand;

        public ICommand GoBackCommand =>
           goBackCommand ??= new RelayCommand(() => { PreviousStep?.Invoke(); });

        public ICommand CloseCommand =>
           closeCommand ??= new RelayCommand(Close);

        #endregion Ui Command

        #region Viewbindings

        public bool IsFocused
        {
            get => isFocused;

            set
            {
                // Notifies only on an actual change.
                if (isFocused != value)
                {
                    isFocused = value;
                    OnPropertyChanged(nameof(IsFocused));
                }
            }
        }

        #endregion Viewbindings

        public FreemiumDiscoveryViewModel()
        {
        }

        #region Methods

        /// <summary>
        /// Raises NextStep rather than a close event; CardValidationViewModel reacts by showing
        /// camera validation.
        /// </summary>
        private void Close()
        {
            NextStep?.Invoke();
        }
        #endregion Methods
    }
}
