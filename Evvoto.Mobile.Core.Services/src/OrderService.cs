/*
 * Fetches the current user's orders through a locator-resolved feature and holds the order the
 * user selected, plus a flag that travels with it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Services.Base;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class OrderService : CancellableService, IOrderService
    {
        private IFeatureOrderGetMyOrders _getMyOrders => Locator.Current.GetService<IFeatureOrderGetMyOrders>();
        
        /// <summary>
        /// Reactive, so views can watch for a new selection. CleanStack is a plain property with no
        /// notification of its own.
        /// </summary>
        [Reactive] public ApiOrder Selected { get; set; }
        public bool CleanStack { get; set; }

        public OrderService() : base(null) { }

        public Task<List<ApiOrder>> YourOrders()
        {
            return _getMyOrders.Execute();
        }

        /// <summary>
        /// CleanStack is assigned first so that anything reacting to the Selected change already
        /// sees the flag that belongs to this selection.
        /// </summary>
        public void Select(ApiOrder selected, bool cleanStack = false)
        {
            CleanStack = cleanStack;
            Selected = selected;
        }
    }
}
