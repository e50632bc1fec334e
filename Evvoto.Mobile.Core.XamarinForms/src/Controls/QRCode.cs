using System;
using SkiaSharp;
using Coder = QRCoder;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// Error correction level of a QR code: L (7%), M (15%), Q (25%), H (30%).
    /// </summary>
    public enum ECCLevel
    {
        L,
        M,
        Q,
        H
    }

    /// <summary>
    /// Makes QR codes (QRCoder).
    /// </summary>
    public class QRCodeGenerator : IDisposable
    {
        private readonly Coder.QRCodeGenerator _generator = new Coder.QRCodeGenerator();

        public QRCodeData CreateQrCode(string plainText, ECCLevel eccLevel)
        {
            return new QRCodeData(_generator.CreateQrCode(plainText, ToCoder(eccLevel)));
        }

        public void Dispose()
        {
            _generator.Dispose();
        }

        private static Coder.QRCodeGenerator.ECCLevel ToCoder(ECCLevel level)
        {
            switch (level)
            {
                case ECCLevel.L:
                    return Coder.QRCodeGenerator.ECCLevel.L;
                case ECCLevel.M:
                    return Coder.QRCodeGenerator.ECCLevel.M;
                case ECCLevel.Q:
                    return Coder.QRCodeGenerator.ECCLevel.Q;
                default:
                    return Coder.QRCodeGenerator.ECCLevel.H;
            }
        }
    }

    /// <summary>
    /// The modules of a QR code, quiet zone included: a square of dark (true) and light cells.
    /// </summary>
    public class QRCodeData
    {
        private readonly Coder.QRCodeData _data;

        internal QRCodeData(Coder.QRCodeData data)
        {
            _data = data;
        }

        internal int Size => _data.ModuleMatrix.Count;

        internal bool IsDark(int row, int column) => _data.ModuleMatrix[row][column];
    }

    public static class QRCodeCanvasExtensions
    {
        /// <summary>
        /// Draws the code from the canvas origin as a width x height image: white background,
        /// black modules.
        /// </summary>
        public static void Render(this SKCanvas canvas, QRCodeData data, int width, int height)
        {
            using (var light = new SKPaint { Color = SKColors.White, Style = SKPaintStyle.Fill })
            using (var dark = new SKPaint { Color = SKColors.Black, Style = SKPaintStyle.Fill, IsAntialias = false })
            {
                canvas.DrawRect(SKRect.Create(width, height), light);
                var cellWidth = (float)width / data.Size;
                var cellHeight = (float)height / data.Size;
                for (var row = 0; row < data.Size; row++)
                {
                    for (var column = 0; column < data.Size; column++)
                    {
                        if (data.IsDark(row, column))
                        {
                            canvas.DrawRect(SKRect.Create(column * cellWidth, row * cellHeight, cellWidth, cellHeight), dark);
                        }
                    }
                }
            }
        }
    }
}
