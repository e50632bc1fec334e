/*
 * Loads a user's reward transaction history from the injected service, merges each response into a
 * cumulative list keyed by transaction id, and exposes the entries that fall in a selected time
 * period as grouped view models. Each result of Load is passed to Transform, which converts it and
 * hands it to AddOrUpdate. ChangeTimePeriod echoes the chosen period into SelectedPeriod, and each
 * change of that value runs ApplyPeriod. Both paths rebuild Transactions through GetPeriod from
 * the same cumulative list.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Authentication;
using Splat;
using System.Reactive.Threading.Tasks;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TransactionHistoryViewModel : BaseUserViewModel
    {
        private readonly ITransactionHistoryService _transactionHistoryService;
        /// <summary>
        /// Every id-distinct transaction received so far. It stays null until the first usable
        /// response, and GetPeriod filters it for every view.
        /// </summary>
        private List<TransactionHistoryModel> _transactionsBackup;
        /// <summary>
        /// Holds only the transactions that the latest merge added.
        /// </summary>
        private List<TransactionHistoryModel> _transactionsModel;
        [Reactive] public ObservableCollection<TransactionHistoryGroupModel> Transactions { get; set; }
        [Reactive] public string NoTransactions { get; set; }
        [Reactive] public bool Loading { get; set; } = false;
        [ObservableAsProperty] public bool LoadingOld { get; }
        /// <summary>
        /// Set only from the output of ChangeTimePeriod.
        /// </summary>
        [ObservableAsProperty] public PromotionTimePeriod SelectedPeriod { get; }
        [ObservableAsProperty] public bool ChangingPeriod { get; }

        public ReactiveCommand<Unit, ApiTransactions> Load { get; }
        public ReactiveCommand<ApiTransactions, Unit> Transform { get; }
        public ReactiveCommand<PromotionTimePeriod, PromotionTimePeriod> ChangeTimePeriod { get; }
        public ReactiveCommand<Unit, Unit> ApplyPeriod { get; }


        public TransactionHistoryViewModel()
        {
            _transactionHistoryService = Locator.Current.GetService<ITransactionHistoryService>();

            Load = ReactiveCommand.CreateFromTask(() => _transactionHistoryService.Load());
            Transform = ReactiveCommand.Create<ApiTransactions, Unit>(api =>
            {
                // A null response or a missing reward list leaves every collection unchanged.
                if (api?.rewardTransactions == null)
                    return Unit.Default;

                AddOrUpdate(api.ToModel());

                return Unit.Default;
            });
            ChangeTimePeriod = ReactiveCommand.Create<PromotionTimePeriod, PromotionTimePeriod>(x => x);
            ApplyPeriod = ReactiveCommand.Create(() =>
            {
                Transactions = new ObservableCollection<TransactionHistoryGroupModel>(GetPeriod());
            });

            // Each successful Load result flows straight into Transform.
            Load.InvokeCommand(Transform);
            Load.IsExecuting.Subscribe(x => Loading = x);
            // Once loaded, a period without transactions says so.
            Load.Subscribe(x => NoTransactions = Strings["TransactionHistory.NoTransactions"]);
            // WhenAnyValue also emits the current value on subscription, so ApplyPeriod runs once
            // during construction. With no backup yet, Transactions starts as an empty collection.
            this.WhenAnyValue(x => x.SelectedPeriod)
                .Select(x => Unit.Default)
                .InvokeCommand(ApplyPeriod);

            ChangeTimePeriod.ToPropertyEx(this, x => x.SelectedPeriod);
            ChangeTimePeriod.IsExecuting.ToPropertyEx(this, x => x.ChangingPeriod);

            CommandExceptionHandler(Load);
        }

        private void AddOrUpdate(List<TransactionHistoryModel> transactions)
        {
            if (_transactionsBackup is null)
            {
                // On the first merge, duplicates within the batch are dropped by id.
                _transactionsBackup = transactions.Distinct(TransactionHistoryModel.IdComparer).ToList();
                Transactions = new ObservableCollection<TransactionHistoryGroupModel>(GetPeriod());
                return;
            }

            // On later merges, only ids not already in the backup are kept. Reloading the same
            // data therefore adds nothing.
            _transactionsModel = new List<TransactionHistoryModel>(transactions
                .Distinct(TransactionHistoryModel.IdComparer).Except(_transactionsBackup,
                    TransactionHistoryModel.IdComparer));

            // When nothing is new, Transactions is not rebuilt.
            if (_transactionsModel is null || !_transactionsModel.Any())
                return;

            _transactionsBackup.AddRange(_transactionsModel);
            Transactions = new ObservableCollection<TransactionHistoryGroupModel>(GetPeriod());
        }

        private List<TransactionHistoryGroupModel> GetPeriod()
        {
            if (_transactionsBackup is null)
                return new List<TransactionHistoryGroupModel>();

            // Newest entries come first.
            var data = _transactionsBackup.OrderByDescending(x => x.Date).ToList();

            switch (SelectedPeriod)
            {
                // The comparison is strict, so an entry dated exactly at the cutoff is excluded.
                // The cutoff is computed from DateTime.Now each time the view is rebuilt.
                case PromotionTimePeriod.ThreeMonths:
                    return data.Where(x => x.Date > DateTime.Now.AddMonths(-3)).ToList().ToViewModel();
                case PromotionTimePeriod.OneYear:
                    return data.Where(x => x.Date > DateTime.Now.AddMonths(-12)).ToList().ToViewModel();
                case PromotionTimePeriod.ThreeYears:
                    return data.Where(x => x.Date > DateTime.Now.AddYears(-3)).ToList().ToViewModel();
                case PromotionTimePeriod.OneMonth:
                // OneMonth and any unlisted period both keep only the last month.
                default:
                    return data.Where(x => x.Date > DateTime.Now.AddMonths(-1)).ToList().ToViewModel();
            }
        }
    }
}
