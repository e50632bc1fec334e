/*
 * Backs a product detail page. When the site service first reports a selected menu product, the
 * page's text fields and option groups are built from it, favourite options are applied to those
 * groups and the total is worked out. Option taps and per-option counts change group state under
 * each group's type rules, and each such change, like each change of the unit quantity after the
 * first, recomputes FinalPrice. The unit quantity is bounded by the maximum that GetMaxItems
 * returns. Adding to the basket first checks minimum counts for multi-quantity groups, then adds
 * one basket entry per unit and invokes Back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Text;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.Exceptions;
using Evvoto.Mobile.Core.ViewModel.Product;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
	using System.Reactive.Disposables;
	using System.Reactive.Linq;
	using System.Threading.Tasks;

	public class ProductDetailViewModel : BaseUserViewModel
	{
		/// <summary>
		/// Provides the selected menu product, the menu categories and the order date, and is the
		/// target of SetSelectedProduct when leaving the page.
		/// </summary>
		private readonly ISiteService _siteService;
		/// <summary>
		/// Provides the maximum item count, the basket product list whose count is mirrored, and
		/// the favourites store.
		/// </summary>
		private readonly IBasketService _basketService;
		/// <summary>
		/// Only DisplayUserFavourites is read from it, to decide whether favourite options are
		/// applied.
		/// </summary>
		private readonly IAppConfig _appConfig;

		[Reactive] public string Image { get; set; }
		[Reactive] public string Name { get; set; }
		[Reactive] public string Description { get; set; }
		[Reactive] public string Calories { get; set; }
		[Reactive] public int Id { get; set; }
		[Reactive] public bool IsFavourited { get; set; }

		/// <summary>
		/// Rebuilt by SetSelectedExecute, with required groups placed before optional ones; every
		/// option command looks its group up here by GroupId.
		/// </summary>
		[Reactive] public List<ProductExtraGrouped> Groups { get; set; }
		
		/// <summary>
		/// Units of the product to add: set to 1 or 0 by SetInitialQuantity, then moved one at a
		/// time by Add and Remove.
		/// </summary>
		[Reactive] public int Quantity { get; set; }
		
		/// <summary>
		/// The unit price plus option prices, multiplied by Quantity.
		/// </summary>
		[Reactive] public decimal FinalPrice { get; set; }
		
		private readonly int SMALL_QUANTITY;
		private readonly int SMALL_MAX_ITEMS;
		
		private readonly bool SHOW_QUANTITY;
		private readonly bool SHOW_MAX_ITEMS;
		[ObservableAsProperty] public int BasketItemsCount { get; }
		[ObservableAsProperty] public int MaxItems { get; }
		[ObservableAsProperty] public bool CanRemoveVisible { get; }
		[ObservableAsProperty] public bool CanAddVisible { get; }
		
		public ReactiveCommand<Unit, int> GetMaxItems { get; }
		public ReactiveCommand<ProductExtraViewModel, Unit> ChangeSelection { get; }
		public ReactiveCommand<ProductExtraViewModel, Unit> AddOptionQuantity { get; }
		public ReactiveCommand<ProductExtraViewModel, Unit> RemoveOptionQuantity { get; }
		public ReactiveCommand<Unit, Unit> AddToFavourite { get; }
		public ReactiveCommand<Unit, Unit> Add { get; }
		public ReactiveCommand<Unit, Unit> Remove { get; }
		public ReactiveCommand<Unit, Unit> AddToBasket { get; }
		
		public ReactiveCommand<ApiMenuProduct, Unit> SetSelected { get; }
		public ReactiveCommand<Unit, Unit> SetFavouritedOptions { get; }
		public ReactiveCommand<Unit, Unit> CalculatePrice { get; }

		public ProductDetailViewModel(ISiteService siteService = null, IBasketService basketService = null, IAppConfig appConfig = null)
		{
			_siteService = siteService ?? Locator.Current.GetService<ISiteService>();
			_basketService = basketService ?? Locator.Current.GetService<IBasketService>();
			_appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();

			// The product chosen on the menu when the page opens fills it; its options and the quantity
			// set the price.
			SetSelected = ReactiveCommand.Create<ApiMenuProduct, Unit>(SetSelectedExecute);
			SetFavouritedOptions = ReactiveCommand.Create(SetFavouritedOptionsExecute);
			CalculatePrice = ReactiveCommand.Create(CalculateFinalPrice);
			// Take(1) means only the first non-null selection fills the page; later changes to
			// SelectedProduct are not followed.
			_siteService.WhenAnyValue(x => x.SelectedProduct).Where(x => x != null).Take(1).InvokeCommand(SetSelected).DisposeWith(Disposables);
			// Both commands run on each SetSelected result, favourites wired first, so the price
			// is computed from groups that already carry favourite selections.
			SetSelected.InvokeCommand(SetFavouritedOptions);
			SetSelected.InvokeCommand(CalculatePrice);

			// The quantity can go from one up to what the basket can still take (the site's items a day).
			GetMaxItems = ReactiveCommand.CreateFromTask(() => _basketService.GetMaxItems());
			GetMaxItems.ToPropertyEx(this, x => x.MaxItems);
			// With a maximum of 0 the quantity becomes 0, which also disables AddToBasket.
			GetMaxItems.Subscribe(SetInitialQuantity);
			_basketService.Products.CountChanged.ToPropertyEx(this, x => x.BasketItemsCount);
			// True once the quantity has reached MaxItems, the same condition under which Add is
			// disabled.
			this.WhenAnyValue(x => x.Quantity, x => x.MaxItems, (quantity, max) => quantity >= max).ToPropertyEx(this, x => x.CanAddVisible);
			// True at a quantity of 1 or below, when Remove is disabled.
			this.WhenAnyValue(x => x.Quantity, quantity => quantity <= 1).ToPropertyEx(this, x => x.CanRemoveVisible);
			Add = ReactiveCommand.Create(AddExecute, this.WhenAnyValue(x => x.Quantity, x => x.MaxItems, (quantity, max) => quantity < max));
			Remove = ReactiveCommand.Create(RemoveExecute, this.WhenAnyValue(x => x.Quantity, quantity => quantity > 1));
			// Skip(1) drops the value WhenAnyValue reports on subscription, so only real quantity
			// changes reprice the page.
			this.WhenAnyValue(x => x.Quantity).Skip(1).Select(_ => Unit.Default).InvokeCommand(CalculatePrice);

			ChangeSelection = ReactiveCommand.Create<ProductExtraViewModel, Unit>(ChangeSelectionExecute);
			AddOptionQuantity = ReactiveCommand.Create<ProductExtraViewModel, Unit>(AddOptionQuantityExecute);
			RemoveOptionQuantity = ReactiveCommand.Create<ProductExtraViewModel, Unit>(RemoveOptionQuantityExecute);
			ChangeSelection.Merge(AddOptionQuantity).Merge(RemoveOptionQuantity).InvokeCommand(CalculatePrice);

			// Added to the basket, the product's page closes.
			AddToBasket = ReactiveCommand.CreateFromTask(AddToBasketExecute, this.WhenAnyValue(x => x.Quantity, quantity => quantity > 0));
			AddToBasket.InvokeCommand(Back);
			AddToFavourite = ReactiveCommand.CreateFromTask(AddToFavouriteExecute);

			CommandExceptionHandler(SetSelected);
			CommandExceptionHandler(GetMaxItems);
			CommandExceptionHandler(ChangeSelection, AddOptionQuantity, RemoveOptionQuantity);
			CommandExceptionHandler(SetFavouritedOptions, CalculatePrice, Add, Remove, AddToBasket, AddToFavourite);
		}
		

	    private void SetFavouritedOptionsExecute()
	    {
		    // Returns without changes when favourites are switched off or this product has no
		    // favourite entry.
		    if (!(_appConfig.DisplayUserFavourites))
		    { return; }

		    if (!(_basketService.Favourites.Items.Select(x => x.productId).Contains(this.Id)))
		    {
			    return;
		    }

		    foreach (var group in Groups)
		    {
			    foreach (var extra in group)
			    {
				    // The same favourite is looked up again for every extra. In a single-choice group
				    // the favourite option replaces the default; elsewhere an option is only switched
				    // on, so preselected defaults stay selected.
				    var favourite = _basketService.Favourites.Items.FirstOrDefault(x => x.productId == this.Id);
				    // Only favourites that stored option ids change anything; each matching option
				    // is selected, and in a single-choice group it also deselects the rest.
				    if (favourite.UserFavouriteProductOptions != null &&
				        favourite.UserFavouriteProductOptions.Any())
				    {
					    foreach (var option in favourite.UserFavouriteProductOptions)
					    {
						    if (extra.Id == option.productOptionId)
						    {
							    if (group.Type == ProductDetailType.RequiredAndUnique)
							    {
								    group.ForEach(o => o.IsSelected = o.Id == extra.Id);
							    }
							    else
							    {
								    extra.IsSelected = true;
							    }
						    }
					    }
				    }
			    }
		    }
	    }
	    
		protected override Task BackExecute()
		{
			// Passes these fixed arguments to the site service before the base navigation runs.
			_siteService.SetSelectedProduct(-1,-1,string.Empty,default(DateTime));
			return base.BackExecute();
		}
		
		/// <summary>
		/// Raises one option's count unless the whole group is already at MaxQuantity. For example,
		/// with a maximum of 3 and counts 2 and 1, the tap is ignored.
		/// </summary>
		private Unit AddOptionQuantityExecute(ProductExtraViewModel extra)
		{
			var group = Groups.FirstOrDefault(x => x.OptionGroupId == extra.GroupId);
			var option = group.FirstOrDefault(x => x.Id == extra.Id);
			var selected = option.Quantity;
			if (group.Sum(x => x.Quantity) >= group.MaxQuantity)
			{
				return Unit.Default;
			}

			option.Quantity++;
			return Unit.Default;
		}
		
		/// <summary>
		/// Lowers one option's count, never below zero; the group minimum is not checked here but
		/// in MinimumAmountOrdered.
		/// </summary>
		private Unit RemoveOptionQuantityExecute(ProductExtraViewModel extra)
		{
			var group = Groups.FirstOrDefault(x => x.OptionGroupId == extra.GroupId);
			var option = group.FirstOrDefault(x => x.Id == extra.Id);
			var selected = option.Quantity;
			if (selected <= 0)
			{
				return Unit.Default;
			}

			option.Quantity--;
			return Unit.Default;
		}
		
		/// <summary>
		/// Applies a tap on an option according to its type. MultipleAvailable options match no
		/// case and are left unchanged.
		/// </summary>
		private Unit ChangeSelectionExecute(ProductExtraViewModel extra)
		{
			var group = Groups.FirstOrDefault(x => x.OptionGroupId == extra.GroupId);
			
			switch (extra.Type)
			{
				case ProductDetailType.RequiredAndUnique:
					// A single-choice option cannot be cleared by tapping it again; tapping
					// another one makes it the only selection.
					if (extra.IsSelected) return Unit.Default;
					group.ForEach(option =>
					{
						option.IsSelected = option.Id == extra.Id;
					});
					
					break;
				
				case ProductDetailType.Required:
					// When the group is full, tapping an unselected option swaps it in by clearing
					// the first other selected option in list order. For example, with a maximum
					// of 2, A and B selected, tapping C leaves B and C selected.
					if (group.MaxQuantity == group.Where(x => x.IsSelected).Count())
					{
						if (extra.IsSelected)
						{
							extra.IsSelected = !extra.IsSelected;
							break;
						}

						extra.IsSelected = true;
						for (var i = 0; i < group.Count; i++)
						{
							if (group[i].IsSelected && group[i].Id != extra.Id)
							{
								group[i].IsSelected = false;
								break;
							}
						}
					}
					else if (extra.IsSelected)
					{
						// A selected option can be cleared only while more than MinQuantity
						// options are selected.
						if (group.MinQuantity == group.Where(x => x.IsSelected).Count())
						{
							return Unit.Default;
						}
						// This branch clears the tapped option.
						for (var i = 0; i < group.Count; i++)
						{
							if (group[i].IsSelected && group[i].Id == extra.Id)
							{
								group[i].IsSelected = false;
								break;
							}
						}

						return Unit.Default;
					}
					else
					{
						extra.IsSelected = true;
					}
					break;

				case ProductDetailType.Optional:
					// A MaxQuantity of zero or less puts no limit on the group, so the option
					// simply toggles.
					if (group.MaxQuantity <= 0)
					{
						extra.IsSelected = !extra.IsSelected;
					}
					else
					{
						// A full optional group behaves like a full required one: tapping a
						// selected option clears it, and tapping an unselected one swaps out the
						// first other selection.
						if (group.MaxQuantity == group.Where(x => x.IsSelected).Count())
						{
							if (extra.IsSelected)
							{
								extra.IsSelected = !extra.IsSelected;
							}
							else
							{
								extra.IsSelected = true;
								for (var i = 0; i < group.Count; i++)
								{
									if (group[i].IsSelected && group[i].Id != extra.Id)
									{
										group[i].IsSelected = false;
										break;
									}
								}
							}
						}
						else
						{
							extra.IsSelected = !extra.IsSelected;
						}
					}
					break;
			}
			return Unit.Default;
		}
		/// <summary>
		/// Copies the menu product into the page and builds one ProductExtraGrouped per option
		/// group, taking the group's settings from its first option.
		/// </summary>
		private Unit SetSelectedExecute(ApiMenuProduct product)
		{
			 Image = product.Product.imageUrl;
			 Name = product.description;
			 Description = product.notes;
			 Id = product.Product.productId;
			 IsFavourited = product.favouriteProductId.HasValue;
			 // For example, calories of 250 are shown as "250 kcal".
			 Calories = $"{product.calories} kcal";
			 var productOptions = product.Product.productOptions;
			 
			 Groups = productOptions.GroupBy(o => o.Option.OptionGroup.optionGroupId).Select(grouping =>
			 {
				 var optionGroup = grouping.FirstOrDefault().Option.OptionGroup;
				 var type = GetDetailType(optionGroup);
				 var options = grouping.Select(option => new ProductExtraViewModel(
					 option.Option.description, option.Option.optionId, option.Option.optionGroupId, option.priceChange, 0)).ToList();
				 options.ForEach(e => { e.Type = GetDetailType(optionGroup); });
				 // Required and single-choice groups start with their first option selected, so a
				 // valid choice exists before any tap.
				 if (type == ProductDetailType.Required ||
				     type == ProductDetailType.RequiredAndUnique)
				 {
					 if (options.Any())
					 {
						 options.FirstOrDefault().IsSelected = true;
					 }
				 }
				 
				 // Passed to the group as its initial value only when minimum and maximum are
				 // equal, otherwise 0.
				 var selected = optionGroup.minimumQuantity == optionGroup.maximumQuantity ? (int) optionGroup.maximumQuantity : 0;
				 return new ProductExtraGrouped
				 (optionGroup.description,
					 type, optionGroup.optionGroupId, options, selected, 
					 (int)optionGroup.maximumQuantity, (int)optionGroup.minimumQuantity) { ProductId = product.productId, ProductPrice = product.price };
			 }).OrderByDescending(g => g.Type == ProductDetailType.RequiredAndUnique || g.Type == ProductDetailType.Required).ToList();
			 return Unit.Default;
		}

		/// <summary>
		/// Sums option prices and adds them to the selected product's price, then multiplies by
		/// Quantity. For example, a base of 5.00 with one selected option at 1.50 and a
		/// multi-quantity option at 0.50 with a count of 2 gives (5.00 + 1.50 + 1.00) × 2 = 15.00.
		/// </summary>
		private Unit CalculateFinalPrice()
		{
			var selection = new List<decimal>();
			Groups.ForEach(extras =>
			{
				extras.ForEach(extra => 
				{
					if (extra.Type == ProductDetailType.MultipleAvailable)
					{
						selection.Add(extra.Price * extra.Quantity);
						return;
					}

					if (extra.IsSelected)
					{
						selection.Add(extra.Price);
					}
				});
			});
			var final = selection.Sum();
			FinalPrice = (_siteService.SelectedProduct.price + final) * Quantity;
			return Unit.Default;
		}

		/// <summary>
		/// For example, a group with minimum 1 and maximum 1 is RequiredAndUnique, with minimum 1
		/// and maximum 3 it is Required, and with minimum 0 it is Optional. allowMultipleQuantities
		/// takes precedence over both bounds.
		/// </summary>
		private ProductDetailType GetDetailType(ApiProductOptionGroup group)
		{
			if (group.allowMultipleQuantities)
			{
				return ProductDetailType.MultipleAvailable;
			}
			if (group.minimumQuantity > 0)
			{
				if (group.maximumQuantity > 1)
				{
					return ProductDetailType.Required;
				}
				return ProductDetailType.RequiredAndUnique;
			}
			return ProductDetailType.Optional;
		}

		/// <summary>
		/// Returns an empty string when every MultipleAvailable group meets its bounds; otherwise
		/// it returns one message per failed check, separated by line breaks.
		/// </summary>
		private String MinimumAmountOrdered()
		{
			var builder = new StringBuilder();

			if (!Groups.Any(x => x.Type == ProductDetailType.MultipleAvailable))
			{
				return string.Empty;
			}
			
			var multipleAvailables = Groups.Where(x => x.Type == ProductDetailType.MultipleAvailable);
			foreach (var availableType in multipleAvailables)
			{
				var optionsWithValues = availableType.ToList();
				var itemTotalQuantity = optionsWithValues.Sum(x => x.Quantity);
				if (itemTotalQuantity < availableType.MinQuantity)
				{
					builder.Append(
						$"Please select a minumum of {availableType.MinQuantity} {availableType.Title} items and a maximum of {availableType.MaxQuantity} {availableType.Title} to proceed");
					if (!IsLast(availableType, multipleAvailables))
					{
						builder.AppendLine();	
					}
					
				}

				if (availableType.MinQuantity == availableType.MaxQuantity && itemTotalQuantity < availableType.MaxQuantity)
				{
					builder.Append(
						$"Please select a minumum of {availableType.MinQuantity} {availableType.Title} items and a maximum of {availableType.MaxQuantity} {availableType.Title} to proceed");
					if (!IsLast(availableType, multipleAvailables))
					{
						builder.AppendLine();	
					}
				}
			}
			
			return builder.ToString();
		}
		
		/// <summary>
		/// Compares by reference with the last element of the filtered sequence, so no line break
		/// follows the last multi-quantity group.
		/// </summary>
		private bool IsLast(ProductExtraGrouped item, IEnumerable<ProductExtraGrouped> items) => ReferenceEquals(item, items.Last());

		/// <summary>
		/// The limits are enforced by the canExecute conditions of Add and Remove, not here.
		/// </summary>
		private Unit AddExecute()
		{
			Quantity++;
			return Unit.Default;
		}
		
		private Unit RemoveExecute()
		{
			Quantity--;
			return Unit.Default;
		}

		private async Task AddToBasketExecute()
		{
			var message = MinimumAmountOrdered();
			if (!string.IsNullOrWhiteSpace(message))
			{
				// A non-empty message aborts the add before anything reaches the basket.
				throw new InsufficientQuantityException(message);
			}
			var price = _siteService.SelectedProduct.price;
			var productId = _siteService.SelectedProduct.productId;
			var productGroupId = _siteService.SelectedProduct.Product.productGroupId;
			var description = _siteService.SelectedProduct.description;
			var menuProductId = _siteService.SelectedProduct.menuProductId;

			var categories = _siteService.Categories.Items.ToList();
			var categoryId = 0;
			var categoryDescription = "";
			// The inner break only stops the current category, so when several categories hold the
			// product, the last one scanned wins; with no match, 0 and an empty description are
			// used.
			foreach (var category in categories)
			{
				foreach (var menuProduct in category.menuProducts)
				{
					if (menuProduct.productId != productId)
					{
						continue;
					}

					categoryId = category.menuCategoryId;
					categoryDescription = category.description;
					break;
				}
			}
			DateTime date = _siteService.OrderDate;
			// Each unit becomes its own basket entry; a quantity of 3 makes three Add calls with
			// the same options.
			for (var i = 0; i < Quantity; i++)
			{
				if (date == DateTime.MinValue)
				{
					_basketService.Add(Groups.ToBasket(price, productId, description, productGroupId, menuProductId, categoryId, categoryDescription, new DateTime()));
				}
				else
				{
					_basketService.Add(Groups.ToBasket(price, productId, description, productGroupId, menuProductId, categoryId, categoryDescription, date));
				}

			}
		}
		
		private async Task<Unit> AddToFavouriteExecute()
		{
			// Acts as a toggle: an existing favourite is removed and no alert is shown.
			if (_basketService.IsInFavourites(Id))
			{
				await _basketService.RemoveFavourite(Id);

				return Unit.Default;
			}

			var selectedProductOptions = new List<int>();
			Groups.ForEach(extras =>
			{
				extras.ForEach(delegate (ProductExtraViewModel extra)
				{
					// A multi-quantity option's id is repeated once per unit, so a count of 2 for
					// option 7 stores 7 twice; other options are stored once if selected.
					if (extra.Type == ProductDetailType.MultipleAvailable)
					{
						for (var i = 0; i < extra.Quantity; i++)
						{
							selectedProductOptions.Add(extra.Id);
						}

						return;
					}

					if (extra.IsSelected)
					{
						selectedProductOptions.Add(extra.Id);
					}
				});
			});
			await _basketService.AddFavourite(Id, selectedProductOptions);

			await UserInteraction.Handle(new InteractionConfiguration()
			{
				InteractionType = InteractionType.Alert,
				Title = "Added",
				Cancel = "Ok",
				Message = "Successfully added to your favourites list!"
			});

			return Unit.Default;
		}

		/// <summary>
		/// Receives each result of GetMaxItems and resets the quantity to 1 if any item can be
		/// added, otherwise to 0.
		/// </summary>
		private void SetInitialQuantity(int maxItems)
		{
			if (maxItems > 0)
			{
				Quantity = 1;
			}
			else
			{
				Quantity = 0;
			}
		}
	}
}
