// Stand-in for Xamarin.Android's Android.Views, Android.Widget, Android.Graphics and Android.Resource: windows,
// views and toasts (shown on the screen), colours; a phone held upright.
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms.Internals;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Message = 16908299;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public static Color White => new Color(255, 255, 255, 255);

        // #RRGGBB or #AARRGGBB.
        public static Color ParseColor(string colorString)
        {
            // Android also accepts colour names such as red. Here a name throws FormatException,
            // and hex text that is neither 7 nor 9 characters long is not rejected.
            var v = uint.Parse(colorString.TrimStart('#'), NumberStyles.HexNumber);
            if (colorString.Length == 7) v |= 0xFF000000;
            return new Color((byte)(v >> 16), (byte)(v >> 8), (byte)v, (byte)(v >> 24));
        }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { SrcIn }
    }

    public class Bitmap : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// Empty here; Android tints the drawable.
        /// </summary>
        public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuff.Mode mode) { }
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, Bottom = 80 }

    [Flags]
    public enum SystemUiFlags { LightStatusBar = 8192 }

    [Flags]
    public enum StatusBarVisibility { }

    [Flags]
    public enum WindowManagerFlags { TranslucentStatus = 0x04000000, DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }

    public enum SurfaceOrientation { Rotation0, Rotation90, Rotation270 }

    public class View : Java.Lang.Object
    {
        internal readonly List<View> Children = new List<View>();
        public int Id { get; set; }
        public Android.Graphics.Drawables.Drawable Background { get; set; } = new Android.Graphics.Drawables.Drawable();
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public View FindViewById(int id)
        {
            if (Id == id) return this;
            foreach (var child in Children)
                if (child.FindViewById(id) is View found) return found;
            return null;
        }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; } = WindowManagerFlags.TranslucentStatus;
        public View DecorView { get; } = new View();
        public void ClearFlags(WindowManagerFlags flags) { Flags &= ~flags; }
        public void AddFlags(WindowManagerFlags flags) { Flags |= flags; }
        /// <summary>
        /// Empty here; Android changes the status bar colour.
        /// </summary>
        public void SetStatusBarColor(Android.Graphics.Color color) { }
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Fixed here; Android reports the current rotation.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short }

    public class TextView : Android.Views.View
    {
        public string Text { get; set; }
        public Android.Graphics.Color TextColor { get; private set; }
        public void SetTextColor(Android.Graphics.Color color) { TextColor = color; }
    }

    public class Toast : Java.Lang.Object
    {
        readonly TextView text = new TextView { Id = Android.Resource.Id.Message };
        public Android.Views.View View { get; } = new Android.Views.View();

        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            var toast = new Toast();
            toast.text.Text = text;
            toast.View.Children.Add(toast.text);
            return toast;
        }

        /// <summary>
        /// Ignored here; Android positions the toast.
        /// </summary>
        public void SetGravity(Android.Views.GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() { Screen.Print("TOAST " + text.Text); }
    }
}
