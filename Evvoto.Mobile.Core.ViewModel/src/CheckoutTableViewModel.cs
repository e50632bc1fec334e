/*
 * Handles table checkout. The table-number entry starts visible, SetTableNumber hides it once text
 * is entered, and ChangeTable shows it again. Verification uses the basket's preferred time, and
 * confirmation sends the entered table number.
 */
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class CheckoutTableViewModel : BaseCheckoutViewModel
    {
        [Reactive] public EntryUnderlinedViewModel TableNumber { get; set; }
        [Reactive] public bool ShowTableNumber { get; set; }

        public ReactiveCommand<Unit, Unit> ChangeTable { get; }
        public ReactiveCommand<Unit, Unit> SetTableNumber { get; }

        public CheckoutTableViewModel()
        {
            ShowTableNumber = true;
            TableNumber = new EntryUnderlinedViewModel();
            ChangeTable = ReactiveCommand.Create(() => { ShowTableNumber = true; });
            // SetTableNumber is enabled only while the entry text is non-empty. Whitespace-only
            // text still counts as non-empty.
            var canSetTable = this.WhenAny(
                x => x.TableNumber.Text,
                vm => !string.IsNullOrEmpty(vm.Value));

            SetTableNumber = ReactiveCommand.Create(() => { ShowTableNumber = false; }, canSetTable);

            this.CommandExceptionHandler(
                ChangeTable,
                SetTableNumber);
        }

        protected override Task Verify(PaymentType paymentType)
        {
            return BasketService.Verify(paymentType, BasketService.PreferredTimeObject);
        }

        protected override Task Confirm()
        {
            // Sends the entry text as it stands at confirm time, even if the entry is currently
            // shown for editing.
            return BasketService.Confirm(TableNumber.Text);
        }

    }
}
