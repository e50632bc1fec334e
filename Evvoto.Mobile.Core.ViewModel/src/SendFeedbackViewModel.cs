/*
 * Backs a feedback form. Load fills in the name and email from the current user, reloads the
 * feedback types and selects the first one. Choosing a type copies its subject into Subject. Send
 * posts the selected type id and the message, shows an acknowledgement alert and then triggers
 * Back. Loading and Sending follow the commands' execution state, and exceptions from both
 * commands go to the shared handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class SendFeedbackViewModel : BaseUserViewModel
    {
        private readonly IFeedbackService _feedbackService;

        [Reactive] public ApiFeedbackType Selected { get; set; }

        [Reactive] public string Subject { get; set; }

        [Reactive] public string Name { get; set; }

        [Reactive] public string Email { get; set; }

        [Reactive] public string Message { get; set; }

        [ObservableAsProperty] public bool Loading { get; }

        public ObservableCollection<ApiFeedbackType> FeedbackTypes= new ObservableCollection<ApiFeedbackType>();

        public ReactiveCommand<Unit, Unit> Load { get; }

        [ObservableAsProperty] public bool Sending { get; }

        public ReactiveCommand<Unit, Unit> Send { get; }

        public SendFeedbackViewModel(IFeedbackService feedbackService = null) : base(null, null)
        {
            _feedbackService = feedbackService ?? Locator.Current.GetService<IFeedbackService>();

            Load = ReactiveCommand.CreateFromTask(async () =>
            {
                var user = UserService.GetCurrent();

                // First and last name are joined with a single space, so a missing last name
                // leaves a trailing space.
                Name = user.firstName + " " + user.lastName;
                Email = user.email;
                var types = await _feedbackService.GetTypes();
                // The list is cleared before it is refilled, so running Load again does not
                // duplicate types.
                if (FeedbackTypes == null)
                {
                    FeedbackTypes = new ObservableCollection<ApiFeedbackType>();
                }
                else
                {
                    FeedbackTypes.Clear();
                }
                foreach (var item in types)
                {
                    FeedbackTypes.Add(item);
                    // A 15 ms pause between adds makes the items appear one at a time. Ten types
                    // take at least 150 ms.
                    await Task.Delay(15);
                }
                // With no types returned, Selected keeps its earlier value.
                if (types.Any())
                {
                    Selected = types.FirstOrDefault();
                }
            });

            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);

            // Send is enabled only while Message is non-empty. Subject, Name and Email are not
            // checked.
            var feedbackValid = this.WhenAny(
                x => x.Message,
                message => !string.IsNullOrEmpty(message.Value)
            );

            Send = ReactiveCommand.CreateFromTask(async () =>
            {
                // This relies on Selected having been set, normally by Load.
                await _feedbackService.Send(Selected.feedbackTypeId, Message);
                var config = new InteractionConfiguration()
                {
                    Cancel = Strings["Alert.OkText"],
                    InteractionType = InteractionType.Basic,
                    Message = Strings["Alert.Feedback.Message"]
                };

                // SafeHandle lets the send finish even when no alert handler is registered.
                await UserInteraction.SafeHandle(config);
            }, feedbackValid);

            Send.IsExecuting.ToPropertyEx(this, x => x.Sending);

            // Back runs on each value Send produces, which is after the alert completes. A failed
            // send produces no value, so the page stays open.
            Send.InvokeCommand(Back);
            
            // Null selections are skipped, and the subject is set on the main thread.
            this.WhenAnyValue(x => x.Selected)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                {
                    Subject = x.subject;
                })
                .Subscribe();

            this.CommandExceptionHandler(Load, Send);
        }
    }
}
