/*
 * Lists, through IForbiddenCanBack.Types, the two view-model types LocationSelectorViewModel and
 * OrderStepperViewModel; each read of Types returns a new list.
 */
namespace RENBEMEX
{
    using Evvoto.Mobile.Core.Interfaces;
    using Evvoto.Mobile.Core.ViewModel;

    using System;
    using System.Collections.Generic;

    public class ForbiddenCanBack : IForbiddenCanBack
    {
        #region IForbiddenCanBack implementation.

        public IEnumerable<Type> Types => new List<Type>
        {
            typeof(LocationSelectorViewModel),
            typeof(OrderStepperViewModel),
        };

        #endregion
    }
}
