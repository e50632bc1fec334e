/*
 * Shows delivery categories from the site service; once the user picks one, it records that
 * category as the initial delivery category and navigates to the preferred-date menu screen. Load
 * rebuilds DetailedCategories from the service's current items. An observer on SelectedCategory
 * handles the rest through the GoToMenu command.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class DeliveryCategorySelectorViewModel : BaseUserViewModel
    {
        private readonly ISiteService _siteService;

        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> GoToMenu { get; }

        [Reactive]
        public System.Collections.ObjectModel.ObservableCollection<MenuCategoryViewModel> DetailedCategories { get; set; }

        [Reactive]
        public MenuCategoryViewModel SelectedCategory { get; set; }


        public DeliveryCategorySelectorViewModel(ISiteService siteService = null) : base(null, null)
        {
            _siteService = siteService ?? Splat.Locator.Current.GetService<ISiteService>();

            Load = ReactiveCommand.CreateFromTask(LoadExecute);
            GoToMenu = ReactiveCommand.CreateFromTask(async () => await Navigator.Push<TabOurMenuPreferredDateSelectorViewModel>(false));

            // Null is filtered out, so the initial null emitted at construction does not navigate.
            // The category id is stored before GoToMenu runs, so the next screen can already read
            // it.
            this
                .WhenAnyValue(x => x.SelectedCategory)
                .Where(x => x != null)
                .Do(x =>
                {
                    _siteService.SetInitialDeliveryCategory(x.Id);

                })
                .Select(x => Unit.Default)
                .InvokeCommand(GoToMenu);


            this.CommandExceptionHandler(Load);

        }


        private async Task LoadExecute()
        {


            // A fresh collection is assigned rather than cleared, so each Load starts empty.
            // ToList takes a snapshot of the service items before the staggered adds begin.
            DetailedCategories = new System.Collections.ObjectModel.ObservableCollection<MenuCategoryViewModel>();
            var result = _siteService.DetailedCategories.Items.Select(api => new MenuCategoryViewModel
            {
                Id = api.menuCategoryId,
                Description = api.description,
                ImageUrl = api.imageUrl,
                Notes = api.notes,
            }).ToList();


            foreach (var cat in result)
            {
                DetailedCategories.Add(cat);
                // Items appear one at a time, 90 ms apart; five categories take about 450 ms to
                // fill.
                await Task.Delay(90);
            }

        }



    }
}
