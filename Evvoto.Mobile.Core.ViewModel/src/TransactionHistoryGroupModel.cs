/*
 * Groups transaction history entries under a date and month label, and is itself the list of those
 * entries.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TransactionHistoryGroupModel : List<TransactionHistoryModel>
    {
        [Reactive]
        public DateTime Date { get; set; }

        [Reactive]
        public string Month { get; set; }
    }
}
