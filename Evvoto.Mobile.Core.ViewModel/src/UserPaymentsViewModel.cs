/*
 * Shows the user's saved payment cards and lets them add a card, pick a default or remove one.
 * Load, SetDefault and Remove each end by fetching the card list from the payment service, and
 * their results are piped into Apply, which updates Cards and may record the consumer reference.
 * Adding a card pushes a web page built from a pre-auth URL that the Judo service returns. Busy
 * flags follow each fetching command's execution, and command errors go to the base class handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel.Payments;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Evvoto.Mobile.Core.Models;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserPaymentsViewModel : BaseUserViewModel
    {
        private readonly IPaymentService _paymentService;
        private readonly IJudoService _judoService;
        #region Properties

        [Reactive]
        public ObservableCollection<UserCardViewModel> Cards { get; set; }

        #endregion

        #region States



        #endregion

        #region Commands

        public ReactiveCommand<Unit, List<Models.Api.ApiUserCreditCard>> Load { get; }

        public ReactiveCommand<Unit,Unit> AddCard { get; }

        public ReactiveCommand<UserCardViewModel, List<Models.Api.ApiUserCreditCard>> SetDefault { get; }

        public ReactiveCommand<UserCardViewModel, List<Models.Api.ApiUserCreditCard>> Remove { get; }

        public ReactiveCommand<List<Models.Api.ApiUserCreditCard>,Unit> Apply { get; }

        public ReactiveCommand<Unit, JudoConfiguration> GetParentConfiguration { get; }

        public ReactiveCommand<Unit,Unit> BackShell { get; }

        #endregion
        private readonly bool _loading;
        private readonly ObservableAsPropertyHelper<bool> _loadingHelper;

        [ObservableAsProperty]
        public bool Loading => _loadingHelper?.Value ?? false;

        private readonly bool _settingDefault;
        private readonly ObservableAsPropertyHelper<bool> _settingDefaultHelper;

        [ObservableAsProperty]
        public bool SettingDefault => _settingDefaultHelper?.Value ?? false;

        private readonly bool _removing;
        private readonly ObservableAsPropertyHelper<bool> _removingHelper;

        [ObservableAsProperty]
        public bool Removing => _removingHelper?.Value ?? false;

        public UserPaymentsViewModel(IPaymentService paymentService = null, IJudoService judoService = null)
            : base(null, null)
        {
            // Constructor arguments take precedence, and otherwise Splat's locator supplies each
            // service.
            _paymentService = paymentService ?? Locator.Current.GetService<IPaymentService>();
            _judoService = judoService ?? Locator.Current.GetService<IJudoService>();

            Load = ReactiveCommand.CreateFromTask(LoadFunc);
            // A card is added on the card payment web page, which registers it and hands it back.
            AddCard = ReactiveCommand.CreateFromTask(async () => await Navigator.Push(new JudoWebViewModel { Url = await _judoService.CreatePreAuthUrl() }));
            SetDefault = ReactiveCommand.CreateFromTask<UserCardViewModel, List<Models.Api.ApiUserCreditCard>>(SetDefaultFunc);
            Remove = ReactiveCommand.CreateFromTask<UserCardViewModel, List<Models.Api.ApiUserCreditCard>>(RemoveFunc);
            // Apply is synchronous and only reshapes data that was already fetched, so it has no
            // busy flag of its own.
            Apply = ReactiveCommand.Create<List<Models.Api.ApiUserCreditCard>, Unit>(SetConsumerReference);

            // Each command that fetches the cards shows what it fetched.
            Load.InvokeCommand(Apply);
            SetDefault.InvokeCommand(Apply);
            Remove.InvokeCommand(Apply);

            // Each command's IsExecuting stream drives the matching flag, so the view can show
            // progress while that command runs.
            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);
            SetDefault.IsExecuting.ToPropertyEx(this, x => x.SettingDefault);
            Remove.IsExecuting.ToPropertyEx(this, x => x.Removing);

            CommandExceptionHandler(Load);
            CommandExceptionHandler(AddCard);
            CommandExceptionHandler(SetDefault, Remove);
            CommandExceptionHandler(Apply);
        }

        /// <summary>
        /// Turns API cards into the Cards list, replacing the collection when the visible count
        /// changes and otherwise updating IsDefault on the existing items in place.
        /// </summary>
        private Unit SetConsumerReference(List<Models.Api.ApiUserCreditCard> cards)
        {
            // The consumer reference is set only when none is stored yet and at least one card
            // came back, and it is taken from the first card.
            if (string.IsNullOrEmpty(UserService.ConsumerReference) && cards != null &&
                cards.Any())
            {
                UserService.SetConsumerReference(cards.FirstOrDefault().consumerReference);
            }

            // A null list leaves Cards untouched.
            if (cards == null)
            {
                return Unit.Default;
            }
            
            // Deleted cards are dropped after conversion, so they count toward neither the
            // comparison nor the display.
            var data = cards.Select(x => x.ToViewModel()).Where(x => !x.Deleted)
                .ToList();

            // Example: with 3 cards shown, removing one returns 2 non-deleted cards, 2 differs
            // from 3, and a new collection replaces the old one.
            if (Cards == null || Cards.Count != data.Count)
            {
                Cards = new ObservableCollection<UserCardViewModel>(data);
                return Unit.Default;
            }

            // With equal counts, each incoming card is matched to an existing item by CardToken
            // and only its IsDefault flag is copied, so the item instances stay the same.
            foreach (var card in data)
            {
                Cards.FirstOrDefault(x => x.CardToken.Equals(card.CardToken)).IsDefault = card.IsDefault;
            }

            return Unit.Default;
        }

        private Task<List<Models.Api.ApiUserCreditCard>> LoadFunc() => _paymentService.GetCards();
        
        private async Task<List<Models.Api.ApiUserCreditCard>> SetDefaultFunc(UserCardViewModel card)
        {
            // With a single card, no SetDefault request is sent, but the list is still fetched
            // again.
            if (Cards.Count > 1)
            {
                await _paymentService.SetDefault(card.ToCache());
            }
            return await _paymentService.GetCards();
        }
        
        private async Task<List<Models.Api.ApiUserCreditCard>> RemoveFunc(UserCardViewModel card)
        {
            // Declining the confirmation skips removal but still fetches the list, so Apply runs
            // either way.
            var confirmed = await this.UserInteraction.Handle(new InteractionConfiguration
            {
                InteractionType = InteractionType.Confirmation,
                Cancel = "Cancel",
                Message = "Remove credit card?",
                Ok = "Yes",
                Title = "Remove"
            });
            if (confirmed)
            {
                await _paymentService.Remove(card.ToCache());
            }
            return await _paymentService.GetCards();
        }

        private async Task ApplyAction()
        {
            await this.Navigator.FromTopUpToTabHome();
        }
    }
}
