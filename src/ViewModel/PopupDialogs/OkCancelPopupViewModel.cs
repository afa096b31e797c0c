/*
 * View model for a two-button confirmation popup. The constructor copies the title, message and
 * both button labels from a PopupText and sets the warning flag. Confirm and Cancel each record
 * the choice in Response, then raise OnRequestClose so the host can close the window and read the
 * answer. Because Response is written before the close request, a handler reading it sees the
 * final choice.
 */
using WeldaTix.Model.Card;
using WeldaTix.ViewModel.Behaviors;
using WeldaTix.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace WeldaTix.ViewModel.PopupDialogs
{
    public class OkCancelPopupViewModel : ViewModelBase
    {
        /// <summary>
        /// A public delegate field rather than an event, so subscribers attach with += and any
        /// holder of the instance can also invoke or replace it.
        /// </summary>
        public EventHandler? OnRequestClose;

        public ICommand Confirm { get; }
        public ICommand Cancel { get; }

        private bool response;
        /// <summary>
        /// Stays false if the popup is closed without either command running.
        /// </summary>
        public bool Response
        {
            get
            {
                return response;
            }
            set
            {
                response = value;
                OnPropertyChanged(nameof(Response));
            }
        }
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
        private string? confirmeBtn;
        public string? ConfirmBtn
        {
            get
            {
                return confirmeBtn;
            }
            set
            {
                confirmeBtn = value;
                OnPropertyChanged(nameof(ConfirmBtn));
            }
        }
        private string? cancelBtn;
        public string? CancelBtn
        {
            get
            {
                return cancelBtn;
            }
            set
            {
                cancelBtn = value;
                OnPropertyChanged(nameof(CancelBtn));
            }
        }
        private bool isWarning;
        /// <summary>
        /// Set only from the constructor's warning argument here; defaults to false.
        /// </summary>
        public bool IsWarning
        {
            get
            {
                return isWarning;
            }
            set
            {
                isWarning = value;
                OnPropertyChanged(nameof(IsWarning));
            }
        }

        public OkCancelPopupViewModel(PopupText bodyText, bool warning = false)
        {
            Title = bodyText.Title;
            Message = bodyText.Message;
            ConfirmBtn = bodyText.ConfirmBtn;
            CancelBtn = bodyText.CancelBtn;

            Confirm = new RelayCommand(ConfirmAction);
            Cancel = new RelayCommand(CancelAction);
            IsWarning = warning;
        }

        /// <summary>
        /// The two actions differ only in the value stored before the close request.
        /// </summary>
        private void ConfirmAction()
        {
            Response = true;
            OnRequestClose?.Invoke(this, EventArgs.Empty);
        }
        private void CancelAction()
        {
            Response = false;
            OnRequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
