/*
 * Only stores the gradient's colours and their count as bindable properties; the class itself
 * draws nothing. Each colour defaults to Color.Default and ColorCount defaults to 2.
 */
using Xamarin.Forms;

namespace MelteNo.HelpDesk.CustomControls
{
    // A StackLayout whose background is a vertical gradient of two (Start, End) or three (Start, Center, End) colours.
    public class GradientColorStack : StackLayout
    {
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientColorStack), Color.Default);
        public static readonly BindableProperty CenterColorProperty = BindableProperty.Create(nameof(CenterColor), typeof(Color), typeof(GradientColorStack), Color.Default);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientColorStack), Color.Default);
        /// <summary>
        /// Defaults to 2, the Start-to-End gradient. No validation callback is given, so any int is
        /// stored.
        /// </summary>
        public static readonly BindableProperty ColorCountProperty = BindableProperty.Create(nameof(ColorCount), typeof(int), typeof(GradientColorStack), 2);

        /// <summary>
        /// Each property wraps GetValue/SetValue, so a binding or style sets the same stored value
        /// that a direct assignment does.
        /// </summary>
        public Color StartColor { get => (Color)GetValue(StartColorProperty); set => SetValue(StartColorProperty, value); }
        public Color CenterColor { get => (Color)GetValue(CenterColorProperty); set => SetValue(CenterColorProperty, value); }
        public Color EndColor { get => (Color)GetValue(EndColorProperty); set => SetValue(EndColorProperty, value); }
        public int ColorCount { get => (int)GetValue(ColorCountProperty); set => SetValue(ColorCountProperty, value); }
    }
}
