/*
 * Shows and manages the user's stored e-voucher cards through IPaymentEvoucherService. Load,
 * SetDefault and Remove each return a freshly fetched card list, and InvokeCommand pipes that list
 * into Apply, which records a consumer reference and updates Cards. AddCard pushes a web page
 * whose address IJudoService builds. Each fetching command's IsExecuting drives its own busy flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.Payments;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserPaymentsEvoucherViewModel : BaseUserViewModel
    {
        /// <summary>
        /// Taken from the constructor argument, or from the Splat locator when that argument is
        /// null.
        /// </summary>
        private readonly IPaymentEvoucherService _paymentService;

        #region props

        /// <summary>
        /// Replaced as a whole when the card count changes and otherwise updated item by item, so
        /// bindings see either a new collection or changed IsDefault values.
        /// </summary>
        [Reactive]
        public System.Collections.ObjectModel.ObservableCollection<UserCardViewModel> Cards { get; set; } =
            new System.Collections.ObjectModel.ObservableCollection<UserCardViewModel>();

        /// <summary>
        /// Read-only flags that ToPropertyEx fills in the constructor from each command's
        /// IsExecuting.
        /// </summary>
        [ObservableAsProperty]
        public bool Loading { get; }
        [ObservableAsProperty]
        public bool SettingDefault { get; }
        [ObservableAsProperty]
        public bool Removing { get; }

        #endregion

        #region commands

        public ReactiveCommand<Unit, List<ApiUserCreditCard>> Load { get; }
        public ReactiveCommand<Unit, Unit> AddCard { get; }

        public ReactiveCommand<UserCardViewModel, List<ApiUserCreditCard>> SetDefault { get; }

        public ReactiveCommand<UserCardViewModel, List<ApiUserCreditCard>> Remove { get; }
        public ReactiveCommand<List<ApiUserCreditCard>, Unit> Apply { get; }

        #endregion

        public UserPaymentsEvoucherViewModel(IPaymentEvoucherService paymentService = null) : base(null, null)
        {
            _paymentService = paymentService ?? Locator.Current.GetService<IPaymentEvoucherService>();

            Load = ReactiveCommand.CreateFromTask(GetCards);
            // An e-voucher card is registered on the card payment web page with the e-voucher merchant, which
            // hands it to the e-voucher payment service.
            AddCard = ReactiveCommand.CreateFromTask(async () => await Navigator.Push(new JudoWebViewModel
            {
                Url = await Locator.Current.GetService<IJudoService>().CreatePreAuthUrl(true),
                IsEvoucher = true
            }));
            SetDefault = ReactiveCommand.CreateFromTask<UserCardViewModel, List<ApiUserCreditCard>>(SetDefaultCard);
            // Removes the card and then fetches the list again, so Apply receives the service's
            // current list rather than a local edit.
            Remove = ReactiveCommand.CreateFromTask<UserCardViewModel, List<ApiUserCreditCard>>(async card =>
            {
                await _paymentService.Remove(card.ToCache());
                return await _paymentService.GetCards();
            });
            Apply = ReactiveCommand.Create<List<ApiUserCreditCard>, Unit>(SetConsumerReference);

            // Each command that fetches the cards shows what it fetched.
            Load.InvokeCommand(Apply);
            SetDefault.InvokeCommand(Apply);
            Remove.InvokeCommand(Apply);

            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);
            SetDefault.IsExecuting.ToPropertyEx(this, x => x.SettingDefault);
            Remove.IsExecuting.ToPropertyEx(this, x => x.Removing);

            CommandExceptionHandler(Load);
            CommandExceptionHandler(AddCard);
            CommandExceptionHandler(SetDefault, Remove);
            CommandExceptionHandler(Apply);
        }

        #region private / lifecycle

        private Unit SetConsumerReference(List<ApiUserCreditCard> cards)
        {
            // The first card's reference is stored only when none is stored yet and the list has
            // at least one card; later calls leave it unchanged.
            if (string.IsNullOrEmpty(UserService.ConsumerReference) && cards != null && cards.Any())
            {
                UserService.SetConsumerReference(cards.FirstOrDefault().consumerReference);
            }

            if (cards != null)
            {
                // Cards marked Deleted are dropped before the count is compared with the shown
                // list.
                var newCards = cards.Select(x => x.ToViewModel()).Where(x => !x.Deleted).ToList();
                // Example: three cards shown and one removed gives two new cards, so the
                // collection is rebuilt; setting a default among two cards gives two again, so
                // only IsDefault is copied onto the shown card with the same CardToken.
                if (Cards == null || Cards.Count != newCards.Count)
                {
                    this.Cards = new System.Collections.ObjectModel.ObservableCollection<UserCardViewModel>(newCards);
                }
                else
                {
                    foreach (var card in newCards)
                    {
                        Cards.FirstOrDefault(x => x.CardToken.Equals(card.CardToken)).IsDefault = card.IsDefault;
                    }
                }
            }

            return Unit.Default;
        }

        private Task<List<ApiUserCreditCard>> GetCards()
        {
            return _paymentService.GetCards();
        }

        private async Task<List<ApiUserCreditCard>> SetDefaultCard(UserCardViewModel card)
        {
            // With a single card the service call is skipped and the list is just fetched again,
            // so Apply still runs.
            if (Cards.Count() > 1) //if its not the only card the user has
                await _paymentService.SetDefault(card.ToCache());

            return await _paymentService.GetCards();
        }
        #endregion
    }
}
