/*
 * Holds one menu category's id, description, image link, notes and products for binding, each
 * property raising change notifications when reassigned.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class MenuCategoryViewModel : ReactiveObject
    {
        [Reactive] public int Id { get; set; }
        [Reactive] public string Description { get; set; }
        [Reactive] public string ImageUrl { get; set; }
        [Reactive] public string Notes { get; set; }
        /// <summary>
        /// Starts as null, not as an empty list, until a list is assigned.
        /// </summary>
        [Reactive] public List<ApiMenuProduct> Products { get; set; } = null;     
    }
}
