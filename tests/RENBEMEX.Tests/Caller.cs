using System;
using System.Linq;
using System.Reactive;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Input;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Splat;
using StandInDevice;
using Xamarin.Forms;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// A caller app's page for a view model this app shows no screen for: the library's BaseView (its dialogs,
    /// going back), titled by the view model's name; lists of the view model's collections (each item by one of
    /// its texts, a tap selecting it), and the command it runs as it shows.
    /// </summary>
    public class CallerPage<TViewModel> : BaseView<TViewModel> where TViewModel : BaseViewModel
    {
        public CallerPage() => Title = typeof(TViewModel).Name;

        public CallerPage(string onShow, params (string items, string selected, string text)[] lists) : this()
        {
            var layout = new StackLayout();
            foreach (var (items, selected, text) in lists)
            {
                var list = new CollectionView
                {
                    SelectionMode = SelectionMode.Single,
                    ItemTemplate = new DataTemplate(() =>
                    {
                        var label = new Label();
                        label.SetBinding(Label.TextProperty, text);
                        return label;
                    })
                };
                list.SetBinding(ItemsView.ItemsSourceProperty, items);
                if (selected != null)
                    list.SetBinding(SelectableItemsView.SelectedItemProperty, selected, BindingMode.TwoWay);
                layout.Children.Add(list);
            }
            Content = layout;
            this.WhenActivated(d => (onShow == null ? null : typeof(TViewModel).GetProperty(onShow)?.GetValue(ViewModel) as ICommand)?.Execute(Unit.Default));
        }

        /// <summary>Makes such a page the one the app's navigation shows for the view model.</summary>
        public static void Register(Phone phone, string onShow = null, params (string, string, string)[] lists)
            => phone.Main.Run(() => Locator.CurrentMutable.Register(() => new CallerPage<TViewModel>(onShow, lists), typeof(IViewFor<TViewModel>)));
    }

    /// <summary>Steps of the jobs in the running app, as a user or a caller app takes them.</summary>
    internal static class Caller
    {
        /// <summary>The view model of the page on top, once it is one of that type and not the one left.</summary>
        public static T Shown<T>(Phone phone, T left = null) where T : class
        {
            T shown = null;
            Until(() => (shown = phone.Main.Run(() => phone.VisiblePage.BindingContext) as T) != null && shown != left, typeof(T).Name);
            return shown;
        }

        public static void Until(Func<bool> done, string what)
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < deadline, what + " did not come");
                Thread.Sleep(50);
            }
        }

        /// <summary>Runs a command on the main thread, as a tap on its button does; returns at once.</summary>
        public static void Run<TIn, TOut>(Phone phone, ReactiveCommand<TIn, TOut> command, TIn input = default)
            => phone.Main.Run(() => command.Execute(input).Subscribe(_ => { }, _ => { }));

        public static void Push<TViewModel>(Phone phone, bool modal = false) where TViewModel : IViewModel
            => phone.Main.Run(() => Locator.Current.GetService<INavigationLocalConfiguration>().Push<TViewModel>(modal));

        /// <summary>The order stepper's choices: a location, one of its sites (a lone site is taken by itself), a VAT type.</summary>
        public static void Step(Phone phone, string location, string site, string vatType)
        {
            phone.WaitFor("--- OrderStepper");
            phone.WaitFor(location);
            phone.Tap(location);
            if (site != null)
            {
                phone.WaitFor(site);
                phone.Tap(site);
            }
            phone.WaitFor(vatType);
            phone.Tap(vatType);
        }

        /// <summary>The app's menu tab at the site chosen, before a collection time is.</summary>
        public static string ChooseSite(Phone phone, string location, string site, string vatType = "Take away")
        {
            phone.Tap("Menu");
            Step(phone, location, site, vatType);
            return phone.WaitFor("Select your preferred time");
        }

        /// <summary>The app's menu tab at the day's last collection time.</summary>
        public static void OpenMenu(Phone phone, string location, string site, string vatType = "Take away")
        {
            var screen = ChooseSite(phone, location, site, vatType);
            phone.Tap(Regex.Matches(screen, @"^\s*(\d\d:\d\d)\s*$", RegexOptions.Multiline).Last().Groups[1].Value);
            phone.WaitFor("kcal");
        }

        /// <summary>One of the product, from the menu's category, into the basket; the basket shown.</summary>
        public static void AddToBasket(Phone phone, string category, string product)
        {
            phone.Tap(category);
            phone.WaitFor(product);
            phone.Tap(product);
            phone.WaitFor("Add 1 to basket");
            phone.Tap("Add 1 to basket");
            phone.WaitFor("View basket");
            phone.Tap("TapViewBasket");
            phone.WaitFor("pts");
        }
    }
}
