/*
 * Displays one transaction history entry. On activation, bindings copy the view model's date,
 * price and points into labels, and a Skia canvas draws a rounded white border scaled to screen
 * density. A new binding context shows the view-more control only when the entry has detail rows,
 * and tapping it toggles those details.
 */
using System;
using System.Linq;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.XamForms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Datatemplates
{
    /// <summary>
    ///     Shows a single transaction history entry.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionTemplate
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the TransactionTemplate class.
        /// </summary>
        public TransactionTemplate()
        {
            InitializeComponent();

            // Each binding is passed to d so it is disposed when the view deactivates.
            this.WhenActivated(
                d =>
                {
                    // Converts to local time before formatting; "MMMMM" gives the full month name.
                    d(this.OneWayBind(ViewModel, vm => vm.Date, v => v.Date.Text, date => $"{date.ToLocalTime():dd MMMMM yyyy} at {date.ToLocalTime():HH:mm}"));
                    // The price label is hidden when the price is zero or negative.
                    d(this.OneWayBind(ViewModel, vm => vm.Price, v => v.Price.IsVisible, x => x > 0));
                    d(this.OneWayBind(ViewModel, vm => vm.FormattedPrice, v => v.Price.Text));
                    d(this.OneWayBind(ViewModel, vm => vm.PointEarned, v => v.PointsEarned.Text));
                    d(this.OneWayBind(ViewModel, vm => vm.PointRedeemed, v => v.PointRedeemed.Text));
                });

            Border.PaintSurface += this.Border_PaintSurface;
        }

        #endregion

        #region Methods

        private void Border_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var info = e.Info;
            var canvas = e.Surface.Canvas;
            var rect = SKRect.Create(info.Size);
            canvas.Clear();
            using (var paint = new SKPaint())
            {
                paint.StrokeWidth = (float) (1.5 * DeviceDisplay.MainDisplayInfo.Density);
                paint.Color = SKColor.Parse("#FFFFFF");
                paint.Style = SKPaintStyle.Stroke;
                paint.IsAntialias = true;
                // Sizes are in physical pixels: at density 2 the stroke is 3 px and the corner
                // radius 10 px.
                var radius = (float) (5 * DeviceDisplay.MainDisplayInfo.Density);
                var strokeWidth = paint.StrokeWidth / 2;
                // A stroke is centred on its path, so the rectangle shrinks by half the stroke
                // (1.5 px per side at density 2) to keep the border from being clipped.
                rect.Inflate(-strokeWidth, -strokeWidth);
                canvas.DrawRoundRect(rect, radius, radius, paint);
            }
        }

        /// <inheritdoc />
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var context = (TransactionHistoryModel) this.BindingContext;
            // With a null context, ViewMore keeps its previous visibility.
            if (context != null)
                this.ViewMore.IsVisible = context.TransactionHistoryDetails.Any();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var context = (TransactionHistoryModel) this.BindingContext;
            // With no detail rows, a tap changes nothing.
            if (!context.TransactionHistoryDetails.Any())
                return;

            this.Details.IsVisible = !this.Details.IsVisible;
            // The caption is looked up by translation key and matches the new visibility.
            this.ViewMore.Text = this.Details.IsVisible ? "TransactionHistory.ViewLess".Translate() : "TransactionHistory.ViewMore".Translate();
        }

        #endregion
    }
}
