/*
 * Drives a timed three-step progress display: construction starts a sequence that sets IsStep2 and
 * IsStep3 after fixed delays, and Close raises OnRequestClose.
 */
using System;
using System.Threading.Tasks;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.PopupDialogs
{
    public class ProgressBarViewModel : ViewModelBase
    {
        private bool isStep2;
        public bool IsStep2
        {
            get
            {
                return isStep2;
            }
            set
            {
                isStep2 = value;
                OnPropertyChanged(nameof(IsStep2));
            }
        }
        private bool isStep3;
        public bool IsStep3
        {
            get
            {
                return isStep3;
            }
            set
            {
                isStep3 = value;
                OnPropertyChanged(nameof(IsStep3));
            }
        }

        public EventHandler? OnRequestClose;

        public ProgressBarViewModel()
        {
            // Started without awaiting, so the constructor returns at once and the steps advance
            // on their own timers.
            _ = Loading();
        }

        private async Task Loading()
        {
            // Step 2 shows 2.5 s after construction and step 3 a further 5.9 s later, at 8.4 s in
            // total. Calling Close does not stop this sequence.
            await Task.Delay(2500);
            IsStep2 = true;
            await Task.Delay(5900);
            IsStep3 = true;
        }

        public void Close()
        {
            OnRequestClose?.Invoke(this, EventArgs.Empty);
        }

    }
}
