// Stand-in for SkiaSharp.Views.Forms (not served here): only the members RENBEMEX calls.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// A view drawn with SkiaSharp. InvalidateSurface() paints at once: it makes an SKSurface the
    /// size of the view (Width/Height once laid out, else WidthRequest/HeightRequest, else
    /// 100 x 100; one surface pixel per unit) and raises PaintSurface with it. The view also
    /// paints when layout gives it a new non-empty size, as the platform view does when shown.
    /// With no PaintSurface handler nothing is drawn.
    /// </summary>
    public class SKCanvasView : View
    {
        private const int DefaultSize = 100;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public void InvalidateSurface()
        {
            if (PaintSurface == null)
            {
                return;
            }

            var info = new SKImageInfo(PixelSize(Width, WidthRequest), PixelSize(Height, HeightRequest));
            using (var surface = SKSurface.Create(info))
            {
                if (surface == null)
                {
                    throw new InvalidOperationException($"SkiaSharp could not create a {info.Width}x{info.Height} surface.");
                }

                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
            {
                InvalidateSurface();
            }
        }

        private static int PixelSize(double laidOut, double requested)
        {
            if (laidOut > 0)
            {
                return (int)Math.Ceiling(laidOut);
            }

            if (requested > 0)
            {
                return (int)Math.Ceiling(requested);
            }

            return DefaultSize;
        }
    }
}
