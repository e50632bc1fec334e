/*
 * Holds basket data for display at three levels: one item with reactive fields, a list of items
 * for one order date, and a set of those lists for one date range. Nothing here fills or groups
 * them.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class BasketItemViewModel : ReactiveObject
    {
        [Reactive] public string Id { get; set; }
        [Reactive] public string Name { get; set; }
        [Reactive] public int Quantity { get; set; }
        [Reactive] public string Price { get; set; }
        [Reactive] public string Extras { get; set; }
        [Reactive] public DateTime OrderDate { get; set; }
        [Reactive] public string OrderRange { get; set; }
    }

    /// <summary>
    /// This class is itself the list of items for its date. Dates is a separate list that nothing
    /// here keeps in step with it.
    /// </summary>
    public class BasketGroupedItemViewModel : List<BasketItemViewModel>
    {
        #region Public Properties

        public string OrderDate { get; set; }

        public List<BasketItemViewModel> Dates { get; set; }

        #endregion
    }

    public class BasketRangeGroupedItemViewModel : ReactiveObject
    {
        #region Public Properties

        public string OrderDateRange { get; set; }

        public List<BasketGroupedItemViewModel> Ranges { get; set; }

        #endregion
    }
}
