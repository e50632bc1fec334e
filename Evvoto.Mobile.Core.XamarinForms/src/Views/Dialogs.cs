using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Views
{
    /// <summary>
    /// Answers a view model's UserInteraction on its page. Dialogs go through Page.DisplayAlert,
    /// which the platform shows (MessagingCenter "Xamarin.SendAlert") and answers.
    /// </summary>
    internal static class Dialogs
    {
        public static IDisposable Register(Page page, BaseViewModel viewModel)
        {
            return viewModel == null
                ? Disposable.Empty
                : viewModel.UserInteraction.RegisterHandler(context => Answer(page, context));
        }

        /// <summary>
        /// A toast is printed and answers true. A dialog shows the buttons it is given: with both
        /// Ok and Cancel it asks and answers the choice (Ok is true); with one of them (or none,
        /// then "OK") it informs and answers true once dismissed, whatever its type.
        /// </summary>
        private static async Task Answer(Page page, IInteractionContext<InteractionConfiguration, bool> context)
        {
            var input = context.Input;
            if (input.InteractionType == InteractionType.Toast)
            {
                Console.WriteLine("[toast] " + (string.IsNullOrEmpty(input.Title) ? input.Message : input.Title));
                context.SetOutput(true);
                return;
            }

            if (!string.IsNullOrEmpty(input.Ok) && !string.IsNullOrEmpty(input.Cancel))
            {
                context.SetOutput(await page.DisplayAlert(input.Title, input.Message, input.Ok, input.Cancel));
                return;
            }

            var button = !string.IsNullOrEmpty(input.Cancel) ? input.Cancel : !string.IsNullOrEmpty(input.Ok) ? input.Ok : "OK";
            await page.DisplayAlert(input.Title, input.Message, button);
            context.SetOutput(true);
        }
    }
}
