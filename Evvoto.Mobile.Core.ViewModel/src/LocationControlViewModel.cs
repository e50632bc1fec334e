/*
 * Exposes one bindable string, Selected, and resolves a location service from the Splat locator
 * when none is passed in.
 */
using System.Reactive;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;
using PhoneDialer = Xamarin.Essentials.PhoneDialer;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Holds placeholder text in Selected until real location data replaces it.
    /// </summary>
    public class LocationControlViewModel : BaseUserViewModel
    {
        private readonly ILocationService _locationService;

        private string _selected;

        public string Selected
        {
            get => _selected;
            // RaiseAndSetIfChanged notifies bindings only when the new string differs from the
            // stored one, so setting the same text again raises nothing.
            set => this.RaiseAndSetIfChanged(ref _selected, value);
        }

        public ReactiveCommand<Unit, Unit> Select { get; }

        public LocationControlViewModel(
            ILocationService locationService = null)
        {
            // A passed-in service takes precedence; a null argument falls back to the registered
            // one.
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            // Placeholder shown before any location data arrives.
            Selected = "Waiting for data";
            
        }

    }
}
