/*
 * Holds one menu product's display data for binding. Every property except PrepTime and View
 * raises change notifications when set.
 */
using System.Reactive.Linq;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class MenuProductViewModel: ReactiveObject
    {
        [Reactive] public int Id { get; set; }
        [Reactive] public int CategoryId { get; set; }
        [Reactive] public string ImageUrl { get; set; }
        [Reactive] public string Description { get; set; }
        [Reactive] public string Price { get; set; }
        [Reactive] public bool IsFavourite { get; set; } = false;
        [Reactive] public int CategoryIndex { get; set; }
        [Reactive] public int ProductIndex { get; set; }
        [Reactive] public bool IsFirstInCategory { get; set; }
        [Reactive] public string Calories { get; set; }
        public int PrepTime { get; set; }
        /// <summary>
        /// Evaluated on each read, so it follows the current translation, but no change
        /// notification is raised for it.
        /// </summary>
        public string View => "OurMenu.View".Translate();
    }
}
