/*
 * Holds a cost centre's code and id, each raising change notifications when set.
 */
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class CostCentreCodeViewModel: ReactiveObject
    {
        [Reactive] public string Code { get; set; }
        [Reactive] public int Id { get; set; }       
    }
}
