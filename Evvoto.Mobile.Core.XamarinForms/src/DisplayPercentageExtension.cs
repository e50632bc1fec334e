using System;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace Evvoto.Mobile.Core.XamarinForms
{
    /// <summary>
    /// A length that is a share of the screen width, in device-independent units
    /// (WidthPercentage 0.5 is half the screen width).
    /// </summary>
    public class DisplayPercentageExtension : IMarkupExtension<double>
    {
        public double WidthPercentage { get; set; }

        /// <summary>
        /// The screen width in device-independent units.
        /// </summary>
        internal static double ScreenWidth
        {
            get
            {
                var display = DeviceDisplay.MainDisplayInfo;
                return display.Density > 0 ? display.Width / display.Density : display.Width;
            }
        }

        /// <summary>
        /// The service provider is not used and may be null.
        /// </summary>
        public double ProvideValue(IServiceProvider serviceProvider)
        {
            return ScreenWidth * WidthPercentage;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
