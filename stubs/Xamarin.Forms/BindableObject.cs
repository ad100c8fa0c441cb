// Stand-in for Xamarin.Forms (core): bindable properties, bindings, converters.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only three modes exist here; Xamarin.Forms also has OneWayToSource and OneTime.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate DefaultCreator;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            // validateValue is accepted but never stored or run, and there is no propertyChanging
            // callback; Xamarin.Forms calls the validator on every set and throws
            // ArgumentException for a value it rejects.
            if (defaultValue == null && returnType.IsValueType) defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Changed = propertyChanged, Coerce = coerceValue, DefaultCreator = defaultValueCreator
            };
        }

        /// <summary>
        /// A default binding mode, validator, coercion or default-value creator cannot be passed
        /// here, although Xamarin.Forms' CreateAttached accepts all of them.
        /// </summary>
        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingPropertyChangedDelegate propertyChanged = null)
            => Create(propertyName, returnType, declaringType, defaultValue, propertyChanged: propertyChanged);

        // Converts a value (string from XAML, number, ...) to the property type.
        internal object ConvertIn(object value)
        {
            if (value == null || ReturnType.IsInstanceOfType(value)) return value;
            if (value is string s)
            {
                var conv = TypeConverter.For(ReturnType);
                if (conv != null) return conv.ConvertFromInvariantString(s);
            }
            var t = Nullable.GetUnderlyingType(ReturnType) ?? ReturnType;
            if (t == typeof(double) && value is string ns && !double.TryParse(ns, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), ns, true), DeclaringType);
            if (t.IsEnum) return value is string es ? Enum.Parse(t, es, true) : Enum.ToObject(t, value);
            if (t == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            return value;
        }

        public override string ToString() => PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject));

        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingBase> _bindings = new Dictionary<BindableProperty, BindingBase>();
        object _context, _inheritedContext;
        bool _contextSet;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => _contextSet ? _context : _inheritedContext;
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
        {
            if (property == BindingContextProperty) return BindingContext;
            if (_values.TryGetValue(property, out var v)) return v;
            if (property.DefaultCreator != null) { v = property.DefaultCreator(this); _values[property] = v; return v; }
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => _values.ContainsKey(property);

        public void SetValue(BindableProperty property, object value)
        {
            if (_bindings.TryGetValue(property, out var b) && b.RealMode(property) == BindingMode.OneWay)
                RemoveBinding(property);
            SetValueCore(property, value, false);
        }

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            if (property == BindingContextProperty) { SetBindingContext(value, true); return; }
            value = property.ConvertIn(value);
            if (property.Coerce != null) value = property.Coerce(this, value);
            var old = GetValue(property);
            bool had = _values.ContainsKey(property);
            if (had && Equals(old, value)) return;
            _values[property] = value;
            if (Equals(old, value)) return;
            // No PropertyChanging event or callback comes before the change here, unlike
            // Xamarin.Forms, which raises one.
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
            if (!fromBinding && _bindings.TryGetValue(property, out var b)) b.TargetChanged(this, property, value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            binding = binding.CloneFor();
            _bindings[targetProperty] = binding;
            binding.Apply(this, targetProperty);
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (_bindings.TryGetValue(property, out var b)) { b.Unapply(); _bindings.Remove(property); }
        }

        internal BindingBase GetBinding(BindableProperty property) => _bindings.TryGetValue(property, out var b) ? b : null;

        internal object InheritedBindingContext => _inheritedContext;

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable != null) bindable.SetBindingContext(value, false);
        }

        void SetBindingContext(object value, bool explicitly)
        {
            var old = BindingContext;
            if (explicitly) { _contextSet = true; _context = value; }
            else _inheritedContext = value;
            if (_bindings.TryGetValue(BindingContextProperty, out var cb) && !explicitly) cb.Apply(this, BindingContextProperty);
            if (ReferenceEquals(old, BindingContext)) return;
            ApplyBindings();
            OnBindingContextChanged();
        }

        internal void ApplyBindings()
        {
            foreach (var kv in new List<KeyValuePair<BindableProperty, BindingBase>>(_bindings))
                if (kv.Key != BindingContextProperty) kv.Value.Apply(this, kv.Key);
        }

        protected virtual void OnBindingContextChanged()
        {
            BindingContextChanged?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(nameof(BindingContext));
        }

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path)
            => self.SetBinding(targetProperty, new Binding(path));
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        internal BindingMode RealMode(BindableProperty p) => Mode == BindingMode.Default ? p.DefaultBindingMode : Mode;
        internal abstract BindingBase CloneFor();
        internal abstract void Apply(BindableObject target, BindableProperty property);
        internal abstract void Unapply();
        internal abstract void TargetChanged(BindableObject target, BindableProperty property, object value);
    }

    // A binding to a path of properties on the source (the BindingContext unless Source is set); follows INotifyPropertyChanged.
    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }

        BindableObject _target;
        BindableProperty _property;
        readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler h)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        bool _updating;

        internal override BindingBase CloneFor() => new Binding(Path, Mode, Converter, Source);

        string[] Parts => string.IsNullOrWhiteSpace(Path) || Path.Trim() == "." ? new string[0] : Path.Trim().Split('.');

        object SourceObject => Source ?? (_property == BindableObject.BindingContextProperty
            ? (_target is Element e && e.Parent != null ? e.Parent.BindingContext : _target.InheritedBindingContext)
            : _target.BindingContext);

        internal override void Apply(BindableObject target, BindableProperty property)
        {
            _target = target; _property = property;
            Unsubscribe();
            var mode = RealMode(property);
            var src = SourceObject;
            var parts = Parts;
            object cur = src;
            bool ok = true;
            for (int i = 0; i < parts.Length; i++)
            {
                if (cur == null) { ok = false; break; }
                if (cur is INotifyPropertyChanged npc)
                {
                    string name = parts[i];
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || e.PropertyName.StartsWith(name + "["))
                            Device.BeginInvokeOnMainThreadIfNeeded(() => { if (_target != null) Apply(_target, _property); });
                    };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                cur = Read(cur, parts[i], out ok);
                if (!ok) break;
            }
            if (src == null && Source == null && parts.Length > 0) { ok = false; }
            object value = ok ? cur : null;
            if (!ok && src == null) value = null;
            // The converter always gets a null parameter and the current UI culture, because this
            // Binding has no ConverterParameter, StringFormat, FallbackValue or TargetNullValue,
            // all of which Xamarin.Forms' Binding has.
            if (Converter != null) value = Converter.Convert(value, property.ReturnType, null, CultureInfo.CurrentUICulture);
            if (!ok && Converter == null) value = property.DefaultValue;
            _updating = true;
            try { target.SetValueCore(property, value, true); }
            catch (Exception) { }
            finally { _updating = false; }
        }

        static object Read(object obj, string part, out bool ok)
        {
            ok = true;
            string name = part; string index = null;
            int br = part.IndexOf('[');
            if (br >= 0) { name = part.Substring(0, br); index = part.Substring(br + 1, part.IndexOf(']') - br - 1); }
            if (name.Length > 0)
            {
                var pi = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (pi == null) { ok = false; return null; }
                obj = pi.GetValue(obj);
            }
            if (index != null && obj != null)
            {
                var ip = obj.GetType().GetProperty("Item");
                if (ip == null) { ok = false; return null; }
                var pt = ip.GetIndexParameters()[0].ParameterType;
                obj = ip.GetValue(obj, new[] { Convert.ChangeType(index, pt, CultureInfo.InvariantCulture) });
            }
            return obj;
        }

        internal override void TargetChanged(BindableObject target, BindableProperty property, object value)
        {
            var mode = RealMode(property);
            if (_updating || mode != BindingMode.TwoWay) return;
            var parts = Parts;
            if (parts.Length == 0) return;
            object cur = SourceObject;
            for (int i = 0; i < parts.Length - 1 && cur != null; i++) cur = Read(cur, parts[i], out _);
            if (cur == null) return;
            var pi = cur.GetType().GetProperty(parts[parts.Length - 1], BindingFlags.Public | BindingFlags.Instance);
            if (pi == null || !pi.CanWrite) return;
            if (Converter != null) value = Converter.ConvertBack(value, pi.PropertyType, null, CultureInfo.CurrentUICulture);
            try
            {
                var t = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                if (value != null && !pi.PropertyType.IsInstanceOfType(value) && value is IConvertible) value = Convert.ChangeType(value, t, CultureInfo.CurrentCulture);
                _updating = true;
                pi.SetValue(cur, value);
            }
            catch (Exception) { }
            finally { _updating = false; }
        }

        void Unsubscribe()
        {
            foreach (var (obj, h) in _subs) obj.PropertyChanged -= h;
            _subs.Clear();
        }

        internal override void Unapply() { Unsubscribe(); _target = null; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Enum)]
    public sealed class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; ConverterType = type; }
        public string ConverterTypeName { get; }
        public Type ConverterType { get; }
    }

    public abstract class TypeConverter
    {
        public virtual object ConvertFromInvariantString(string value) => value;

        static readonly Dictionary<Type, TypeConverter> _cache = new Dictionary<Type, TypeConverter>();
        // The converter named by [TypeConverter] on the type, or null.
        internal static TypeConverter For(Type type)
        {
            lock (_cache)
            {
                if (_cache.TryGetValue(type, out var c)) return c;
                var a = (Nullable.GetUnderlyingType(type) ?? type).GetCustomAttribute<TypeConverterAttribute>();
                c = a == null ? null : (TypeConverter)Activator.CreateInstance(a.ConverterType);
                _cache[type] = c;
                return c;
            }
        }
    }
}
