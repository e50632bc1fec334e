// Stand-in for the phone (the Android device and its Xamarin.Forms platform, not to be had here): installs
// Xamarin.Forms' platform services for this machine, runs the app on a "main thread" of its own, and lets a
// user or a test tap, type and go back. Screen.cs prints what is on screen as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInDevice
{
    /// <summary>The phone's main thread: one thread that runs the actions posted to it, in order.</summary>
    public class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _busy;

        public MainThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>True when nothing is queued or running on the main thread.</summary>
        public bool Idle => _queue.Count == 0 && Volatile.Read(ref _busy) == 0;

        public Action<Exception> Error { get; set; } = e => Console.WriteLine("[error] " + e);

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        public T Run<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _queue.Add(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Run(Action action) => Run(() => { action(); return 0; });

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref _busy, 1);
                try { action(); }
                catch (Exception e) { Error(e); }
                finally { Interlocked.Exchange(ref _busy, 0); }
            }
        }
    }

    /// <summary>Xamarin.Forms' platform services for this machine, playing an Android phone.</summary>
    public class PlatformServices : IPlatformServices
    {
        private readonly MainThread _main;

        public PlatformServices(MainThread main) => _main = main;

        public bool IsInvokeRequired => !_main.IsCurrent;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _main.Post(_ => action(), null);

        public Ticker CreateTicker() => new StandInTicker(_main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
            => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the stand-in device");

        public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(100, 20));
    }

    /// <summary>Animation clock: ticks every 16 ms on the main thread while an animation runs.</summary>
    public class StandInTicker : Ticker
    {
        private readonly MainThread _main;
        private Timer _timer;

        public StandInTicker(MainThread main) => _main = main;

        protected override void EnableTimer()
            => _timer = new Timer(_ => _main.Post(__ => SendSignals(16), null), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    public class StandInDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(411, 731);
        public override double ScalingFactor => 2.625;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

namespace StandInDevice
{
    /// <summary>The phone: starts the app on its main thread, shows the screen, takes taps and typing.</summary>
    public class Phone
    {
        private static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        private readonly Screen _screen = new Screen();
        private readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        private Page _shown;

        public MainThread Main { get; }
        public Application App { get; private set; }

        /// <summary>The popups above the page, topmost last (Rg.Plugins.Popup's stack on the real phone).</summary>
        public Func<IReadOnlyList<Page>> Popups { get; set; } = () => Array.Empty<Page>();

        private Phone(MainThread main) => Main = main;

        /// <summary>Installs the platform, creates the app on the main thread and starts it.</summary>
        public static Phone Start(Func<Application> createApp, Action onMainThread = null)
        {
            var phone = new Phone(new MainThread());
            phone.Main.Run(() =>
            {
                // DependencyService scans the loaded assemblies once; the XAML loader's must be among them.
                typeof(Xamarin.Forms.Xaml.Extensions).Assembly.GetTypes();
                Xamarin.Forms.Device.PlatformServices = new PlatformServices(phone.Main);
                Xamarin.Forms.Device.Info = new StandInDeviceInfo();
                Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                ReactiveUI.RxApp.MainThreadScheduler = new System.Reactive.Concurrency.SynchronizationContextScheduler(phone.Main);
                onMainThread?.Invoke();
                MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, alert) => phone._alerts.Add(alert));
                phone.App = createApp();
                phone.App.SendStart();
                phone.Sync();
            });
            return phone;
        }

        /// <summary>The page a user sees: the top modal page, else the main page, down to the current tab or pushed page.</summary>
        public Page VisiblePage
        {
            get
            {
                var page = App.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
                while (true)
                {
                    switch (page)
                    {
                        case NavigationPage navigation when navigation.CurrentPage != null:
                            page = navigation.CurrentPage;
                            continue;
                        case Shell shell when shell.CurrentPage != null:
                            page = shell.CurrentPage;
                            continue;
                        case TabbedPage tabs when tabs.CurrentPage != null:
                            page = tabs.CurrentPage;
                            continue;
                        case FlyoutPage flyout when flyout.Detail != null:
                            page = flyout.Detail;
                            continue;
                    }
                    return page;
                }
            }
        }

        /// <summary>What the platform does when the visible page changes: the old one disappears, the new one appears.</summary>
        private void Sync()
        {
            for (Element element = VisiblePage; element != null; element = element.Parent)
                if (element is Page shownPage)
                    shownPage.IsPlatformEnabled = true;
            foreach (var popup in Popups())
                popup.IsPlatformEnabled = true;
            var page = VisiblePage;
            if (page == _shown)
                return;
            _shown?.SendDisappearing();
            _shown = page;
            (App.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App.MainPage)?.SendAppearing();
            page?.SendAppearing();
        }

        /// <summary>The screen as text, once the app has settled.</summary>
        public string Show(int settleMilliseconds = 250, int timeoutMilliseconds = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            string last = null;
            var stableSince = DateTime.UtcNow;
            while (true)
            {
                var now = Main.Run(Draw);
                if (now != last || !Main.Idle || WebPage.Loading)
                {
                    last = now;
                    stableSince = DateTime.UtcNow;
                }
                else if ((DateTime.UtcNow - stableSince).TotalMilliseconds >= settleMilliseconds || DateTime.UtcNow > deadline)
                    return now;
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the screen holds the text; returns the screen, or throws with what is shown instead.</summary>
        public string WaitFor(string text, int timeoutMilliseconds = 15000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (true)
            {
                var screen = Main.Run(Draw);
                if (screen.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                    return screen;
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException($"\"{text}\" did not show; the screen is:\n{screen}");
                Thread.Sleep(50);
            }
        }

        private string Draw()
        {
            Sync();
            var text = _screen.Draw(VisiblePage, Popups().LastOrDefault());
            var alert = _alerts.LastOrDefault();
            return alert == null
                ? text
                : text + $"*** {alert.Title} ***\n{alert.Message}\n" + (alert.Accept == null ? "" : $"( {alert.Accept} ) ") + $"( {alert.Cancel} )\n";
        }

        /// <summary>Answers the open alert: its accept button gives true, its cancel button false.</summary>
        private bool AnswerAlert(string target)
        {
            var alert = Main.Run(() => _alerts.LastOrDefault());
            if (alert == null)
                return false;
            bool accept;
            if (alert.Accept != null && string.Equals(alert.Accept, target, StringComparison.OrdinalIgnoreCase))
                accept = true;
            else if (string.Equals(alert.Cancel, target, StringComparison.OrdinalIgnoreCase) || target == null)
                accept = false;
            else
                throw new InvalidOperationException($"An alert is open; tap one of its buttons:\n{Show(0)}");
            Main.Run(() =>
            {
                _alerts.Remove(alert);
                alert.SetResult(accept);
            });
            return true;
        }

        private Screen.Item Find(string target)
        {
            Show(100);
            return _screen.Find(target) ?? throw new InvalidOperationException($"Nothing called \"{target}\" on screen:\n{Show(0)}");
        }

        public void Tap(string target)
        {
            Show(100);
            if (AnswerAlert(target))
                return;
            var item = Find(target);
            Main.Run(() =>
            {
                if (item.Choice != null)
                {
                    ((Picker)item.Element).SelectedIndex = item.Choice.Value;
                    _screen.OpenPicker = null;
                    return;
                }
                if (item.Tap != null)
                {
                    item.Tap.SendTapped((View)item.Element);
                    return;
                }
                if (item.Element is ShellSection tab)
                {
                    ((ShellItem)tab.Parent).CurrentItem = tab;
                    return;
                }
                for (var element = item.Element; element != null && !(element is Page); element = element.Parent)
                {
                    if (element is Button button)
                    {
                        ((IButtonController)button).SendClicked();
                        return;
                    }
                    if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                    {
                        tap.SendTapped(view);
                        return;
                    }
                    if (element is Xamarin.Forms.CheckBox check)
                    {
                        check.IsChecked = !check.IsChecked;
                        return;
                    }
                    if (element is Switch toggle)
                    {
                        toggle.IsToggled = !toggle.IsToggled;
                        return;
                    }
                    if (element == item.List || element == item.ListView)
                        break;
                }
                if (item.List is SelectableItemsView selectable && item.ListItem != null)
                    selectable.SelectedItem = item.ListItem;
                else if (item.ListView != null && item.ListItem != null)
                    item.ListView.NotifyRowTapped(item.ListView.ItemsSource.Cast<object>().ToList().IndexOf(item.ListItem), null);
                else
                    throw new InvalidOperationException($"\"{target}\" cannot be tapped");
            });
        }

        public void Type(string target, string text)
        {
            var item = Find(target);
            Main.Run(() =>
            {
                var input = item.Element as InputView ?? Descendants(item.Element).OfType<InputView>().FirstOrDefault()
                            ?? throw new InvalidOperationException($"\"{target}\" takes no text");
                ((IElementController)input).SetValueFromRenderer(IsFocusedKey, true);
                input.Text = text;
                ((IElementController)input).SetValueFromRenderer(IsFocusedKey, false);
            });
        }

        /// <summary>Presses Go / Done on the keyboard of an entry.</summary>
        public void Submit(string target)
        {
            var item = Find(target);
            Main.Run(() => (item.Element as Entry ?? Descendants(item.Element).OfType<Entry>().First()).SendCompleted());
        }

        /// <summary>The back button: the top popup first, then the page; a page that refuses keeps its place.</summary>
        public void Back()
        {
            Show(100);
            if (AnswerAlert(null))
                return;
            Main.Run(() =>
            {
                if (_screen.OpenPicker != null)
                {
                    _screen.OpenPicker = null;
                    return;
                }
                var popup = Popups().LastOrDefault();
                if (popup != null)
                {
                    popup.SendBackButtonPressed();
                    return;
                }
                var root = App.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
                if (root != null && !root.SendBackButtonPressed() && App.MainPage.Navigation.ModalStack.Count > 0)
                    App.MainPage.Navigation.PopModalAsync();
            });
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                    yield return grandChild;
            }
        }
    }
}
