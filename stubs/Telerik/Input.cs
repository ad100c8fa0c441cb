// Stand-in for Telerik UI for Xamarin: Telerik.XamarinForms.Input (RadButton, RadEntry, BorderStyle, RadAutoCompleteView).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telerik.XamarinForms.Input
{
    // RadButton is a Forms Button: the screen reads and taps it as one.
    public class RadButton : Button { }

    public class BorderStyle
    {
        public Color BorderColor { get; set; }
    }

    public class RadEntry : View, IScreenView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(RadEntry), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadEntry)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)n)));
        public static readonly BindableProperty WatermarkTextProperty = BindableProperty.Create("WatermarkText", typeof(string), typeof(RadEntry), null);
        /// <summary>
        /// WatermarkTextColor, TextColor, Keyboard and BorderStyle are only stored in this stub;
        /// Telerik applies them to the entry's look and to the keyboard it opens.
        /// </summary>
        public static readonly BindableProperty WatermarkTextColorProperty = BindableProperty.Create("WatermarkTextColor", typeof(Color), typeof(RadEntry), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(RadEntry), Color.Default);
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(RadEntry), false);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(RadEntry), Keyboard.Default);
        public static readonly BindableProperty BorderStyleProperty = BindableProperty.Create("BorderStyle", typeof(BorderStyle), typeof(RadEntry), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string WatermarkText { get => (string)GetValue(WatermarkTextProperty); set => SetValue(WatermarkTextProperty, value); }
        public Color WatermarkTextColor { get => (Color)GetValue(WatermarkTextColorProperty); set => SetValue(WatermarkTextColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public BorderStyle BorderStyle { get => (BorderStyle)GetValue(BorderStyleProperty); set => SetValue(BorderStyleProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;

        string IScreenView.ScreenText => string.IsNullOrEmpty(Text) ? (string.IsNullOrEmpty(WatermarkText) ? "" : "(" + WatermarkText + ")")
            : IsPassword ? new string('*', 4) : Text;

        bool IScreenView.ScreenTap() => Focus();

        /// <summary>
        /// Typing sets the whole text at once and never raises Completed, which Telerik raises when
        /// the return key is pressed.
        /// </summary>
        bool IScreenView.ScreenType(string text)
        {
            Focus();
            Text = text;
            Unfocus();
            return true;
        }
    }

    // Suggestions are the ItemsSource items whose TextSearchPath text starts with the typed text,
    // case-insensitive. Choosing one raises SuggestionItemSelected, then sets the text (Plain) or adds a token (Tokens).
    public class RadAutoCompleteView : View, IScreenView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(RadAutoCompleteView), null,
            propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).PickPending());
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(RadAutoCompleteView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).OnTextChanged((string)o, (string)n));
        public static readonly BindableProperty TextSearchPathProperty = BindableProperty.Create("TextSearchPath", typeof(string), typeof(RadAutoCompleteView), null);
        public static readonly BindableProperty DisplayModeProperty = BindableProperty.Create("DisplayMode", typeof(DisplayMode), typeof(RadAutoCompleteView), DisplayMode.Plain);
        public static readonly BindableProperty TokenTemplateProperty = BindableProperty.Create("TokenTemplate", typeof(DataTemplate), typeof(RadAutoCompleteView), null);
        /// <summary>
        /// LoadingTemplate is only stored in this stub; Telerik shows it while suggestions are
        /// being loaded.
        /// </summary>
        public static readonly BindableProperty LoadingTemplateProperty = BindableProperty.Create("LoadingTemplate", typeof(DataTemplate), typeof(RadAutoCompleteView), null);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string TextSearchPath { get => (string)GetValue(TextSearchPathProperty); set => SetValue(TextSearchPathProperty, value); }
        public DisplayMode DisplayMode { get => (DisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public DataTemplate TokenTemplate { get => (DataTemplate)GetValue(TokenTemplateProperty); set => SetValue(TokenTemplateProperty, value); }
        public DataTemplate LoadingTemplate { get => (DataTemplate)GetValue(LoadingTemplateProperty); set => SetValue(LoadingTemplateProperty, value); }

        public ObservableCollection<object> Tokens { get; } = new ObservableCollection<object>();

        public event EventHandler<SuggestionItemSelectedEventArgs> SuggestionItemSelected;
        public event EventHandler<TextChangedEventArgs> TextChanged;

        bool _open;
        string _pending; // a pick waiting for its suggestion to arrive (suggestions loaded after typing)

        public RadAutoCompleteView()
        {
            Tokens.CollectionChanged += (s, e) =>
            {
                foreach (var v in _tokenViews ?? new List<View>()) Realize.Drop(v, this);
                _tokenViews = null;
            };
            Unfocused += (s, e) => _open = false;
        }

        public void ShowSuggestions() => _open = true;
        public void HideSuggestions() => _open = false;

        void OnTextChanged(string oldText, string newText)
        {
            if (IsFocused && !string.IsNullOrEmpty(newText)) _open = true;
            TextChanged?.Invoke(this, new TextChangedEventArgs(newText));
        }

        string ItemText(object item)
        {
            object v = item;
            if (!string.IsNullOrEmpty(TextSearchPath))
                foreach (var p in TextSearchPath.Split('.')) v = v?.GetType().GetProperty(p)?.GetValue(v);
            return v?.ToString() ?? "";
        }

        List<object> Suggestions(string text)
        {
            var all = Snapshot.Of(ItemsSource);
            if (string.IsNullOrEmpty(text)) return all;
            return all.Where(i => ItemText(i).StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        object Match(string text)
        {
            var exact = Snapshot.Of(ItemsSource).Where(i => string.Equals(ItemText(i).Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
            if (exact.Count > 0) return exact[0];
            var some = Suggestions(text);
            return some.Count == 1 ? some[0] : null;
        }

        void Choose(object item)
        {
            _pending = null;
            if (DisplayMode == DisplayMode.Tokens)
            {
                SuggestionItemSelected?.Invoke(this, new SuggestionItemSelectedEventArgs(item));
                Tokens.Add(item);
                Text = string.Empty;
            }
            else
            {
                Text = ItemText(item);
                SuggestionItemSelected?.Invoke(this, new SuggestionItemSelectedEventArgs(item));
            }
            Unfocus();
        }

        // New suggestions arrived: the person waiting for them picks after the page's own work.
        void PickPending()
        {
            if (_pending != null)
                Device.BeginInvokeOnMainThread(() => { if (_pending != null && Match(_pending) is object item) Choose(item); });
        }

        List<View> _tokenViews;

        IEnumerable<Element> IScreenView.ScreenChildren
        {
            get
            {
                if (DisplayMode != DisplayMode.Tokens || TokenTemplate == null) return Enumerable.Empty<Element>();
                return _tokenViews ??= Tokens.ToList().Select(t =>
                {
                    var v = Realize.View(TokenTemplate, t);
                    v.BindingContext = t;
                    v.Parent = this;
                    return v;
                }).ToList();
            }
        }

        string IScreenView.ScreenText
        {
            get
            {
                var s = string.Join(" ", (DisplayMode == DisplayMode.Tokens && TokenTemplate == null ? Tokens.Select(t => "[" + ItemText(t) + "]") : new string[0])
                    .Append(Text).Where(t => !string.IsNullOrEmpty(t)));
                if (_open && IsFocused)
                {
                    var sug = Suggestions(Text).Select(ItemText).ToList();
                    s += (s.Length > 0 ? " " : "") + "v " + (sug.Count == 0 ? "(no suggestions)" : string.Join(" | ", sug.Take(10)) + (sug.Count > 10 ? " | ..." : ""));
                }
                return s;
            }
        }

        bool IScreenView.ScreenTap() => Focus();

        bool IScreenView.ScreenType(string text)
        {
            Focus();
            Text = text;
            Unfocus();
            return true;
        }

        bool IScreenView.ScreenPick(string text)
        {
            Focus();
            var item = Match(text);
            if (item == null)
            {
                Text = text; // typed: the page may load the suggestions now or later
                item = Match(text);
            }
            if (item != null) Choose(item);
            else _pending = text;
            return true;
        }
    }
}

namespace Telerik.XamarinForms.Input.AutoComplete
{
    public enum DisplayMode { Plain, Tokens }

    public class SuggestionItemSelectedEventArgs : EventArgs
    {
        public SuggestionItemSelectedEventArgs(object dataItem) { DataItem = dataItem; }
        public object DataItem { get; }
    }
}
