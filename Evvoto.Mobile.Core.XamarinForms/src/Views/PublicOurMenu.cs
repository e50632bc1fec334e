using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Views
{
    /// <summary>
    /// Page of the public (hard-coded) menu, for people who have not logged in: its view model is the one
    /// Builder's UseHardcodedMenu registers for this page, and its menu the data file MenuFor names, which
    /// the app ships as an embedded resource of its Menu folder. The categories are listed over the chosen
    /// category's products; tapping a product opens it.
    /// </summary>
    public class PublicOurMenu : BaseView<PublicOurMenuViewModel>
    {
        private readonly CollectionView Categories;
        private readonly CollectionView Products;

        /// <param name="menuFile">The data file of the menu shown, one of MenuFor's.</param>
        public PublicOurMenu(string menuFile)
        {
            ViewModel = Locator.Current.GetService(typeof(IViewFor<PublicOurMenu>)) as PublicOurMenuViewModel
                        ?? throw new InvalidOperationException("The public menu is only there in an app built with UseHardcodedMenu.");
            Title = ViewModel.SelectedSite;

            Categories = new CollectionView { SelectionMode = SelectionMode.Single, ItemTemplate = new DataTemplate(() => Line(nameof(MenuCategoryViewModel.Description))) };
            Products = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(() => new StackLayout
                {
                    Children = { Line(nameof(MenuProductViewModel.Description)), Line(nameof(MenuProductViewModel.Price)) }
                })
            };
            Content = new StackLayout { Children = { Categories, Products } };

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.Categories, v => v.Categories.ItemsSource));
                d(this.Bind(ViewModel, vm => vm.SelectedCategory, v => v.Categories.SelectedItem));
                d(this.OneWayBind(ViewModel, vm => vm.Products, v => v.Products.ItemsSource));
                d(this.Bind(ViewModel, vm => vm.Selected, v => v.Products.SelectedItem));
                // The menu is read once, when the page first shows.
                if (ViewModel.Categories == null)
                {
                    d(Observable.Return(ReadMenu(menuFile)).InvokeCommand(this, v => v.ViewModel.Load));
                }
            });
        }

        private static Label Line(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>The menus of the app's data file, or null when the app has none of that name.</summary>
        private static List<ApiMenu> ReadMenu(string menuFile)
        {
            var app = Locator.Current.GetService<IAppService>().CurrentApp;
            var name = app?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".Menu." + menuFile, StringComparison.Ordinal));
            if (name == null)
            {
                return null;
            }

            using (var reader = new StreamReader(app.GetManifestResourceStream(name)))
            {
                return JsonConvert.DeserializeObject<List<ApiMenu>>(reader.ReadToEnd());
            }
        }
    }
}
