/*
 * Acts as the base for reactive view models: it resolves navigation, connectivity, reporting and
 * config services, keeps the global I18N locale in step with SelectedLanguage, and exposes back,
 * home, recovery and placeholder commands. Subclasses pass their commands to
 * CommandExceptionHandler. Each exception a command throws then runs through an ordered chain of
 * type tests. Depending on the type, the chain shows a dialog through UserInteraction (mostly
 * built by SetDialog), navigates, or sends a report through AppCenter. Subscriptions go into
 * Disposables, and Dispose releases them together.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel.Exceptions;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class BaseViewModel : ReactiveObject, IDisposable
    {
        protected INavigationLocalConfiguration Navigator { get; }
        protected IConnectivityService Connectivity { get; }
        protected IAppCenterService AppCenter { get; }
        protected IAppConfig AppConfig { get; }
        /// <summary>
        /// Holds the connectivity subscriptions and every subscription added by
        /// CommandExceptionHandler, so one Dispose call releases them all.
        /// </summary>
        protected readonly CompositeDisposable Disposables;
        /// <summary>
        /// Views register handlers here. The bool they return is read as the user's answer, for
        /// example true leads from login to sign-up when the user is not found.
        /// </summary>
        public readonly Interaction<InteractionConfiguration, bool> UserInteraction;
        protected readonly IScheduler Scheduler;

        [Reactive]
        public PortableLanguage SelectedLanguage { get; set; }

        [Reactive]
        public I18N Strings { get; set; }

        /// <summary>
        /// Backed by ToPropertyEx over Connectivity.HasInternet in the constructor, so it tracks
        /// the service's latest value.
        /// </summary>
        [ObservableAsProperty]
        protected bool HasInternet { get; }

        public ReactiveCommand<Unit, Unit> Back { get; }
        public ReactiveCommand<Unit, Unit> GoToHome { get; }
        public ReactiveCommand<Unit, Unit> Recovered { get; }
        public ReactiveCommand<Unit, Unit> NonImplemented { get; }

        /// <summary>
        /// Each null argument falls back to the Splat locator and the scheduler falls back to the
        /// main-thread scheduler. Connectivity has to end up non-null because the constructor
        /// subscribes to it.
        /// </summary>
        protected BaseViewModel(INavigationLocalConfiguration navigator = null,
            IConnectivityService connectivityService = null,
            IAppCenterService appCenter = null,
            IAppConfig appConfig = null,
            IScheduler scheduler = null)
        {
            Disposables = new CompositeDisposable();

            Navigator = navigator ?? Locator.Current.GetService<INavigationLocalConfiguration>();
            Connectivity = connectivityService ?? Locator.Current.GetService<IConnectivityService>();
            AppCenter = appCenter ?? Locator.Current.GetService<IAppCenterService>();
            AppConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            Scheduler = scheduler ?? RxApp.MainThreadScheduler;
            
            // Set before the language subscription because its filter compares against
            // Strings.Locale.
            Strings = I18N.Current;

            // WhenAnyValue emits the current value first, which is null at this point, so the
            // filter drops it. Later, only a language whose locale differs from the current one
            // changes the global I18N locale.
            this.WhenAnyValue(x => x.SelectedLanguage)
            .Where(x => x != null && !x.Locale.Equals(Strings.Locale))
            .Do(x =>
            {
                I18N.Current.Locale = x.Locale;
            })
            .Subscribe();

            // Handlers are invoked on the main-thread scheduler whatever scheduler was passed to
            // the constructor.
            UserInteraction = new Interaction<InteractionConfiguration, bool>(RxApp.MainThreadScheduler);
            // These commands delegate to virtual methods so subclasses can replace the behaviour
            // while keeping the command objects.
            Back = ReactiveCommand.CreateFromTask(BackExecute);
            Recovered = ReactiveCommand.CreateFromTask(RecoveredExecute);
            GoToHome = ReactiveCommand.CreateFromTask(GoToHomeExecute);

            NonImplemented = ReactiveCommand.CreateFromTask(async () =>
            {
                var interactionConfig = new InteractionConfiguration { InteractionType = InteractionType.Alert, Title = "", Message = "Coming soon!", Ok = "Ok" };

                await UserInteraction.Handle(interactionConfig);
            });

            // Only true values from InternetRecovered run Recovered, each mapped to Unit.
            Connectivity.InternetRecovered
                .Where(x => x)
                .Select(x => Unit.Default)
                .InvokeCommand(Recovered)
                .DisposeWith(Disposables);

            Connectivity
                .HasInternet
                .ToPropertyEx(this, x => x.HasInternet)
                .DisposeWith(Disposables);
        }

        protected virtual Task GoToHomeExecute()
        {
            return Navigator.GoToHome();
        }

        protected virtual Task BackExecute()
        {
            return Navigator.Back();
        }
        
        /// <summary>
        /// By default this returns an already-completed task. Override it to react when the
        /// connection comes back.
        /// </summary>
        protected virtual Task RecoveredExecute()
        {
            return Task.FromResult(0);
        }
        
        /// <summary>
        /// Each call adds one subscription per command to Disposables. A command passed twice gets
        /// two handlers, so every exception it throws is handled twice.
        /// </summary>
        protected void CommandExceptionHandler<TInput, TOutput>(
            params ReactiveCommand<TInput, TOutput>[] commands)
        {
            commands.ToList()
                .ForEach(HandleCommandException);
        }

        private void HandleCommandException<TInput, TOutput>(ReactiveCommand<TInput, TOutput> command)
        {
            // The first matching type test wins, so an exception type that derives from another
            // one has to be tested before its base.
            command.ThrownExceptions.SelectMany(async ex =>
            {
                // Login or refresh problems go straight to auto-logout navigation, with no dialog.
                if (ex is ChupacabraLoginNeededException || ex is ChupacabraRefreshNeededException)
                {
                    return Navigator
                        .GoToAutoLogout()
                        .ToObservable()
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Select(x => true);
                }
                else if (ex is ChupacabraUserIdNotFoundOrInvalid)
                {
                    // Shows a localized credentials alert that has only a cancel-style button.
                    var answer = await UserInteraction.SafeHandle(new InteractionConfiguration { Title = Strings["Alert.InvalidCredentialsTitle"], Message = Strings["Alert.InvalidCredentialsMessage"], Cancel = Strings["Alert.OkText"] });

                    return Task.CompletedTask
                        .ToObservable()
                        .Select(x => true);
                }
                else if (ex is ChupacabraUserNotFoundException)
                {
                    // SetDialog builds a Confirm dialog with Register and Cancel buttons. Only a
                    // true answer navigates from login to sign-up.
                    var answer = await UserInteraction.SafeHandle(SetDialog(ex));

                    if (answer)
                        return Navigator.FromLoginToSignUp()
                                        .ToObservable()
                                        .ObserveOn(RxApp.MainThreadScheduler)
                                        .Select(x => true);
                                        
                    return Task.CompletedTask
                                    .ToObservable()
                                    .Select(x => true);
                }
                else if (ex is ChupacabraUserNeedActivationException)
                {
                    // ConfirmAnswer calls the ConfirmAction hook only when the user answered true.
                    var answer = await UserInteraction.SafeHandle(SetDialog(ex)).Select(ConfirmAnswer<TInput, TOutput>);

                    return Task.CompletedTask
                                .ToObservable()
                                .Select(x => true);
                }
                else if (ex is FunctionalityNotSupportedException && ex is InsufficientQuantityException)
                {
                    return UserInteraction.SafeHandle(SetDialog(ex));
                }
                else if (ex is WithoutSlotsExceptions)
                {
                    // BackAndConfirm ignores the answer, so any answer leads to a back navigation.
                    await UserInteraction.SafeHandle(SetDialog(ex))
                                        .Do(BackAndConfirm<TInput, TOutput>)
                                        .Select(answer => answer);

                    return Task.CompletedTask
                                .ToObservable()
                                .Select(x => true);
                }
                else if (ex is ChupacabraNoConfigured)
                {                    
                    return UserInteraction.SafeHandle(SetDialog(ex));
                }
                else if(ex is InsufficientQuantityException)
                {                    
                    // Waits for the dialog and wraps the answer in a single-value observable.
                    return Observable.Return(await UserInteraction.SafeHandle(SetDialog(ex)));
                }
                else if (ex is EmailDomainNotAllowedException)
                {
                    var answer = await UserInteraction.SafeHandle(SetDialog(ex));

                    return Task.CompletedTask
                                .ToObservable()
                                .Select(x => true);
                }
                else if(ex is ChupacabraInsufficientBalance)
                {                    
                    // An insufficient balance is only reported; the user sees no dialog.
                    AppCenter.GenerateReport(ex);
                    
                    return Task.CompletedTask
                        .ToObservable()
                        .Select(x => true);
                }
                else if (ex is System.Net.Http.HttpRequestException || ex is TaskCanceledException)
                {
                    // Network failures and cancellations, including HttpClient timeouts, which
                    // surface as TaskCanceledException, are reported without a dialog.
                    AppCenter.GenerateReport(ex);

                    return Task.CompletedTask
                                .ToObservable()
                                .Select(x => true);
                }
                else
                {
                    // Any other exception is reported and then shown in the generic SetDialog
                    // alert, which carries the exception's own message.
                    AppCenter.GenerateReport(ex);

                    //For unhandled exceptions, show popup

                    var answer = await UserInteraction.SafeHandle(SetDialog(ex));

                    return Task.CompletedTask
                                .ToObservable()
                                .Select(x => true);
                }
            }).Subscribe().DisposeWith(Disposables);
        }

        public virtual void Dispose()
        {
            // The null check covers a Dispose call from a subclass before the constructor has
            // assigned the field.
            Disposables?.Dispose();
        }

        /// <summary>
        /// Hook that runs after the user confirms an activation prompt. The default does nothing
        /// and returns true.
        /// </summary>
        protected virtual bool ConfirmAction(Confirm option)
        {
            return true;
        }

        /// <summary>
        /// Starts from a generic dialog that shows the exception message with an OK cancel text,
        /// then applies independent if blocks. These are not else-if, so for an exception matching
        /// several types the later block's Title and Message win. Fields a block doesn't set keep
        /// their earlier values: for example a WithoutSlotsExceptions dialog keeps Cancel as
        /// Alert.OkText.
        /// </summary>
        protected InteractionConfiguration SetDialog(Exception exception)
        {
            var interaction = new InteractionConfiguration { Title = "Unhandled exception", Message = exception.Message, Cancel = Strings["Alert.OkText"] };

            if (exception is ChupacabraUserNotFoundException)
            {
                interaction.Title = Strings["Alert.UserNotFoundTitle"];
                interaction.Message = Strings["Alert.UserNotFoundMessage"];
                interaction.InteractionType = InteractionType.Confirm;
                interaction.Ok = Strings["Alert.RegisterText"];
                interaction.Cancel = Strings["Alert.CancelText"];
            }

            if (exception is ChupacabraUserNeedActivationException)
            {
                // Replaces the whole object, so the generic Cancel text set above is discarded.
                interaction = UserNeedActivation();
            }

            if (exception is WithoutSlotsExceptions)
            {
                interaction.Title = "";
                interaction.Message = Strings["Alert.SiteWithoutExceptionsMessage"];
                interaction.InteractionType = InteractionType.Alert;
            }
            if (exception is SlotUnavailableExceptions)
            {
                interaction.Title = "";
                interaction.Message = Strings["Alert.SlotUnavailable"];
                interaction.InteractionType = InteractionType.Alert;
            }
            if (exception is FunctionalityNotSupportedException)
            {
                interaction.Title = "Sorry!";
                interaction.Message = "This functionality is not supported on your device";
                interaction.InteractionType = InteractionType.Alert;
            }
            if (exception is EmailDomainNotAllowedException)
            {
                interaction.Title = "Sorry!";
                interaction.Message = "This email is not valid for sign up";
                interaction.InteractionType = InteractionType.Alert;
            }
            if (exception is ChupacabraNoConfigured)
            {
                interaction.Title = "Error";
                interaction.Message = "Locations and Sites are no configured on Chupacabra";
                interaction.InteractionType = InteractionType.Alert;
            }
            if(exception is ChupacabraUserNotApproved)
            {
                interaction.Title = "";
                // Translate looks up the key the same way the Strings indexer does, through
                // I18NPortable.
                interaction.Message = "Alert.UserNotApprovedMessage".Translate();
                interaction.InteractionType = InteractionType.Alert;
            }
            if (exception is ChupacabraUserExistsException)
            {
                interaction.Title = "Alert.UserAlreadyExistsTitle".Translate();
                interaction.Message = "Alert.UserAlreadyExistsMessage".Translate();
                interaction.InteractionType = InteractionType.Alert;
            }	    
            if (exception is ChupacabraUserLocked)
            {
                interaction.Title = "Alert.UserLockedTitle".Translate();
                interaction.Message = "Alert.UserLockedMessage".Translate();
                interaction.InteractionType = InteractionType.Alert;
            }
            if (exception is DateFormatException)
            {
                interaction.Title = "Alert.InvalidDateFormatTitle".Translate();
                interaction.Message = "Alert.InvalidDateFormatMessage".Translate();
                interaction.InteractionType = InteractionType.Alert;
            }
            if (exception is InsufficientQuantityException)
            {
                interaction.Title = "Insufficient Quantity";
                // Keeps the exception's own message and changes only the title and type.
                interaction.Message = exception.Message;
                interaction.InteractionType = InteractionType.Alert;
            }

            return interaction;
        }

        /// <summary>
        /// Builds a Confirm dialog with localized yes and no buttons, so the answer is true only
        /// when the user accepts.
        /// </summary>
        private InteractionConfiguration UserNeedActivation()
        {
            return new InteractionConfiguration
            {
                Title = "",
                Message = Strings["Alert.UserNeedActivation"],
                InteractionType = InteractionType.Confirm,
                Ok = Strings["Alert.YES"],
                Cancel = Strings["Alert.NO"]
            };
            
        }

        /// <summary>
        /// Short-circuits: a false answer returns false without calling ConfirmAction, while a true
        /// answer returns whatever ConfirmAction returns.
        /// </summary>
        bool ConfirmAnswer<TInput, TOutput>(bool answer) => answer && ConfirmAction(Confirm.UserIsInactive);

        /// <summary>
        /// Being async void, it returns at the first await, so the Do step that calls it does not
        /// wait for the back navigation to finish.
        /// </summary>
        async void BackAndConfirm<TInput, TOutput>(bool x)
        {
            await Navigator.Back();
        }
    }
}
