// Stand-in for Telerik UI for Xamarin: Telerik.XamarinForms.Primitives (RadBorder, RadBusyIndicator, RadPopup, RadSideDrawer).
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// The border color, thickness and corner radius are only stored here and nothing draws them,
    /// whereas Telerik's RadBorder renders a border around its content with these values.
    /// </summary>
    public class RadBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(RadBorder), Color.Default);
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create("BorderThickness", typeof(Thickness), typeof(RadBorder), new Thickness(1));
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(Thickness), typeof(RadBorder), default(Thickness));
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public enum AnimationType { Animation1, Animation5, Animation7 }

    // The screen reads "busy" while IsBusy.
    public class RadBusyIndicator : View, IScreenView
    {
        /// <summary>
        /// This stub has no Content and draws no animation, so the animation type, color and size
        /// requests are only stored; Telerik's RadBusyIndicator wraps content and shows an
        /// animation over it while busy.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create("IsBusy", typeof(bool), typeof(RadBusyIndicator), false);
        public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create("AnimationType", typeof(AnimationType), typeof(RadBusyIndicator), AnimationType.Animation1);
        public static readonly BindableProperty AnimationContentColorProperty = BindableProperty.Create("AnimationContentColor", typeof(Color), typeof(RadBusyIndicator), Color.Default);
        public static readonly BindableProperty AnimationContentWidthRequestProperty = BindableProperty.Create("AnimationContentWidthRequest", typeof(double), typeof(RadBusyIndicator), -1d);
        public static readonly BindableProperty AnimationContentHeightRequestProperty = BindableProperty.Create("AnimationContentHeightRequest", typeof(double), typeof(RadBusyIndicator), -1d);
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public AnimationType AnimationType { get => (AnimationType)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
        public Color AnimationContentColor { get => (Color)GetValue(AnimationContentColorProperty); set => SetValue(AnimationContentColorProperty, value); }
        public double AnimationContentWidthRequest { get => (double)GetValue(AnimationContentWidthRequestProperty); set => SetValue(AnimationContentWidthRequestProperty, value); }
        public double AnimationContentHeightRequest { get => (double)GetValue(AnimationContentHeightRequestProperty); set => SetValue(AnimationContentHeightRequestProperty, value); }

        string IScreenView.ScreenText => IsBusy ? "busy" : null;
    }

    public enum PlacementMode { Relative, Bottom }

    // A popup attached to a view with RadPopup.Popup. It joins that view's children when the view is a layout (so
    // the screen finds it there, and it takes the binding context), else just takes the view as parent; it is
    // visible, with its Content, only while IsOpen.
    public class RadPopup : ContentView
    {
        public static readonly BindableProperty PopupProperty = BindableProperty.CreateAttached("Popup", typeof(RadPopup), typeof(RadPopup), null,
            propertyChanged: (b, o, n) => { ((RadPopup)o)?.Attach(null); ((RadPopup)n)?.Attach((Element)b); });
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create("IsOpen", typeof(bool), typeof(RadPopup), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadPopup)b).IsVisible = (bool)n);
        /// <summary>
        /// Placement, offsets, outside background color and animation duration are stored but never
        /// read here, whereas Telerik's RadPopup positions, dims and animates the popup with them.
        /// </summary>
        public static readonly BindableProperty PlacementProperty = BindableProperty.Create("Placement", typeof(PlacementMode), typeof(RadPopup), PlacementMode.Relative);
        public static readonly BindableProperty HorizontalOffsetProperty = BindableProperty.Create("HorizontalOffset", typeof(double), typeof(RadPopup), 0d);
        public static readonly BindableProperty VerticalOffsetProperty = BindableProperty.Create("VerticalOffset", typeof(double), typeof(RadPopup), 0d);
        public static readonly BindableProperty OutsideBackgroundColorProperty = BindableProperty.Create("OutsideBackgroundColor", typeof(Color), typeof(RadPopup), Color.Default);
        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create("AnimationDuration", typeof(int), typeof(RadPopup), 300);

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public PlacementMode Placement { get => (PlacementMode)GetValue(PlacementProperty); set => SetValue(PlacementProperty, value); }
        public double HorizontalOffset { get => (double)GetValue(HorizontalOffsetProperty); set => SetValue(HorizontalOffsetProperty, value); }
        public double VerticalOffset { get => (double)GetValue(VerticalOffsetProperty); set => SetValue(VerticalOffsetProperty, value); }
        public Color OutsideBackgroundColor { get => (Color)GetValue(OutsideBackgroundColorProperty); set => SetValue(OutsideBackgroundColorProperty, value); }
        public int AnimationDuration { get => (int)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }

        public RadPopup() { IsVisible = false; }

        Element _host;

        void Attach(Element host)
        {
            if (_host is Layout<View> old) old.Children.Remove(this);
            else if (_host != null) { _host.BindingContextChanged -= HostContextChanged; Parent = null; }
            _host = host;
            // Taking a place among the host layout's children belongs to this stub only; Telerik's
            // RadPopup opens above the page rather than inside the layout.
            if (host is Layout<View> layout) layout.Children.Add(this);
            else if (host != null) { host.BindingContextChanged += HostContextChanged; Parent = host; }
        }

        void HostContextChanged(object sender, EventArgs e) => SetInheritedBindingContext(this, _host.BindingContext);
    }

    // The screen sees the drawer content while IsOpen, else the main content.
    [ContentProperty("MainContent")]
    public class RadSideDrawer : View, IScreenView
    {
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create("MainContent", typeof(View), typeof(RadSideDrawer), null, propertyChanged: Adopt);
        public static readonly BindableProperty DrawerContentProperty = BindableProperty.Create("DrawerContent", typeof(View), typeof(RadSideDrawer), null, propertyChanged: Adopt);
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create("IsOpen", typeof(bool), typeof(RadSideDrawer), false, BindingMode.TwoWay);

        public View MainContent { get => (View)GetValue(MainContentProperty); set => SetValue(MainContentProperty, value); }
        public View DrawerContent { get => (View)GetValue(DrawerContentProperty); set => SetValue(DrawerContentProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        static void Adopt(BindableObject drawer, object oldView, object newView)
        {
            if (oldView is Element o && o.Parent == drawer) o.Parent = null;
            if (newView is Element n) n.Parent = (Element)drawer;
        }

        protected override void OnBindingContextChanged()
        {
            if (MainContent != null) SetInheritedBindingContext(MainContent, BindingContext);
            if (DrawerContent != null) SetInheritedBindingContext(DrawerContent, BindingContext);
            base.OnBindingContextChanged();
        }

        IEnumerable<Element> IScreenView.ScreenChildren => new Element[] { IsOpen ? DrawerContent : MainContent }.Where(e => e != null);
    }
}
