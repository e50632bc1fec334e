using System;
using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Force Update View Model.
    /// </summary>
    public class StartForceUpdateViewModel : BaseViewModel, Interfaces.IViewModel
    {
        public ReactiveCommand<Unit, Unit> UpdateNavigation;

        /// <summary>
        /// Gets or sets text.
        /// </summary>
        /// <value>
        /// Forced update text.
        /// </value>
        [Reactive]
        public string UpdateText { get; set; }

        /// <summary>
        /// Gets or sets button text.
        /// </summary>
        /// <value>
        /// Update button text.
        /// </value>
        [Reactive]
        public string UpdateButtonText { get; set; }

        /// <summary>
        /// Gets or sets button link.
        /// </summary>
        /// <value>
        /// Url to Google Play (Android) or App Store (iOS).
        /// </value>
        [Reactive]
        public string UpdateButtonLink { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartForceUpdateViewModel"/> class.
        /// </summary>
        public StartForceUpdateViewModel()
        {
            // The store link is picked at execution time from the running platform: Android gets
            // the Android string and every other platform gets the iOS one. new Uri throws if the
            // localized string is not an absolute URI.
            UpdateNavigation = ReactiveCommand.CreateFromTask(async () =>
            {
                UpdateButtonLink = DeviceInfo.Platform == DevicePlatform.Android ? Strings["StartView.ForceUpdateAndroid"] : Strings["StartView.ForceUpdateIos"];
                await Launcher.OpenAsync(new Uri(UpdateButtonLink));
            });

            // The button and message texts come from localized strings, so they are set once when
            // the view model is constructed.
            UpdateButtonText = Strings["StartView.ForceUpdateButtonText"];
            UpdateText = Strings["StartView.ForceUpdateMessage"];
        }
    }
}
