/*
 * Adds an IEvoucherService, taken from the constructor argument or else the Splat locator, to
 * BaseUserViewModel for subclasses.
 */
using Evvoto.Mobile.Core.Interfaces;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherBaseViewModel : BaseUserViewModel
    {
        protected IEvoucherService EvoucherService;

        public EvoucherBaseViewModel(IEvoucherService evoucherService = null) : base()
        {
            EvoucherService = evoucherService ?? Locator.Current.GetService<IEvoucherService>();
        }
    }
}
