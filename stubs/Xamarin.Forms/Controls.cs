// Stand-in for Xamarin.Forms (core): the standard controls, gestures and templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, TailTruncation }
    [Flags] public enum FontAttributes { None = 0, Bold = 1 }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum Aspect { AspectFit, Fill }
    public enum ReturnType { Default, Done, Search, Send }

    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Span), "");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Span), Color.Default);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }

    [ContentProperty("Spans")]
    public class FormattedString : Element
    {
        readonly ElementCollection<Span> _spans;
        public FormattedString() { _spans = new ElementCollection<Span>(this); }
        public IList<Span> Spans => _spans;
        internal override IEnumerable<Element> LogicalChildren => _spans;
        public override string ToString() => string.Concat(_spans.Select(s => s.Text));
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label), null);
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create("FormattedText", typeof(FormattedString), typeof(Label), null,
            propertyChanged: (b, o, n) => ((Element)b).Adopt((Element)n));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Label), 14d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Label), FontAttributes.None);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(Label), null);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create("VerticalTextAlignment", typeof(TextAlignment), typeof(Label), TextAlignment.Start);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create("LineBreakMode", typeof(LineBreakMode), typeof(Label), LineBreakMode.WordWrap);
        public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create("MaxLines", typeof(int), typeof(Label), -1);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        internal override IEnumerable<Element> LogicalChildren => FormattedText == null ? base.LogicalChildren : base.LogicalChildren.Append(FormattedText);
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Button), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Button), null,
            propertyChanged: (b, o, n) => ((Button)b).CommandChanged((ICommand)o, (ICommand)n));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(Button), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Button), 14d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(int), typeof(Button), -1);
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(Button), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Button), default(Thickness));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        public event EventHandler Clicked;

        void CommandChanged(ICommand o, ICommand n)
        {
            if (o != null) o.CanExecuteChanged -= OnCanExecuteChanged;
            if (n != null) n.CanExecuteChanged += OnCanExecuteChanged;
            OnCanExecuteChanged(this, EventArgs.Empty);
        }
        void OnCanExecuteChanged(object s, EventArgs e) => IsEnabled = Command?.CanExecute(CommandParameter) ?? true;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(ImageButton), null);
        /// <summary>
        /// Unlike Button above and the Xamarin.Forms ImageButton, setting Command here subscribes
        /// to nothing, so IsEnabled never follows the command's CanExecute.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(ImageButton), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ImageButton), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(ImageButton), default(Thickness));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public event EventHandler Clicked;
        public void SendClicked()
        {
            if (!IsEnabled) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create("Aspect", typeof(Aspect), typeof(Image), Aspect.AspectFit);
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static implicit operator ImageSource(string source) =>
            source == null ? null : Uri.TryCreate(source, UriKind.Absolute, out var u) && u.Scheme.StartsWith("http") ? FromUri(u) : FromFile(source);
    }
    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
    }
    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override string ToString() => Uri?.ToString();
    }
    public sealed class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => (ImageSource)value;
    }

    [Flags] public enum KeyboardFlags { None = 0, CapitalizeCharacter = 16 }

    [TypeConverter(typeof(KeyboardTypeConverter))]
    public class Keyboard
    {
        readonly string _name;
        Keyboard(string name) { _name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Create(KeyboardFlags flags) => new Keyboard("Custom " + flags) { Flags = flags };
        public KeyboardFlags Flags { get; private set; }
        public override string ToString() => _name;
    }
    public sealed class KeyboardTypeConverter : TypeConverter
    {
        /// <summary>
        /// Only Keyboard.Default exists in this stub. An unknown name falls back to it, whereas the
        /// Xamarin.Forms converter throws InvalidOperationException. For example,
        /// "Keyboard.Numeric" strips to "Numeric", finds no property and gives Default. A null
        /// value throws NullReferenceException at Trim.
        /// </summary>
        public override object ConvertFromInvariantString(string value) =>
            typeof(Keyboard).GetProperty(value.Trim().Replace("Keyboard.", ""))?.GetValue(null) ?? Keyboard.Default;
    }

    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the new text is carried; the Xamarin.Forms args also carry OldTextValue.
        /// </summary>
        public TextChangedEventArgs(string newTextValue) { NewTextValue = newTextValue; }
        public string NewTextValue { get; }
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)n)));
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(InputView), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(InputView), Color.Default);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(InputView), Keyboard.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        /// <summary>
        /// Nothing in this stub raises Completed, whereas Xamarin.Forms raises it when the user
        /// finishes editing.
        /// </summary>
        public event EventHandler Completed;
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(Entry), false);
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create("ReturnType", typeof(ReturnType), typeof(Entry), ReturnType.Default);
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
    }

    public class Editor : InputView { }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = BindableProperty.Create("OnColor", typeof(Color), typeof(Switch), Color.Default);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class DateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the new date is carried; the Xamarin.Forms args also carry OldDate.
        /// </summary>
        public DateChangedEventArgs(DateTime newDate) { NewDate = newDate; }
        public DateTime NewDate { get; }
    }

    public class DatePicker : View
    {
        /// <summary>
        /// Coercion here only drops the time of day, because this stub has no MinimumDate or
        /// MaximumDate; Xamarin.Forms also clamps the date between those two.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create("Date", typeof(DateTime), typeof(DatePicker), default(DateTime), BindingMode.TwoWay,
            coerceValue: (b, v) => ((DateTime)v).Date, defaultValueCreator: b => DateTime.Today,
            propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)n)));
        public static readonly BindableProperty FormatProperty = BindableProperty.Create("Format", typeof(string), typeof(DatePicker), "d");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(DatePicker), Color.Default);
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Picker), null);
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(Picker), null,
            propertyChanged: (b, o, n) => ((Picker)b).SelectedIndex = -1);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).IndexChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(Picker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Picker)b).ItemChanged(n));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Picker), Color.Default);
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public IList<string> Items { get; } = new List<string>();

        internal IList Choices => ItemsSource ?? (IList)Items;
        // The text shown for an item: its ToString().
        internal string DisplayOf(object item) => item?.ToString();
        void IndexChanged()
        {
            var list = Choices;
            SelectedItem = SelectedIndex >= 0 && SelectedIndex < list.Count ? list[SelectedIndex] : null;
        }
        void ItemChanged(object item) { SelectedIndex = item == null ? -1 : Choices.IndexOf(item); }
    }

    public class GestureRecognizer : Element { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer), null);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Tapped;
        internal void SendTapped(View sender)
        {
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
            // Handlers get EventArgs.Empty here, whereas Xamarin.Forms passes a TappedEventArgs
            // that carries CommandParameter.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public class DataTemplate
    {
        readonly Func<object> _create;
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { _create = loadTemplate; }
        public DataTemplate(Type type) { _create = () => Activator.CreateInstance(type); }
        /// <summary>
        /// With no loader this returns null, whereas Xamarin.Forms throws
        /// InvalidOperationException.
        /// </summary>
        public object CreateContent() => _create?.Invoke();
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;
        public Command(Action execute) : this(_ => execute()) { }
        public Command(Action execute, Func<bool> canExecute) : this(_ => execute(), _ => canExecute()) { }
        /// <summary>
        /// No constructor checks execute for null. A null action fails only at Execute, with
        /// NullReferenceException, whereas Xamarin.Forms' Command throws ArgumentNullException when
        /// it is constructed.
        /// </summary>
        public Command(Action<object> execute) { _execute = execute; }
        public Command(Action<object> execute, Func<object, bool> canExecute) { _execute = execute; _canExecute = canExecute; }
        /// <summary>
        /// Nothing here raises CanExecuteChanged, and there is no ChangeCanExecute as in
        /// Xamarin.Forms. So a Button holding this command checks CanExecute only when its Command
        /// is set.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => _execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(Cast(o))) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Cast(o)), o => canExecute(Cast(o))) { }
        /// <summary>
        /// A parameter of another type goes through Convert.ChangeType, so a string "5" reaches a
        /// Command&lt;int&gt; as 5, and null becomes default(T). Xamarin.Forms' Command&lt;T&gt;
        /// does no conversion and skips a parameter that is not a T.
        /// </summary>
        static T Cast(object o) => o == null ? default(T) : o is T t ? t : (T)Convert.ChangeType(o, typeof(T));
    }

    // Animations finish at once with the final value.
    public static class ViewExtensions
    {
        static Task<bool> Done() => Task.FromResult(false);
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, object easing = null) { view.TranslationX = x; view.TranslationY = y; return Done(); }
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, object easing = null) { view.Rotation = rotation; return Done(); }
    }
}
