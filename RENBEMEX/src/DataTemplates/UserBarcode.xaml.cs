/*
 * Draws the view model's Code as a QR code on a Skia canvas beside a localized title label. On
 * activation it redraws whenever Code changes and hooks the paint handler, and both are undone on
 * deactivation. The handler reads Code at paint time.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using ReactiveUI;
using ReactiveUI.XamForms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Datatemplates {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserBarcode : ReactiveContentView<LoyaltyUserBarcodeViewModel> {

        public UserBarcode ()
        {
            InitializeComponent();

            // Each registration goes through d so deactivation disposes it.
            this.WhenActivated(d => {
                d (this.WhenAnyValue (v => v.ViewModel.Code)
                    .Do(x => { this.QRCanvas.InvalidateSurface (); })
                    .Subscribe());
                d(this.OneWayBind(ViewModel, vm => vm.Strings["LoyaltyUserBarcode.Title"], v => v.Scan.Text));

          // Unhooking on deactivation stops repeated activations from attaching the handler twice.
          this.QRCanvas.PaintSurface += this.QRCanvasOnPaintSurface;
          d(Disposable.Create(() => this.QRCanvas.PaintSurface -= this.QRCanvasOnPaintSurface));
            });
        }

    void QRCanvasOnPaintSurface (
        object sender, SKPaintSurfaceEventArgs e)
    {
      var info = e.Info;
      var canvas = e.Surface.Canvas;
      // Clearing first leaves a blank surface when Code is null, empty or "Updating".
      canvas.Clear();

      if (!string.IsNullOrEmpty(ViewModel?.Code) && ViewModel?.Code != "Updating") {
        // The code fills the shorter side and is centered horizontally: for 400x300 pixels, qsize
        // is 300, qr is 150 and x is 200 - 150 = 50.
        int qsize = Math.Min (info.Width, info.Height);
        float qr = (qsize) / 2.0f;
        float x = (info.Width) / 2.0f - qr;

        using (var qrGenerator = new QRCodeGenerator()) {
          QRCodeData qrData = qrGenerator.CreateQrCode (
              ViewModel.Code,
              Evvoto.Mobile.Core.XamarinForms.Controls
                    .ECCLevel.H);
          // The shift is applied before rendering so the code starts at x, at the top edge.
          canvas.Translate (x, 0);
          canvas.Render (
              qrData, qsize, qsize);
          canvas.Save();
          canvas.Restore();
        }
      }
    }
    }
}
