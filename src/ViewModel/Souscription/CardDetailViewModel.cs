/*
 * Presents the active card's type, remaining uses, expiry date and formatted serial number for
 * binding, and handles removing the card and copying its serial number to the clipboard. The
 * constructor hooks UpdateCardDetails to the card-store update event and to the active-card update
 * and change events, so the display refreshes whenever any of them fires. It also hooks culture
 * changes to reload the localized strings. Removal goes through a warning dialog, and confirming
 * it clears the active card and raises CardRemoved for the owner. Copying turns IsTextCopied on
 * for two seconds so the view can show a short-lived confirmation.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Input;
using WeldaTix.Languages;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities.Formater;
using WeldaTix.Services;
using WeldaTix.Model.Utilities;
using Infralution.Localization.Wpf;
using WeldaTix;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.Souscription
{
    class CardDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// UpdateResourceStrings caches these dialog labels, and RemoveCard reads them only when it
        /// opens the warning. They follow the current UI culture without needing change
        /// notifications.
        /// </summary>
        private String cancel;
        private String remove;
        private string removeCardTitle;
        private string removeCardDescription;
        private IActiveCardManager activeCardService;
        private IUserInteraction userInteraction;

        CardType type;
        String usesRemaining;
        string expiresAt;

        /// <summary>
        /// Bound flag for the copy confirmation; DispalyTextCopied sets it to true and clears it
        /// after two seconds.
        /// </summary>
        bool isTextCopied = false;
        String copied;

        String copyId;

        String id;
        String removeCardText;

        public event Action CardRemoved;
        public event Action OnAddCardRequest;

        public String RemoveCardText
        {
            get => removeCardText;
            set
            {
                removeCardText = value;
                OnPropertyChanged(nameof(RemoveCardText));
            }
        }

        public String Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string ExpiresAt 
        {
            get => expiresAt;
            set
            {
                expiresAt = value;
                OnPropertyChanged(nameof(ExpiresAt));
            }
        }
        public String UsesRemaining 
        { 
            get => usesRemaining; 
            set {
                usesRemaining = value;
                OnPropertyChanged(nameof(UsesRemaining));
            }

        }
        public CardType Type 
        { 
            get => type;
            set
            {
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        public IActiveCardManager ActiveCardManager
        {
            get => activeCardService;
            set
            {
                if (activeCardService != value)
                {
                    activeCardService = value;
                    OnPropertyChanged(nameof(ActiveCardManager));
                }
            }
        }

        public bool IsTextCopied
        {
            get { return isTextCopied; }
            set
            {
                isTextCopied = value;
                OnPropertyChanged(nameof(IsTextCopied));
            }
        }

        public String Copied
        {
            get { return copied; }
            set
            {
                copied = value;
                OnPropertyChanged(nameof(Copied));
            }
        }

        public String CopyId
        {
            get { return copyId; }
            set
            {
                copyId = value;
                OnPropertyChanged(nameof(CopyId));
            }
        }

        public ICommand RemoveCardCommand { get; }
        public ICommand AddCardCommand { get; }
        public ICommand CopyIdCommand { get; }

        /// <summary>
        /// The active card manager must be assigned before the event subscriptions below, because
        /// they go through the property. All three card events share one handler, so any store or
        /// active-card update recomputes every displayed field. Details and strings are filled once
        /// at the end, so the bindings have values before any event fires.
        /// </summary>
        public CardDetailViewModel(ICardStoreManager cardStoreManager, IActiveCardManager activeCardManager, IUserInteraction userInteraction)
        {
            this.ActiveCardManager = activeCardManager;
            this.userInteraction = userInteraction;

            this.RemoveCardCommand = new RelayCommand(this.RemoveCard);
            this.CopyIdCommand = new RelayCommand(this.CopyCardId);

            cardStoreManager.CardWasUpdated += UpdateCardDetails;

            this.ActiveCardManager.CurrentCardWasUpdated += UpdateCardDetails;
            this.ActiveCardManager.CurrentCardWasChanged += UpdateCardDetails;

            CultureManager.UICultureChanged += OnLanguageChanged;

            this.UpdateCardDetails();
            this.UpdateResourceStrings();
        }

        /// <summary>
        /// When a card is logged in, this copies the type, usage, expiry and serial number from the
        /// current card. Otherwise it shows the Starter type and the literal "No Card" text, and
        /// ExpiresAt and Id keep their previous values.
        /// </summary>
        private async void UpdateCardDetails()
        {
            if (this.ActiveCardManager.IsLoggedIn)
            {
                var currentCard = ActiveCardManager.CurrentCard;

                UpdateType(currentCard);
                UpdateUsesRemaining(currentCard);
                UpdateExpiresAt(currentCard);
                UpdateId(currentCard);
            }
            else
            {
                Type = CardType.Starter;
                UsesRemaining = "No Card";
            }

            OnPropertyChanged(nameof(Type));
            OnPropertyChanged(nameof(UsesRemaining));
        }

        private void UpdateType(CardModel currentCard)
        {
            // A null card falls back to Starter here; the other helpers read the card directly.
            this.Type = currentCard?.Type ?? CardType.Starter;
        }

        private void UpdateUsesRemaining(CardModel currentCard)
        {
            // Shown as remaining over original uses; for example, 3 uses left out of 10 gives
            // "3/10".
            this.UsesRemaining = $"{currentCard.UsesRemaining}/{currentCard.OriginalUses}";
        }

        private void UpdateExpiresAt(CardModel currentCard)
        {
            this.ExpiresAt = currentCard.ExpiresAtLocalDateOnly;
        }

        private void UpdateId(CardModel currentCard)
        {
            // Uses the same formatter as CopyCardId, so the displayed Id matches the copied
            // clipboard text.
            String id = SerialNumberFormater.FormatToString(currentCard.Id);
            this.Id = id;
        }


        private void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateResourceStrings();
        }

        /// <summary>
        /// Bound strings are set through their properties so the view refreshes; the dialog strings
        /// only need the fields.
        /// </summary>
        private void UpdateResourceStrings()
        {
            cancel = Resources.Cancel;
            remove = Resources.Remove;
            Copied = Resources.Copied;
            CopyId = Resources.CopyId;

            removeCardTitle = Resources.RemoveCardTitle;
            removeCardDescription = Resources.RemoveCardDescription;

            RemoveCardText = Resources.RemoveCard;
        }

        private void RemoveCard()
        {
            // Warning takes the title, description, confirm label, cancel label and a callback
            // that receives whether the user confirmed.
            userInteraction.Warning(
                removeCardTitle, removeCardDescription, this.remove, cancel, OnRemoveCardConfirmed
            );
        }

        private void OnRemoveCardConfirmed(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }

            // ClearAsync is started without being awaited, so CardRemoved fires immediately,
            // possibly before the clearing has finished.
            _ = this.ActiveCardManager.ClearAsync();

            this.CardRemoved?.Invoke();
        }

        private void CopyCardId()
        {
            // Does nothing when no card is logged in.
            if (ActiveCardManager.IsLoggedIn)
            {
                string serialNumber = SerialNumberFormater.FormatToString(ActiveCardManager.CurrentCard.Id);

                Clipboard.SetText(serialNumber);

                // Not awaited: the copy command returns at once while the confirmation flag runs
                // its timer.
                DispalyTextCopied();
            }
        }

        private async Task DispalyTextCopied()
        {
            IsTextCopied = true;

            // Each copy starts its own timer. With copies at 0 s and 1.5 s, the first timer clears
            // the flag at 2 s, half a second after the second copy.
            await Task.Delay(2000);

            IsTextCopied = false;
        }
    }
}
