// Part of the stand-in phone (stubs/Device): what a SkiaSharp canvas view shows. The platform view paints the
// canvas on the screen; here the phone paints it into a bitmap of its own and reads it as a till's scanner
// would: a drawing that holds a QR code is shown as "[QR code: <its text>]", any other drawing not at all.
using System;
using System.Reflection;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using ZXing;

namespace StandInDevice
{
    public static class Drawing
    {
        private const int Size = 300;

        // The view's PaintSurface handlers, which the platform view raises when it paints.
        private static readonly FieldInfo PaintSurface = typeof(SKCanvasView).GetField(nameof(SKCanvasView.PaintSurface), BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly BarcodeReaderGeneric Reader = new BarcodeReaderGeneric
        {
            Options = { PossibleFormats = new[] { BarcodeFormat.QR_CODE } }
        };

        public static string Read(SKCanvasView canvas)
        {
            if (!(PaintSurface?.GetValue(canvas) is EventHandler<SKPaintSurfaceEventArgs> paint))
                return null;
            var info = new SKImageInfo(Size, Size, SKColorType.Rgba8888, SKAlphaType.Premul);
            var gray = new byte[Size * Size];
            using (var bitmap = new SKBitmap(info))
            {
                using (var surface = SKSurface.Create(info, bitmap.GetPixels(), bitmap.RowBytes))
                    paint(canvas, new SKPaintSurfaceEventArgs(surface, info));
                // Seen on a white screen: what the drawing leaves transparent is white.
                for (var y = 0; y < Size; y++)
                    for (var x = 0; x < Size; x++)
                    {
                        var c = bitmap.GetPixel(x, y);
                        var luminance = (c.Red * 299 + c.Green * 587 + c.Blue * 114) / 1000;
                        gray[y * Size + x] = (byte)((luminance * c.Alpha + 255 * (255 - c.Alpha)) / 255);
                    }
            }
            var result = Reader.Decode(new RGBLuminanceSource(gray, Size, Size, RGBLuminanceSource.BitmapFormat.Gray8));
            return result == null ? null : $"[QR code: {result.Text}]";
        }
    }
}
