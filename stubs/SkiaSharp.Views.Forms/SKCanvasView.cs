// Stand-in for SkiaSharp.Views.Forms: a Forms view drawn with SkiaSharp. The renderer's part is done when the view
// is placed in a parent and on InvalidateSurface: a real raster surface of the view's size is painted by the handlers.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) { Surface = surface; Info = info; }
        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        SKSurface surface;

        public void InvalidateSurface()
        {
            var info = new SKImageInfo(Pixels(Width, WidthRequest), Pixels(Height, HeightRequest));
            surface?.Dispose();
            surface = SKSurface.Create(info);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null) InvalidateSurface();
        }

        static int Pixels(double size, double request) => Math.Max(1, (int)(size > 0 ? size : request));
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
