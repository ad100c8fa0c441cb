// Stand-in for Xamarin.Forms (core): the element tree, visual elements, layouts, styles and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        Element _parent;
        Dictionary<BindableProperty, string> _dynamic;

        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                ResolveDynamicResources();
                OnParentSet();
            }
        }

        protected virtual void OnParentSet() { }

        // The children that inherit the binding context.
        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            foreach (var c in LogicalChildren.ToList()) SetInheritedBindingContext(c, BindingContext);
            base.OnBindingContextChanged();
        }

        internal void Adopt(Element child)
        {
            if (child == null) return;
            child.Parent = this;
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            (_dynamic ??= new Dictionary<BindableProperty, string>())[property] = key;
            ResolveDynamicResources();
        }

        void ResolveDynamicResources()
        {
            if (_dynamic != null)
                foreach (var kv in _dynamic.ToList())
                    if (TryFindResource(this, kv.Value, out var v)) SetValueCore(kv.Key, v, true);
            foreach (var c in LogicalChildren.ToList()) c.ResolveDynamicResources();
        }

        // A resource by key: this element and its parents, then the application.
        internal static bool TryFindResource(Element e, string key, out object value)
        {
            for (var p = e; p != null; p = p.Parent)
            {
                var rd = p is VisualElement ve ? ve.ResourcesIfAny : p is Application a ? a.ResourcesIfAny : null;
                if (rd != null && rd.TryGetValue(key, out value)) return true;
            }
            var app = Application.Current;
            if (app?.ResourcesIfAny != null && app.ResourcesIfAny.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }
    }

    // A collection of child elements that sets their Parent.
    public class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element _owner;
        public ElementCollection(Element owner) { _owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _owner.Adopt(item); }
        protected override void SetItem(int index, T item) { this[index].Parent = null; base.SetItem(index, item); _owner.Adopt(item); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); if (old.Parent == _owner) old.Parent = null; }
        protected override void ClearItems() { foreach (var c in this) if (c.Parent == _owner) c.Parent = null; base.ClearItems(); }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create("Opacity", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create("InputTransparent", typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create("TranslationX", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create("TranslationY", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create("Scale", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create("Rotation", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create("Style", typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((VisualElement)b).ApplyStyle((Style)n));
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create("IsFocused", typeof(bool), typeof(VisualElement), false);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        /// <summary>
        /// Width and Height only echo WidthRequest and HeightRequest, so they stay -1 until a
        /// request is set. In Xamarin.Forms they are the laid-out size.
        /// </summary>
        public double Width => WidthRequest;
        public double Height => HeightRequest;

        ResourceDictionary _resources;
        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        internal ResourceDictionary ResourcesIfAny => _resources;

        public INavigation Navigation => new NavigationProxy(this);

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Focus takes focus at once and always returns true. Xamarin.Forms instead asks the
        /// platform through FocusChangeRequested and returns false when no renderer handles the
        /// request.
        /// </summary>
        public bool Focus()
        {
            if (IsFocused) return true;
            var page = Screen.FocusOwner;
            if (page != null && page != this) page.Unfocus();
            Screen.FocusOwner = this;
            SetValueCore(IsFocusedProperty, true, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            if (Screen.FocusOwner == this) Screen.FocusOwner = null;
            SetValueCore(IsFocusedProperty, false, true);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        readonly HashSet<BindableProperty> _fromStyle = new HashSet<BindableProperty>();

        /// <summary>
        /// A new or null Style leaves the values of the previous style in place, because nothing
        /// here clears them, whereas Xamarin.Forms unapplies the old style first. Values set
        /// directly still win, since their properties are set but not in _fromStyle.
        /// </summary>
        void ApplyStyle(Style style)
        {
            var setters = new List<Setter>();
            if (style != null) setters.AddRange(style.Setters);
            foreach (var st in setters)
            {
                if (st.Property == null || (IsSet(st.Property) && !_fromStyle.Contains(st.Property))) continue;
                _fromStyle.Add(st.Property);
                SetValueCore(st.Property, st.Value, true);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // The implicit style is looked up once, when the element gets a parent, so a style
            // added to resources later is not applied here. Xamarin.Forms tracks implicit styles
            // the way it tracks dynamic resources.
            if (!IsSet(StyleProperty) && Element.TryFindResource(this, GetType().FullName, out var implicitStyle) && implicitStyle is Style s && s.TargetType.IsInstanceOfType(this))
                ApplyStyle(s);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View), default(Thickness));

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        ElementCollection<GestureRecognizer> _gestures;
        public IList<GestureRecognizer> GestureRecognizers => _gestures ??= new ElementCollection<GestureRecognizer>(this);
        internal IList<GestureRecognizer> GesturesIfAny => _gestures;
        internal override IEnumerable<Element> LogicalChildren => (IEnumerable<Element>)_gestures ?? Enumerable.Empty<Element>();
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create("IsClippedToBounds", typeof(bool), typeof(Layout), false);
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        ElementCollection<T> _children;
        public IList<T> Children => _children ??= CreateChildren();
        internal virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(this);
        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_children ?? Enumerable.Empty<Element>());
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create("Spacing", typeof(double), typeof(StackLayout), 6d);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public sealed class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create("Height", typeof(GridLength), typeof(RowDefinition), GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create("Width", typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    // Row/column definitions take the grid's binding context (they can be bound, e.g. Height to a GridLength).
    public sealed class DefinitionCollection<T> : ObservableCollection<T> where T : BindableObject
    {
        readonly Grid _grid;
        internal DefinitionCollection(Grid grid) { _grid = grid; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); BindableObject.SetInheritedBindingContext(item, _grid.BindingContext); }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create("RowSpacing", typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create("ColumnSpacing", typeof(double), typeof(Grid), 6d);

        public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        DefinitionCollection<RowDefinition> _rows;
        DefinitionCollection<ColumnDefinition> _cols;
        public DefinitionCollection<RowDefinition> RowDefinitions { get => _rows ??= new DefinitionCollection<RowDefinition>(this); set => _rows = value; }
        public DefinitionCollection<ColumnDefinition> ColumnDefinitions { get => _cols ??= new DefinitionCollection<ColumnDefinition>(this); set => _cols = value; }

        internal override ElementCollection<View> CreateChildren() => new GridChildren(this);

        protected override void OnBindingContextChanged()
        {
            foreach (var r in (IEnumerable<BindableObject>)_rows ?? Enumerable.Empty<BindableObject>()) SetInheritedBindingContext(r, BindingContext);
            foreach (var c in (IEnumerable<BindableObject>)_cols ?? Enumerable.Empty<BindableObject>()) SetInheritedBindingContext(c, BindingContext);
            base.OnBindingContextChanged();
        }

        sealed class GridChildren : ElementCollection<View>
        {
            public GridChildren(Grid g) : base(g) { }
        }
    }

    // Grid.Children.Add(view, left, top): the grid's children list places the view.
    public static class GridChildrenExtensions
    {
        public static void Add(this IList<View> children, View view, int left, int top)
        {
            Grid.SetColumn(view, left); Grid.SetRow(view, top); children.Add(view);
        }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) => { if (o is Element oe && oe.Parent == b) oe.Parent = null; ((Element)b).Adopt((Element)n); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : base.LogicalChildren.Append(Content);
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create("HasShadow", typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(float), typeof(Frame), -1f);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Frame), Color.Default);
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }

    public class ScrollView : ContentView { }

    public class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    // Keyed resources; an implicit Style is kept under its target type's full name.
    public class ResourceDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// A second implicit style for the same type silently replaces the first here, whereas
        /// Xamarin.Forms' ResourceDictionary.Add throws ArgumentException on a duplicate key.
        /// </summary>
        public void Add(Style style) => this[style.TargetType.FullName] = style;
        public new object this[string key]
        {
            get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set => base[key] = value;
        }
    }
}
