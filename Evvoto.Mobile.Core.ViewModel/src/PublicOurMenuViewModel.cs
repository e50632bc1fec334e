/*
 * Builds the view models for a public menu screen from a list of menus. Load keeps the categories
 * of the first menu, fills Categories and selects the first one. Each change of SelectedCategory
 * rebuilds Products from those stored categories through a private command. Setting Selected to a
 * product runs ProductDetail, which opens a detail view model and then sets Selected back to null.
 * Building products reads the categories field, so Load must run before a non-null category is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class PublicOurMenuViewModel : BaseViewModel, IViewModel
    {
        #region private Fields

        /// <summary>
        /// Taken from the constructor argument or resolved from the locator; only GenerateProducts
        /// uses it, since ConfigureProducts resolves its own currency service for each product.
        /// </summary>
        private readonly ICurrencyService _currencyService;
        /// <summary>
        /// Raw categories of the first menu given to Load; it stays null until Load succeeds, and
        /// ConfigureProducts looks categories up by id here.
        /// </summary>
        private List<ApiMenuCategory> categories;
        private ObservableCollection<MenuCategoryViewModel> categories_el;
        private ObservableCollection<MenuProductViewModel> products_el;
        private MenuCategoryViewModel selectedCategory_el;
        private MenuProductViewModel selected;

        #endregion -> private Fields

        #region Properties

        public ObservableCollection<MenuCategoryViewModel> Categories
        {
            get { return categories_el; }
            set
            {
                this.RaiseAndSetIfChanged(ref categories_el, value);
            }
        }

        public ObservableCollection<MenuProductViewModel> Products
        {
            get { return products_el; }
            set
            {
                this.RaiseAndSetIfChanged(ref products_el, value);
            }
        }

        public MenuCategoryViewModel SelectedCategory
        {
            get { return selectedCategory_el; }
            set
            {
                this.RaiseAndSetIfChanged(ref selectedCategory_el, value);
            }
        }

        public MenuProductViewModel Selected
        {
            get { return selected; }
            set
            {
                this.RaiseAndSetIfChanged(ref selected, value);
            }
        }

        public string SelectedSite { get; set; }

        public string AppName { get; set; }
        #endregion -> Properties

        #region Commands

        public ReactiveCommand<List<ApiMenu>, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> ProductDetail { get; }

        #endregion -> Commands

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PublicOurMenuViewModel" /> class.
        /// </summary>
        public PublicOurMenuViewModel(ICurrencyService currencyService = null)
        {
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();

            SelectedSite = "Restaurant";
            // A null or empty list throws, and CommandExceptionHandler reports the error; any
            // menus after the first are ignored.
            Load = ReactiveCommand.Create<List<ApiMenu>, Unit>(menu =>
            {
                if (menu == null || !menu.Any())
                {
                    throw new Exception("Please, add a new json file in the menu folder, and configure it as Embedded resource");
                }

                categories = menu.FirstOrDefault().menuCategories;
                GenerateCategories();

                return Unit.Default;
            });

            ProductDetail = ReactiveCommand.CreateFromTask(async () =>
            {
                var viewModel = new PublicProductDetailViewModel()
                {
                    Product = Selected,
                };

                await Navigator.Push(viewModel);
            });

            // Once a ProductDetail run emits its result, after the push completes, Selected is
            // cleared, so choosing the same product again is a change that fires the subscription
            // below.
            ProductDetail.Do(x => Selected = null)
                         .Subscribe()
                         .DisposeWith(Disposables);

            // Null values are dropped, including the initial value and the reset above, so only a
            // real choice opens the detail page.
            this.WhenAnyValue(x => x.Selected).Where(x => x != null).Select(x => Unit.Default).InvokeCommand(ProductDetail);

            // WhenAnyValue emits the current value as soon as it subscribes, so ConfigureProducts
            // first runs with null and sets an empty Products. The Catch turns a failed run into
            // an empty sequence, so one bad category doesn't end the subscription and later
            // selections still load.
            var configureProducts = ReactiveCommand.CreateFromTask<MenuCategoryViewModel>(c => ConfigureProducts(c));
            this.WhenAnyValue(x => x.SelectedCategory).ObserveOn(Scheduler)
                .SelectMany(c => configureProducts.Execute(c).Catch(Observable.Empty<Unit>()))
                .Subscribe();

            this.CommandExceptionHandler(configureProducts);
            this.CommandExceptionHandler(Load);
            this.CommandExceptionHandler(ProductDetail);
        }

        #region private Methods

        private void GenerateCategories()
        {
            var menuCategories = categories
                .Select(api => new MenuCategoryViewModel
                {
                    Id = api.menuCategoryId,
                    Description = api.description,
                })
                .ToList();

            Categories = new ObservableCollection<MenuCategoryViewModel>(menuCategories);
            // Setting this fires the SelectedCategory subscription that fills Products; with no
            // categories it is null, and Products is just cleared.
            SelectedCategory = Categories.FirstOrDefault();
        }

        /// <summary>
        /// Assigns a new empty collection before any lookup, so the old products vanish at once,
        /// even for a null category.
        /// </summary>
        private async Task ConfigureProducts(MenuCategoryViewModel selectedCategory)
        {
            var products = new ObservableCollection<MenuProductViewModel>();
            Products = products;
            if (selectedCategory == null)
            {
                return;
            }

            // Each price is formatted as a string by the currency service here, so the product
            // view models hold display text, not numbers.
            var menuProducts = categories.FirstOrDefault(x => x.menuCategoryId.Equals(selectedCategory.Id)).menuProducts
                .Select(api => new MenuProductViewModel
                {
                    CategoryId = selectedCategory.Id,
                    Description = api.description,
                    Id = api.productId,
                    ImageUrl = api.Product.imageUrl,
                    Price = Locator.Current.GetService<ICurrencyService>().Format(api.price),
                })
                .ToList();

            if (!menuProducts.Any())
            {
                return;
            }

            // Products are added one by one, 30 ms apart: five products take about 150 ms to
            // appear. Items go into the local collection assigned at the start, so if a new
            // selection replaces Products meanwhile, this loop keeps filling the replaced
            // collection.
            foreach (var product in menuProducts)
            {
                await Task.Delay(30);
                products.Add(product);
            }
        }

        /// <summary>
        /// Replaces Products with a fixed list of five products in category 85, with prices
        /// formatted by the injected currency service; it does not read the categories field.
        /// </summary>
        private void GenerateProducts()
        {
            Products = new ObservableCollection<MenuProductViewModel>()
            {
                new MenuProductViewModel
                {
                    CategoryId = 85,
                    Description = "Espresso Single",
                    Id = 72078,
                    ImageUrl = "Marble.png",
                    PrepTime = 0,
                    Price = _currencyService.Format(1.4m),
                },

                new MenuProductViewModel
                {
                    CategoryId = 85,
                    Description = "Americano",
                    Id = 72076,
                    ImageUrl = "Marble.png",
                    PrepTime = 0,
                    Price = _currencyService.Format(1.0m),
                },

                new MenuProductViewModel
                {
                    CategoryId = 85,
                    Description = "Hot Chocolate",
                    Id = 72077,
                    ImageUrl = "Marble.png",
                    PrepTime = 0,
                    Price = _currencyService.Format(1.4m),
                },

                new MenuProductViewModel
                {
                    CategoryId = 85,
                    Description = "Latte",
                    Id = 72075,
                    ImageUrl = "Marble.png",
                    PrepTime = 0,
                    Price = _currencyService.Format(2m),
                },

                new MenuProductViewModel
                {
                    CategoryId = 85,
                    Description = "Espresso Double",
                    Id = 72079,
                    ImageUrl = "Marble.png",
                    PrepTime = 0,
                    Price = _currencyService.Format(1.8m),
                },
            };
        }

        #endregion -> private Methods
    }
}
