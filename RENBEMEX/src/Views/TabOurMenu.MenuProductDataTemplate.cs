/*
 * Builds the visual tree for one menu product cell of TabOurMenu. The tree is a Grid holding a
 * rounded image frame, with a translucent panel on top that carries a badge and description,
 * calories and price labels bound to a MenuProductViewModel. LoadDataTemplate creates every
 * element through Track, which tags it with a markup source position, then configures and nests
 * the elements and returns the root Grid. Static resources, size extensions and named font sizes
 * get their values from service providers made by CreateServiceProvider. Each provider joins the
 * element's own ancestor chain with the outer parentValues, so lookups can climb past the
 * template. Bindings use the static getter, setter and source methods to read and watch the view
 * model.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using Xamarin.Forms.Xaml.Internals;
using DisplayPercentageExtension = global::Evvoto.Mobile.Core.XamarinForms.DisplayPercentageExtension;
using MenuProductViewModel = global::Evvoto.Mobile.Core.ViewModel.MenuProductViewModel;

namespace RENBEMEX.Views
{
	public partial class TabOurMenu : global::Evvoto.Mobile.Core.XamarinForms.Views.BaseView<global::Evvoto.Mobile.Core.ViewModel.TabOurMenuPreferredTimeMultiSelectorViewModel>
	{
		private sealed partial class MenuProductDataTemplate
		{
			/// <summary>
			/// Outer ancestors appended after the explicit parents in every service provider, so
			/// resource lookups search them once the template's own chain is exhausted. It must be
			/// set before LoadDataTemplate runs, because CreateServiceProvider reads its Length to
			/// size the combined array.
			/// </summary>
			internal object[] parentValues;

			internal TabOurMenu root;

			/// <summary>
			/// Getter for a TypedBinding: the true in the tuple reports that the value was read, so
			/// the binding uses it rather than a fallback.
			/// </summary>
			static (string, bool) GetImageUrl(MenuProductViewModel source) => (source.ImageUrl, true);

			/// <summary>
			/// Lets the binding write back into ImageUrl; whether it is ever called depends on the
			/// binding's mode.
			/// </summary>
			static void SetImageUrl(MenuProductViewModel source, string value) => source.ImageUrl = value;

			/// <summary>
			/// Source handler: returns the object whose PropertyChanged the binding watches. It is
			/// paired with "ImageUrl" in the handlers array, so a change to that property refreshes
			/// the image.
			/// </summary>
			static object GetImageUrlSource(MenuProductViewModel source) => source;

			/// <summary>
			/// View gets no setter; null is passed where its binding is built, so that binding can
			/// only read.
			/// </summary>
			static (string, bool) GetView(MenuProductViewModel source) => (source.View, true);

			static object GetViewSource(MenuProductViewModel source) => source;

			static (string, bool) GetDescription(MenuProductViewModel source) => (source.Description, true);

			static void SetDescription(MenuProductViewModel source, string value) => source.Description = value;

			static object GetDescriptionSource(MenuProductViewModel source) => source;

			static (string, bool) GetCalories(MenuProductViewModel source) => (source.Calories, true);

			static void SetCalories(MenuProductViewModel source, string value) => source.Calories = value;

			static object GetCaloriesSource(MenuProductViewModel source) => source;

			static (string, bool) GetPrice(MenuProductViewModel source) => (source.Price, true);

			static void SetPrice(MenuProductViewModel source, string value) => source.Price = value;

			static object GetPriceSource(MenuProductViewModel source) => source;

			/// <summary>
			/// Each call builds a new, independent element tree and returns its root Grid typed as
			/// object. Nothing is cached between calls, so every cell gets its own instances.
			/// </summary>
			internal object LoadDataTemplate()
			{
				// All elements are created up front so each gets a source position before any
				// property is set. Creation order does not shape the tree; the Add calls below do.
				var __normalState = Track(new VisualState(), 203, 46);
				var __whiteResource = Track(new StaticResourceExtension(), 206, 88);
				var __backgroundSetter = Track(new Setter(), 206, 54);
				var __selectedState = Track(new VisualState(), 204, 46);
				var __commonStates = Track(new VisualStateGroup(), 202, 42);
				var __stateGroups = Track(new VisualStateGroupList(), 201, 38);
				var __stateGroupsSetter = Track(new Setter(), 200, 34);
				var __itemStyle = Track(new Style(typeof(Grid)), 199, 30);
				var __itemHeight = Track(new DisplayPercentageExtension(), 215, 30);
				var __imageUrlBinding = Track(new BindingExtension(), 128, 56);
				var __productImage = Track(new Image(), 128, 30);
				var __imageFrame = Track(new Frame(), 124, 26);
				var __overlayWidth = Track(new DisplayPercentageExtension(), 192, 34);
				var __overlayHeight = Track(new DisplayPercentageExtension(), 195, 34);
				var __overlayBox = Track(new BoxView(), 134, 30);
				var __badgeWidth = Track(new DisplayPercentageExtension(), 160, 38);
				var __badgeHeight = Track(new DisplayPercentageExtension(), 163, 38);
				var __badgeOffset = Track(new DisplayPercentageExtension(), 166, 38);
				var __accentResource = Track(new StaticResourceExtension(), 139, 42);
				var __iosRadius = Track(new DisplayPercentageExtension(), 143, 50);
				var __iosPlatform = Track(new On(), 142, 46);
				var __androidRadius = Track(new DisplayPercentageExtension(), 146, 50);
				var __androidPlatform = Track(new On(), 145, 46);
				var __badgeCornerRadius = Track(new OnPlatform<CornerRadius>(), 141, 42);
				var __badgeBox = Track(new BoxView(), 139, 34);
				var __boldResource = Track(new StaticResourceExtension(), 153, 37);
				var __viewBinding = Track(new BindingExtension(), 156, 37);
				var __viewLabel = Track(new Label(), 151, 34);
				var __badgeGrid = Track(new Grid(), 138, 30);
				var __descriptionFont = Track(new StaticResourceExtension(), 175, 37);
				var __descriptionBinding = Track(new BindingExtension(), 176, 37);
				var __descriptionColor = Track(new StaticResourceExtension(), 177, 37);
				var __descriptionLabel = Track(new Label(), 173, 34);
				var __caloriesFont = Track(new StaticResourceExtension(), 180, 37);
				var __caloriesBinding = Track(new BindingExtension(), 182, 37);
				var __caloriesColor = Track(new StaticResourceExtension(), 183, 37);
				var __caloriesLabel = Track(new Label(), 178, 34);
				var __priceFont = Track(new StaticResourceExtension(), 186, 37);
				var __priceBinding = Track(new BindingExtension(), 188, 37);
				var __priceColor = Track(new StaticResourceExtension(), 189, 37);
				var __priceLabel = Track(new Label(), 184, 34);
				var __detailsLayout = Track(new FlexLayout(), 169, 30);
				var __overlayGrid = Track(new Grid(), 130, 26);
				var __root = Track(new Grid(), 123, 22);

				// The root gets its own name scope, so names resolved inside one cell stay
				// separate from other cells.
				var rootNameScope = new NameScope();
				NameScope.SetNameScope(__root, rootNameScope);
				// A separate scope holding the visual state names; it is used only when resolving
				// the White resource for the Selected setter.
				var stateNameScope = new NameScope();
				((INameScope)stateNameScope).RegisterName("CommonStates", __commonStates);
				((INameScope)stateNameScope).RegisterName("Normal", __normalState);
				((INameScope)stateNameScope).RegisterName("Selected", __selectedState);

				// Thickness(left, top, right, bottom): 12 on three sides and no bottom padding.
				__root.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new Thickness(12d, 12d, 12d, 0d));
				__stateGroupsSetter.Property = VisualStateManager.VisualStateGroupsProperty;
				__commonStates.Name = "CommonStates";
				__normalState.Name = "Normal";
				// Normal has no setters, so leaving Selected drops the White background and the
				// Grid returns to its unstyled color.
				__commonStates.States.Add(__normalState);
				__selectedState.Name = "Selected";
				__backgroundSetter.Property = VisualElement.BackgroundColorProperty;
				__whiteResource.Key = "White";
				// Resolving "White" walks the parents from the setter through the state, group,
				// style and root, then parentValues. If the key is not found,
				// StaticResourceExtension throws while the template loads.
				__backgroundSetter.Value = __whiteResource.ProvideValue(CreateServiceProvider(typeof(Setter).GetRuntimeProperty("Value"), stateNameScope, 206, 88, __backgroundSetter, __selectedState, __commonStates, __stateGroups, __stateGroupsSetter, __itemStyle, __root));
				__selectedState.Setters.Add(__backgroundSetter);
				__commonStates.States.Add(__selectedState);
				__stateGroups.Add(__commonStates);
				__stateGroupsSetter.Value = __stateGroups;
				__itemStyle.Setters.Add(__stateGroupsSetter);
				// The style is applied only after its state group list is complete.
				__root.SetValue(VisualElement.StyleProperty, __itemStyle);
				__itemHeight.WidthPercentage = 0.47;
				// HeightRequest is whatever the extension provides for WidthPercentage 0.47. The
				// same extension type sizes the overlay and badge below, so their proportions stay
				// tied to one input.
				__root.SetValue(VisualElement.HeightRequestProperty, ((IMarkupExtension<double>)__itemHeight).ProvideValue(CreateServiceProvider(VisualElement.HeightRequestProperty, rootNameScope, 215, 30, __root)));

				// Zero padding puts the image right against the frame's 12-unit rounded edge.
				__imageFrame.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new Thickness(0d));
				__imageFrame.SetValue(Frame.CornerRadiusProperty, 12f);
				__imageFrame.SetValue(Frame.HasShadowProperty, false);
				__productImage.SetValue(Image.AspectProperty, Aspect.AspectFill);
				__imageUrlBinding.Path = "ImageUrl";
				__imageUrlBinding.TypedBinding = new TypedBinding<MenuProductViewModel, string>(GetImageUrl, SetImageUrl, new[] { new Tuple<Func<MenuProductViewModel, object>, string>(GetImageUrlSource, "ImageUrl") });
				// ProvideValue(null) is enough because TypedBinding is already set, so the
				// extension needs no service provider to resolve the path.
				__productImage.SetBinding(Image.SourceProperty, ((IMarkupExtension<BindingBase>)__imageUrlBinding).ProvideValue(null));
				__imageFrame.SetValue(ContentView.ContentProperty, __productImage);
				// The frame is the first child. Later children in the same Grid cell, such as the
				// overlay, draw on top of it.
				__root.Children.Add(__imageFrame);

				// Thickness(12, 16) means 12 left and right and 16 top and bottom. With End and
				// Start alignment the overlay sits in the top-right corner.
				__overlayGrid.SetValue(View.MarginProperty, new Thickness(12d, 16d));
				__overlayGrid.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
				__overlayGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
				__overlayWidth.WidthPercentage = 0.47;
				__overlayGrid.SetValue(VisualElement.WidthRequestProperty, ((IMarkupExtension<double>)__overlayWidth).ProvideValue(CreateServiceProvider(VisualElement.WidthRequestProperty, rootNameScope, 192, 34, __overlayGrid, __root)));
				// Height uses 0.3 against the width's 0.47, giving a panel wider than it is tall.
				__overlayHeight.WidthPercentage = 0.3;
				__overlayGrid.SetValue(VisualElement.HeightRequestProperty, ((IMarkupExtension<double>)__overlayHeight).ProvideValue(CreateServiceProvider(VisualElement.HeightRequestProperty, rootNameScope, 195, 34, __overlayGrid, __root)));
				__overlayBox.SetValue(BoxView.CornerRadiusProperty, new CornerRadiusTypeConverter().ConvertFromInvariantString("12"));
				// A white box at 0.75 opacity lets the image show faintly behind the text.
				__overlayBox.SetValue(VisualElement.OpacityProperty, 0.75);
				__overlayBox.SetValue(BoxView.ColorProperty, Color.White);
				__overlayGrid.Children.Add(__overlayBox);

				// The badge aligns to the overlay's bottom-right corner before the translation
				// below moves it.
				__badgeGrid.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
				__badgeGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
				__badgeWidth.WidthPercentage = 0.22;
				__badgeGrid.SetValue(VisualElement.WidthRequestProperty, ((IMarkupExtension<double>)__badgeWidth).ProvideValue(CreateServiceProvider(VisualElement.WidthRequestProperty, rootNameScope, 160, 38, __badgeGrid, __overlayGrid, __root)));
				__badgeHeight.WidthPercentage = 0.09;
				__badgeGrid.SetValue(VisualElement.HeightRequestProperty, ((IMarkupExtension<double>)__badgeHeight).ProvideValue(CreateServiceProvider(VisualElement.HeightRequestProperty, rootNameScope, 163, 38, __badgeGrid, __overlayGrid, __root)));
				__badgeOffset.WidthPercentage = 0.042;
				// TranslationY shifts only where the badge is drawn, not its layout slot, so the
				// overlay's size is unaffected.
				__badgeGrid.SetValue(VisualElement.TranslationYProperty, ((IMarkupExtension<double>)__badgeOffset).ProvideValue(CreateServiceProvider(VisualElement.TranslationYProperty, rootNameScope, 166, 38, __badgeGrid, __overlayGrid, __root)));
				__accentResource.Key = "Accent";
				// The Accent lookup starts from the badge box as the innermost parent.
				__badgeBox.Color = (Color)__accentResource.ProvideValue(CreateServiceProvider(BoxView.ColorProperty, rootNameScope, 139, 42, __badgeBox, __badgeGrid, __overlayGrid, __root));
				// The corner radius differs by platform: WidthPercentage 0.045 on iOS and 0.09 on
				// Android. Any other platform gets the OnPlatform Default, which is not set here.
				__iosPlatform.Platform = new List<string>(1) { "iOS" };
				__iosRadius.WidthPercentage = 0.045;
				__iosPlatform.Value = ((IMarkupExtension<double>)__iosRadius).ProvideValue(CreateServiceProvider(null, rootNameScope, 143, 50, __iosPlatform, __badgeCornerRadius, __badgeBox, __badgeGrid, __overlayGrid, __root));
				__badgeCornerRadius.Platforms.Add(__iosPlatform);
				__androidPlatform.Platform = new List<string>(1) { "Android" };
				__androidRadius.WidthPercentage = 0.09;
				__androidPlatform.Value = ((IMarkupExtension<double>)__androidRadius).ProvideValue(CreateServiceProvider(null, rootNameScope, 146, 50, __androidPlatform, __badgeCornerRadius, __badgeBox, __badgeGrid, __overlayGrid, __root));
				__badgeCornerRadius.Platforms.Add(__androidPlatform);
				// The cast picks the entry matching the running platform.
				__badgeBox.SetValue(BoxView.CornerRadiusProperty, (CornerRadius)__badgeCornerRadius);
				__badgeGrid.Children.Add(__badgeBox);

				__viewLabel.SetValue(Label.CharacterSpacingProperty, 1.1);
				__boldResource.Key = "Bold";
				__viewLabel.FontFamily = (string)__boldResource.ProvideValue(CreateServiceProvider(Label.FontFamilyProperty, rootNameScope, 153, 37, __viewLabel, __badgeGrid, __overlayGrid, __root));
				// "Medium" is a named size, so the converter needs the service provider to know it
				// targets a Label's FontSize.
				__viewLabel.SetValue(Label.FontSizeProperty, ((IExtendedTypeConverter)new FontSizeConverter()).ConvertFromInvariantString("Medium", CreateServiceProvider(Label.FontSizeProperty, rootNameScope, 154, 37, __viewLabel, __badgeGrid, __overlayGrid, __root)));
				__viewLabel.SetValue(Label.HorizontalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
				__viewBinding.Path = "View";
				// Read-only binding, because no setter is passed for View.
				__viewBinding.TypedBinding = new TypedBinding<MenuProductViewModel, string>(GetView, null, new[] { new Tuple<Func<MenuProductViewModel, object>, string>(GetViewSource, "View") });
				__viewLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)__viewBinding).ProvideValue(null));
				__viewLabel.SetValue(Label.TextColorProperty, Color.White);
				__viewLabel.SetValue(Label.VerticalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
				// The label is added after the accent box, so its white text draws over it.
				__badgeGrid.Children.Add(__viewLabel);
				__overlayGrid.Children.Add(__badgeGrid);

				__detailsLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new Thickness(12d, 0d));
				// Column direction with SpaceEvenly stacks the three labels vertically with equal
				// gaps around them.
				__detailsLayout.SetValue(FlexLayout.DirectionProperty, new FlexDirectionTypeConverter().ConvertFromInvariantString("Column"));
				__detailsLayout.SetValue(FlexLayout.JustifyContentProperty, new FlexJustifyTypeConverter().ConvertFromInvariantString("SpaceEvenly"));

				__descriptionLabel.SetValue(Label.CharacterSpacingProperty, 1.15);
				__descriptionFont.Key = "SemiBold";
				__descriptionLabel.FontFamily = (string)__descriptionFont.ProvideValue(CreateServiceProvider(Label.FontFamilyProperty, rootNameScope, 175, 37, __descriptionLabel, __detailsLayout, __overlayGrid, __root));
				__descriptionBinding.Path = "Description";
				__descriptionBinding.TypedBinding = new TypedBinding<MenuProductViewModel, string>(GetDescription, SetDescription, new[] { new Tuple<Func<MenuProductViewModel, object>, string>(GetDescriptionSource, "Description") });
				__descriptionLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)__descriptionBinding).ProvideValue(null));
				__descriptionColor.Key = "Black";
				__descriptionLabel.TextColor = (Color)__descriptionColor.ProvideValue(CreateServiceProvider(Label.TextColorProperty, rootNameScope, 177, 37, __descriptionLabel, __detailsLayout, __overlayGrid, __root));
				__detailsLayout.Children.Add(__descriptionLabel);

				__caloriesLabel.SetValue(Label.CharacterSpacingProperty, 1.15);
				__caloriesFont.Key = "SemiBold";
				__caloriesLabel.FontFamily = (string)__caloriesFont.ProvideValue(CreateServiceProvider(Label.FontFamilyProperty, rootNameScope, 180, 37, __caloriesLabel, __detailsLayout, __overlayGrid, __root));
				// "12" is a numeric point size, unlike the named "Medium" used by the other
				// labels.
				__caloriesLabel.SetValue(Label.FontSizeProperty, ((IExtendedTypeConverter)new FontSizeConverter()).ConvertFromInvariantString("12", CreateServiceProvider(Label.FontSizeProperty, rootNameScope, 181, 37, __caloriesLabel, __detailsLayout, __overlayGrid, __root)));
				__caloriesBinding.Path = "Calories";
				__caloriesBinding.TypedBinding = new TypedBinding<MenuProductViewModel, string>(GetCalories, SetCalories, new[] { new Tuple<Func<MenuProductViewModel, object>, string>(GetCaloriesSource, "Calories") });
				__caloriesLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)__caloriesBinding).ProvideValue(null));
				__caloriesColor.Key = "Black";
				__caloriesLabel.TextColor = (Color)__caloriesColor.ProvideValue(CreateServiceProvider(Label.TextColorProperty, rootNameScope, 183, 37, __caloriesLabel, __detailsLayout, __overlayGrid, __root));
				__detailsLayout.Children.Add(__caloriesLabel);

				__priceLabel.SetValue(Label.CharacterSpacingProperty, 1.15);
				__priceFont.Key = "SemiBold";
				__priceLabel.FontFamily = (string)__priceFont.ProvideValue(CreateServiceProvider(Label.FontFamilyProperty, rootNameScope, 186, 37, __priceLabel, __detailsLayout, __overlayGrid, __root));
				__priceLabel.SetValue(Label.FontSizeProperty, ((IExtendedTypeConverter)new FontSizeConverter()).ConvertFromInvariantString("Medium", CreateServiceProvider(Label.FontSizeProperty, rootNameScope, 187, 37, __priceLabel, __detailsLayout, __overlayGrid, __root)));
				__priceBinding.Path = "Price";
				__priceBinding.TypedBinding = new TypedBinding<MenuProductViewModel, string>(GetPrice, SetPrice, new[] { new Tuple<Func<MenuProductViewModel, object>, string>(GetPriceSource, "Price") });
				__priceLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)__priceBinding).ProvideValue(null));
				__priceColor.Key = "Black";
				__priceLabel.TextColor = (Color)__priceColor.ProvideValue(CreateServiceProvider(Label.TextColorProperty, rootNameScope, 189, 37, __priceLabel, __detailsLayout, __overlayGrid, __root));
				__detailsLayout.Children.Add(__priceLabel);

				// The details layout is added after the badge grid; both share the overlay's
				// single cell, so the details draw above the badge.
				__overlayGrid.Children.Add(__detailsLayout);
				__root.Children.Add(__overlayGrid);
				return __root;
			}

			/// <summary>
			/// Registers the element's line and column under the given resource URI with
			/// VisualDiagnostics. It returns the same instance, so it can wrap each constructor
			/// call inline.
			/// </summary>
			static T Track<T>(T element, int lineNumber, int linePosition)
			{
				VisualDiagnostics.RegisterSourceInfo(element, new Uri("Views/Tabs/TabOurMenu.xaml;assembly=RENBEMEX", UriKind.RelativeOrAbsolute), lineNumber, linePosition);
				return element;
			}

			/// <summary>
			/// Builds a fresh provider for one value. Example: parents (label, detailsLayout,
			/// overlayGrid, root) with a two-item parentValues give a six-item chain, label first
			/// and outer values last.
			/// </summary>
			XamlServiceProvider CreateServiceProvider(object targetProperty, INameScope nameScope, int lineNumber, int linePosition, params object[] parents)
			{
				var objectAndParents = new object[parents.Length + parentValues.Length];
				Array.Copy(parents, 0, objectAndParents, 0, parents.Length);
				Array.Copy(parentValues, 0, objectAndParents, parents.Length, parentValues.Length);
				// One object serves both IProvideValueTarget and IReferenceProvider, exposing the
				// target property, the parent chain and the name scope.
				var valueTargetProvider = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
				var serviceProvider = new XamlServiceProvider();
				serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
				serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
				// The prefix map lets type names resolve when an extension or converter asks for a
				// type. Unqualified names fall to the first entry.
				var namespaceResolver = new XmlNamespaceResolver();
				namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
				namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
				namespaceResolver.Add("behaviors", "clr-namespace:Evvoto.Mobile.Core.XamarinForms.Behaviors;assembly=Evvoto.Mobile.Core.XamarinForms");
				namespaceResolver.Add("controls", "clr-namespace:Evvoto.Mobile.Core.XamarinForms.Controls;assembly=Evvoto.Mobile.Core.XamarinForms");
				namespaceResolver.Add("core", "clr-namespace:Evvoto.Mobile.Core;assembly=Evvoto.Mobile.Core");
				namespaceResolver.Add("d", "http://xamarin.com/schemas/2014/forms/design");
				namespaceResolver.Add("extensions", "clr-namespace:Evvoto.Mobile.Core.XamarinForms;assembly=Evvoto.Mobile.Core.XamarinForms");
				namespaceResolver.Add("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
				namespaceResolver.Add("views", "clr-namespace:Evvoto.Mobile.Core.XamarinForms.Views;assembly=Evvoto.Mobile.Core.XamarinForms");
				namespaceResolver.Add("vm", "clr-namespace:Evvoto.Mobile.Core.ViewModel;assembly=Evvoto.Mobile.Core.ViewModel");
				// Types are resolved against the assembly that contains this template class.
				serviceProvider.Add(typeof(IXamlTypeResolver), new XamlTypeResolver(namespaceResolver, typeof(MenuProductDataTemplate).GetTypeInfo().Assembly));
				// The line info lets errors raised by extensions or converters point at the markup
				// position.
				serviceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(lineNumber, linePosition)));
				return serviceProvider;
			}
		}
	}
}
