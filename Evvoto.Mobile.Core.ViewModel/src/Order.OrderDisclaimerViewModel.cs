/*
 * Shows the ordering terms, records the user's agreement through the settings service and moves on
 * to the menu. Load skips straight to the menu when the terms were already agreed. Agree stores
 * the flag before navigating, so any later Load skips the disclaimer.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OrderDisclaimerViewModel : BaseUserViewModel
    {
        private readonly ISettingsService _settingsService;

        [Reactive]
        public string DisclaimerText { get; set; }

        public ReactiveCommand<Unit, Unit> Load { get; set; }

        public ReactiveCommand<Unit, Unit> Agree { get; set; }

        public OrderDisclaimerViewModel(ISettingsService settingsService = null) : base()
        {
            // The injected service wins; the locator is used only when none is passed.
            _settingsService = settingsService ?? Splat.Locator.Current.GetService<ISettingsService>();

            Load = ReactiveCommand.CreateFromTask(async () =>
            {
                if (_settingsService.OrderTermsAgreed)
                {
                    await Navigator.FromDisclaimerToMenu();
                }
            });

            Agree = ReactiveCommand.CreateFromTask(async () =>
            {
                _settingsService.SetOrderTermsAgreed(true);

                await Navigator.FromDisclaimerToMenu();
            });

            DisclaimerText = "By clicking you agree to the terms of ordering by this app";

            // Load and Agree are both passed here.
            this.CommandExceptionHandler(Load, Agree);
        }
    }
}
