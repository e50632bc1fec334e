/*
 * Holds one wallet card's fields as observable properties for binding. Each setter passes its
 * backing field by reference to ReactiveUI's RaiseAndSetIfChanged. That call writes the new value
 * and raises property-change notifications only when the value differs from the current one, so
 * bound views refresh without redundant events.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel.Payments
{
    /// <summary>
    ///   UserCardViewModel - representative of an card instance within a user's wallet.
    /// </summary>
    public class UserCardViewModel : ReactiveObject
    {
        /// <summary>
        /// Each backing field below is written only through its property setter, so every change
        /// goes out as a notification.
        /// </summary>
        private int cardId;

        private int userId;

        private string cardToken;

        private string cardType;

        private string lastDigits;

        private bool isDefault;

        private string consumerReference;

        private string consumerToken;

        private bool deleted;

        #region Properties

        public int CardId
        {
            get => cardId;
            // Assigning the value the field already holds raises no notification. The property
            // name is supplied automatically as the calling member.
            set => this.RaiseAndSetIfChanged(ref cardId, value);
        }

        public int UserId
        {
            get => userId;
            set => this.RaiseAndSetIfChanged(ref userId, value);
        }

        public string CardToken
        {
            get => cardToken;
            set => this.RaiseAndSetIfChanged(ref cardToken, value);
        }

        public string CardType
        {
            get => cardType;
            set => this.RaiseAndSetIfChanged(ref cardType, value);
        }

        public string LastDigits
        {
            get => lastDigits;
            set => this.RaiseAndSetIfChanged(ref lastDigits, value);
        }

        public bool IsDefault
        {
            get => isDefault;
            set => this.RaiseAndSetIfChanged(ref isDefault, value);
        }

        public string ConsumerReference
        {
            get => consumerReference;
            set => this.RaiseAndSetIfChanged(ref consumerReference, value);
        }

        public string ConsumerToken
        {
            get => consumerToken;
            set => this.RaiseAndSetIfChanged(ref consumerToken, value);
        }
        public bool Deleted
        {
            get => deleted;
            // Setting this flag only changes its value and notifies listeners; nothing here
            // removes the card.
            set => this.RaiseAndSetIfChanged(ref deleted, value);
        }
        #endregion
    }
}
