/*
 * Backs the start-up popup with a "do not show again" check box and two buttons. The constructor
 * fills the texts from a PopupText and creates both commands. Confirm closes the dialog through
 * the inherited CloseDialog and then saves the check box to settings. GoNow first raises
 * OnRequestGoNow, then saves the choice and closes. Either button persists the check box, so
 * unchecking it writes false back.
 */
using WeldaTix.Model.Card;
using WeldaTix.Properties;
using WeldaTix.ViewModel.Behaviors;
using WeldaTix.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace WeldaTix.ViewModel.PopupDialogs
{
    public class StartUpPopViewModel : DialogViewModel
    {
        /// <summary>
        /// The shown actions close through the inherited OnCloseDialog event, not this field.
        /// </summary>
        public EventHandler? OnRequestClose;

        public ICommand Confirm { get; }
        public ICommand GoNow { get; }

        public event Action? OnRequestGoNow;

        private bool checkBoxValue;
        public bool CheckBoxValue
        {
            get
            {
                return checkBoxValue;
            }
            set
            {
                checkBoxValue = value;
                OnPropertyChanged(nameof(CheckBoxValue));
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

        private string? goNow;
        public string? GoNowBtn
        {
            get
            {
                return goNow;
            }
            set
            {
                goNow = value;
                OnPropertyChanged(nameof(GoNowBtn));
            }
        }

        public StartUpPopViewModel(PopupText bodyText)
        {
            Title = bodyText.Title;
            Message = bodyText.Message;
            ConfirmBtn = bodyText.ConfirmBtn;
            // The go-now label is taken from PopupText.CancelBtn.
            GoNowBtn = bodyText.CancelBtn;

            Confirm = new RelayCommand(ConfirmAction);
            GoNow = new RelayCommand(GoNowAction);
        }

        private void ConfirmAction()
        {
            CloseDialog();
            RegisterUserChoice();
        }

        private void GoNowAction()
        {
            // Raised before saving and closing, so handlers run while the dialog is still open.
            OnRequestGoNow?.Invoke();            
            RegisterUserChoice();
            CloseDialog();
        }

        private void RegisterUserChoice()
        {
            // Stores the check box value in DoNotShowStartUpPopup, and Save persists the user
            // settings so the choice survives a restart.
            Settings.Default.DoNotShowStartUpPopup = CheckBoxValue;
            Settings.Default.Save();
        }
    }
}
