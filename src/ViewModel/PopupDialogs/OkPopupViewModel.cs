/*
 * View model for the single-button information popup: it exposes title, message and OK label from
 * a PopupText, and its accept command raises OnRequestClose.
 */
using WeldaTix.Model.Card;
using WeldaTix.ViewModel.Behaviors;
using WeldaTix.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace WeldaTix.ViewModel.PopupDialogs
{
    public class OkPopupViewModel : ViewModelBase
    {
        public ICommand AcceptActionCommand { get; }

        public EventHandler? OnRequestClose;

        private string? title;
        public string? Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        private string? message;
        public string? Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        private string? okBtn;
        public string? OkBtn
        {
            get
            {
                return okBtn;
            }
            set
            {
                okBtn = value;
                OnPropertyChanged(nameof(OkBtn));
            }
        }

        public OkPopupViewModel(PopupText bodyText)
        {
            Title = bodyText.Title;
            Message = bodyText.Message;
            // The OK label comes from PopupText.ConfirmBtn.
            OkBtn = bodyText.ConfirmBtn;

            AcceptActionCommand = new RelayCommand(AcceptAction);
        }

        /// <summary>
        /// Only asks the host to close; no result is recorded, so dismissing the popup any other
        /// way is indistinguishable.
        /// </summary>
        private void AcceptAction()
        {
            OnRequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
