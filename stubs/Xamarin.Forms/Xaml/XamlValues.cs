// Stand-in for Xamarin.Forms.Xaml's markup extensions ({Binding}, {StaticResource}, {x:Static}, ...), type resolution
// of xmlns and the type conversions of attribute values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    internal sealed partial class XamlLoader
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        sealed class Markup
        {
            public string Name;
            public List<KeyValuePair<string, object>> Args = new List<KeyValuePair<string, object>>(); // key null: positional
        }

        object Value(string raw, object target, string prop)
        {
            if (raw.StartsWith("{}")) return raw.Substring(2);
            if (!raw.StartsWith("{")) return raw;
            int i = 0;
            return Eval(Parse(raw, ref i), target, prop);
        }

        static Markup Parse(string s, ref int i)
        {
            var m = new Markup();
            int st = ++i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',') i++;
            m.Name = s.Substring(st, i - st);
            while (true)
            {
                while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == ',')) i++;
                if (i >= s.Length) throw new XamlParseException("Unterminated markup extension: " + s);
                if (s[i] == '}') { i++; return m; }
                var v = Token(s, ref i);
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                if (i < s.Length && s[i] == '=' && v is string key)
                {
                    i++;
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    m.Args.Add(new KeyValuePair<string, object>(key, Token(s, ref i)));
                }
                else m.Args.Add(new KeyValuePair<string, object>(null, v));
            }
        }

        static object Token(string s, ref int i)
        {
            if (s[i] == '{') return Parse(s, ref i);
            var sb = new StringBuilder();
            if (s[i] == '\'' || s[i] == '"')
            {
                char q = s[i++];
                for (; i < s.Length && s[i] != q; i++) sb.Append(s[i] == '\\' && i + 1 < s.Length ? s[++i] : s[i]);
                i++;
                return sb.ToString();
            }
            for (; i < s.Length && s[i] != ',' && s[i] != '}' && s[i] != '='; i++) sb.Append(s[i] == '\\' && i + 1 < s.Length ? s[++i] : s[i]);
            return sb.ToString().Trim();
        }

        object Eval(Markup m, object target, string prop)
        {
            int c = m.Name.IndexOf(':');
            var ns = c < 0 ? current.GetDefaultNamespace() : current.GetNamespaceOfPrefix(m.Name.Substring(0, c));
            if (ns == null) throw new XamlParseException("Unknown xmlns prefix in {" + m.Name + "}");
            string n = m.Name.Substring(c + 1);
            string Arg(string key)
            {
                var a = m.Args.FirstOrDefault(x => x.Key == key || x.Key == null);
                return a.Value is Markup mm ? (string)Eval(mm, target, prop) : (string)a.Value;
            }
            if (IsX(ns))
                switch (n)
                {
                    case "Null": return null;
                    case "Type": return TypeByName(Arg("TypeName"));
                    case "Static": return StaticMember(Arg("Member"));
                    case "Reference":
                        var name = Arg("Name");
                        if (scope.TryGetValue(name, out var r) || outerScope != null && outerScope.TryGetValue(name, out r)) return r;
                        throw new XamlParseException("x:Reference: no element named " + name);
                }
            if (ns.NamespaceName == FormsNs)
                switch (n)
                {
                    // Always picks the Android value, or Default if there is none, unlike
                    // Xamarin.Forms, which picks the value for the platform the app runs on.
                    case "OnPlatform": return Pick(m, "Android", target, prop);
                    // Always picks the Phone value, or Default if there is none, unlike
                    // Xamarin.Forms, which picks the value for the running device's idiom.
                    case "OnIdiom": return Pick(m, "Phone", target, prop);
                    case "DynamicResource": return new DynamicRef(Arg("Key"));
                }
            var type = ResolveType(ns, n + "Extension") ?? ResolveType(ns, n) ?? throw new XamlParseException("Markup extension not found: " + m.Name);
            var o = Activator.CreateInstance(type, true);
            if (o is BindingBase && !m.Args.Any(a => a.Key == null || a.Key == "Path")) SetMember(o, "Path", ".");
            foreach (var a in m.Args)
            {
                var key = a.Key ?? (o is BindingBase ? "Path" : ContentPropertyName(type)
                    ?? type.GetProperties().Single(p => p.CanWrite).Name);
                SetMember(o, key, a.Value is Markup mm ? Eval(mm, o, key) : a.Value);
            }
            return o is IMarkupExtension mx ? mx.ProvideValue(new XamlServiceProvider(this)) : o;
        }

        object Pick(Markup m, string want, object target, string prop)
        {
            var a = m.Args.FirstOrDefault(x => x.Key == want);
            if (a.Key == null) a = m.Args.FirstOrDefault(x => x.Key == "Default");
            return a.Value is Markup mm ? Eval(mm, target, prop) : a.Value;
        }

        object StaticMember(string s)
        {
            int d = s.LastIndexOf('.');
            var t = TypeByName(s.Substring(0, d));
            string n = s.Substring(d + 1);
            const BindingFlags f = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            if (t.GetField(n, f) is FieldInfo fi) return fi.GetValue(null);
            if (t.GetProperty(n, f) is PropertyInfo pi) return pi.GetValue(null);
            throw new XamlParseException("x:Static: no member " + s);
        }

        // "prefix:Name" (or "Name" in the default xmlns) as a type.
        Type TypeByName(string s)
        {
            int c = s.IndexOf(':');
            var ns = c < 0 ? current.GetDefaultNamespace() : current.GetNamespaceOfPrefix(s.Substring(0, c));
            return (ns == null ? null : ResolveType(ns, s.Substring(c + 1))) ?? throw new XamlParseException("Type not found: " + s);
        }

        static Type XType(string n)
        {
            switch (n)
            {
                case "String": return typeof(string);
                case "Object": return typeof(object);
                case "Boolean": return typeof(bool);
                case "Char": return typeof(char);
                case "Byte": return typeof(byte);
                case "Int16": return typeof(short);
                case "Int32": return typeof(int);
                case "Int64": return typeof(long);
                case "Single": return typeof(float);
                case "Double": return typeof(double);
                case "Decimal": return typeof(decimal);
                case "TimeSpan": return typeof(TimeSpan);
                case "DateTime": return typeof(DateTime);
                case "Uri": return typeof(Uri);
                default: throw new XamlParseException("Unknown x:" + n);
            }
        }

        // Forms xmlns: namespace Xamarin.Forms (or .Xaml) of this assembly; clr-namespace:NS;assembly=A: NS.Name in any
        // loaded or referenced assembly (the stand-ins' assembly names differ from the real ones).
        Type ResolveType(XNamespace ns, string name)
        {
            if (IsX(ns)) return XType(name);
            string nsn = ns.NamespaceName, key = nsn + "|" + name;
            lock (types) if (types.TryGetValue(key, out var known)) return known;
            Type t = null;
            if (nsn == FormsNs)
            {
                var forms = typeof(Element).Assembly;
                t = forms.GetType("Xamarin.Forms." + name) ?? forms.GetType("Xamarin.Forms.Xaml." + name);
            }
            else if (nsn.StartsWith("clr-namespace:") || nsn.StartsWith("using:"))
            {
                string full = nsn.Substring(nsn.IndexOf(':') + 1).Split(';')[0].Trim() + "." + name;
                t = assembly.GetType(full) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(x => x != null);
                foreach (var an in assembly.GetReferencedAssemblies())
                {
                    if (t != null) break;
                    try { t = Assembly.Load(an).GetType(full); } catch (Exception) { }
                }
            }
            lock (types) types[key] = t;
            return t;
        }

        internal object Convert(object v, Type t, MemberInfo m, object target)
        {
            if (v == null) return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsInstanceOfType(v)) return v;
            if (v is string s) return FromString(s, t, m, target);
            if (Implicit(t, v.GetType()) is MethodInfo op) return op.Invoke(null, new[] { v });
            if (v is IConvertible && (t.IsPrimitive || t == typeof(decimal) || t == typeof(string))) return System.Convert.ChangeType(v, t, Inv);
            return v;
        }

        static MethodInfo Implicit(Type to, Type from) =>
            to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(from.GetMethods(BindingFlags.Public | BindingFlags.Static))
              .FirstOrDefault(x => x.Name == "op_Implicit" && to.IsAssignableFrom(x.ReturnType) && x.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        object FromString(string s, Type t, MemberInfo m, object target)
        {
            if (ViaTypeConverter(s, t, m, out var r)) return r;
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(bool)) return bool.Parse(s.Trim());
            if (t == typeof(char)) return s[0];
            if (t.IsPrimitive || t == typeof(decimal))
            {   // FontSize="Large"
                if (t == typeof(double) && !double.TryParse(s, NumberStyles.Float, Inv, out _) && Enum.TryParse(s.Trim(), true, out NamedSize size))
                    return Device.GetNamedSize(size, target is Element ? target.GetType() : typeof(Label));
                return System.Convert.ChangeType(s.Trim(), t, Inv);
            }
            if (t == typeof(Color)) return ParseColor(s);
            if (t == typeof(GridLength)) return ParseGridLength(s);
            if (t == typeof(Type)) return TypeByName(s.Trim());
            if (t == typeof(DateTime)) return DateTime.Parse(s, Inv);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, Inv);
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (typeof(IEnumerable<RowDefinition>).IsAssignableFrom(t) || typeof(IEnumerable<ColumnDefinition>).IsAssignableFrom(t))
            {   // RowDefinitions="Auto,*,2*"
                var coll = (m as PropertyInfo)?.GetValue(target) ?? Activator.CreateInstance(t);
                bool rows = typeof(IEnumerable<RowDefinition>).IsAssignableFrom(t);
                foreach (var p in s.Split(','))
                    AddTo(coll, rows ? (object)new RowDefinition { Height = ParseGridLength(p) } : new ColumnDefinition { Width = ParseGridLength(p) }, null);
                return coll;
            }
            if (StaticNamed(t, s) is object named) return named; // LayoutOptions.FillAndExpand, Keyboard.Numeric ...
            if (Implicit(t, typeof(string)) is MethodInfo op) return op.Invoke(null, new object[] { s }); // ImageSource from a file name
            var parts = s.Split(',');
            var nums = parts.Select(p => double.TryParse(p, NumberStyles.Float, Inv, out var d) ? (double?)d : null).ToArray();
            if (nums.All(x => x != null))
            {   // Thickness "1" / "1,2" / "1,2,3,4", CornerRadius, Rectangle ...
                var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == nums.Length
                    && c.GetParameters().All(p => p.ParameterType.IsPrimitive && p.ParameterType != typeof(bool)));
                if (ctor != null)
                    return ctor.Invoke(ctor.GetParameters().Select((p, i) => System.Convert.ChangeType(nums[i].Value, p.ParameterType, Inv)).ToArray());
                if (nums.Length == 1 && Implicit(t, typeof(double)) is MethodInfo opd) return opd.Invoke(null, new object[] { nums[0].Value });
            }
            throw new XamlParseException($"Cannot convert \"{s}\" to {t.Name}");
        }

        static object StaticNamed(Type t, string s)
        {
            s = s.Trim();
            const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            if (t.GetField(s, f) is FieldInfo fi && t.IsAssignableFrom(fi.FieldType)) return fi.GetValue(null);
            if (t.GetProperty(s, f) is PropertyInfo pi && t.IsAssignableFrom(pi.PropertyType)) return pi.GetValue(null);
            return null;
        }

        // [TypeConverter] on the property or the type (Xamarin's or System.ComponentModel's): ConvertFromInvariantString.
        bool ViaTypeConverter(string s, Type t, MemberInfo m, out object r)
        {
            r = null;
            foreach (var p in new[] { m, t })
            {
                if (p == null) continue;
                foreach (var a in System.Attribute.GetCustomAttributes(p, true).Where(x => x.GetType().Name == "TypeConverterAttribute"))
                {
                    var name = a.GetType().GetProperty("ConverterTypeName")?.GetValue(a) as string;
                    var ct = string.IsNullOrEmpty(name) ? null
                        : Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(name)).FirstOrDefault(x => x != null);
                    var mi = ct?.GetMethod("ConvertFromInvariantString", new[] { typeof(string) });
                    if (mi == null || ct.IsAbstract) continue;
                    r = mi.Invoke(Activator.CreateInstance(ct), new object[] { s });
                    return true;
                }
            }
            return false;
        }

        static Color ParseColor(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
            {   // #RGB #ARGB #RRGGBB #AARRGGBB
                var h = s.Substring(1);
                if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
                if (h.Length == 6) h = "FF" + h;
                uint v = uint.Parse(h, NumberStyles.HexNumber, Inv);
                return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
            }
            if (StaticNamed(typeof(Color), s) is Color named) return named;
            var dc = System.Drawing.Color.FromName(s);
            if (dc.IsKnownColor) return new Color(dc.R / 255.0, dc.G / 255.0, dc.B / 255.0, dc.A / 255.0);
            throw new XamlParseException($"Cannot convert \"{s}\" to Color");
        }

        static GridLength ParseGridLength(string s)
        {
            s = s.Trim();
            if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), Inv), GridUnitType.Star);
            return new GridLength(double.Parse(s, Inv), GridUnitType.Absolute);
        }
    }
}
