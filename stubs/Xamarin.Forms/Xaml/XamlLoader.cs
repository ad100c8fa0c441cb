// Stand-in for Xamarin.Forms.Xaml's runtime XAML loader (Extensions.LoadFromXaml): builds the object tree of the
// XAML embedded for a type onto its instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            new XamlLoader(view, callingType.Assembly, new List<object>(), null).Load(XamlLoader.FindXaml(callingType).Root, view);
            return view;
        }
    }

    internal sealed partial class XamlLoader
    {
        internal const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, XDocument> docs = new Dictionary<Type, XDocument>();

        readonly object root;                      // the object whose XAML this is: event handlers live there
        readonly Assembly assembly;                // where clr-namespace types are looked up first
        readonly List<object> stack;               // objects being built, outermost first (resource lookup)
        readonly Dictionary<string, object> scope = new Dictionary<string, object>();
        readonly Dictionary<string, object> outerScope; // DataTemplate content: the page's names for x:Reference
        XElement current;                          // element being built: xmlns prefixes resolve here

        internal XamlLoader(object root, Assembly assembly, List<object> stack, Dictionary<string, object> outerScope)
        {
            this.root = root; this.assembly = assembly; this.stack = stack; this.outerScope = outerScope;
        }

        internal static XDocument FindXaml(Type type)
        {
            lock (docs)
            {
                if (docs.TryGetValue(type, out var found)) return found;
                foreach (var name in type.Assembly.GetManifestResourceNames())
                {
                    if (!name.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)) continue;
                    using (var s = type.Assembly.GetManifestResourceStream(name))
                    {
                        var doc = XDocument.Load(s, LoadOptions.SetLineInfo);
                        if ((string)doc.Root.Attribute(X + "Class") == type.FullName) return docs[type] = doc;
                    }
                }
            }
            throw new XamlParseException("No embedded XAML has x:Class=\"" + type.FullName + "\"");
        }

        internal object Load(XElement e, object instance)
        {
            var o = Build(e, instance);
            if (o != null) NameScopeExtensions.SetNameScope(o, scope);
            return o;
        }

        object Build(XElement e, object instance = null)
        {
            var saved = current;
            current = e;
            try { return BuildCore(e, instance); }
            catch (Exception ex) when (!ex.Message.StartsWith("Position "))
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                var li = (IXmlLineInfo)e;
                throw new XamlParseException($"Position {li.LineNumber}:{li.LinePosition} <{e.Name.LocalName}>: {ex.Message}", ex);
            }
            finally { current = saved; }
        }

        object BuildCore(XElement e, object o)
        {
            string name = e.Name.LocalName;
            var texts = e.Nodes().OfType<XText>().ToList();
            string text = texts.Count > 0 ? string.Concat(texts.Select(t => t.Value)) : null;
            var consumed = new HashSet<string>();
            if (o == null)
            {
                if (IsX(e.Name.Namespace)) return name == "Null" ? null : Convert(text ?? "", XType(name), null, null);
                if (e.Name.NamespaceName == FormsNs && (name == "OnPlatform" || name == "OnIdiom")) return OnValue(e);
                var type = ResolveType(e.Name.Namespace, name) ?? throw new XamlParseException("Type not found: " + e.Name);
                if (type == typeof(DataTemplate) || type.Name == "ControlTemplate") return Template(type, e);
                if (!e.HasElements && text != null && ContentPropertyName(type) == null) return Convert(text.Trim(), type, null, null);
                o = Create(type, e, consumed);
            }
            var xname = (string)e.Attribute(X + "Name");
            if (xname != null)
            {
                scope[xname] = o;
                if (o is Element el && string.IsNullOrEmpty(el.StyleId)) el.StyleId = xname;
            }
            stack.Add(o);
            try
            {
                var children = e.Elements().ToList();
                foreach (var c in children.Where(c => IsPropertyElement(c) && c.Name.LocalName.EndsWith(".Resources"))) PropertyElement(o, c);
                var attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration && !IsX(a.Name.Namespace) && !consumed.Contains(a.Name.LocalName))
                    .OrderBy(a => a.Name.LocalName == "Property" ? 0 : 1); // a Setter's Property before its Value
                foreach (var a in attrs) Attribute(o, a);
                foreach (var c in children)
                {
                    if (!IsPropertyElement(c)) AddContent(o, c);
                    else if (!c.Name.LocalName.EndsWith(".Resources")) PropertyElement(o, c);
                }
                if (!e.HasElements && !string.IsNullOrWhiteSpace(text) && ContentPropertyName(o.GetType()) is string cp) SetMember(o, cp, text.Trim());
            }
            finally { stack.RemoveAt(stack.Count - 1); }
            return o;
        }

        static bool IsX(XNamespace ns) => ns == X || ns.NamespaceName == "http://schemas.microsoft.com/winfx/2006/xaml";
        static bool IsPropertyElement(XElement c) => c.Name.LocalName.Contains(".");

        object Create(Type type, XElement e, HashSet<string> consumed)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            foreach (var c in type.GetConstructors())
            {   // e.g. Style(Type targetType) with TargetType="Label"
                var ps = c.GetParameters();
                var attrs = ps.Select(p => e.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None
                    && string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
                if (attrs.Any(a => a == null)) continue;
                var args = ps.Select((p, i) => Convert(Value(attrs[i].Value, null, p.Name), p.ParameterType, null, null)).ToArray();
                foreach (var a in attrs) consumed.Add(a.Name.LocalName);
                return c.Invoke(args);
            }
            throw new XamlParseException("No usable constructor for " + type.FullName);
        }

        // DataTemplate content is built at each CreateContent, in a name scope of its own.
        object Template(Type type, XElement e)
        {
            var content = e.Elements().FirstOrDefault(c => !IsPropertyElement(c));
            var snapshot = new List<object>(stack);
            Func<object> load = () => content == null ? null
                : new XamlLoader(root, assembly, new List<object>(snapshot), outerScope ?? scope).Load(content, null);
            return Activator.CreateInstance(type, load);
        }

        // OnPlatform / OnIdiom elements resolve at once to the value for Android / Phone, converted to x:TypeArguments.
        object OnValue(XElement e)
        {
            var targ = (string)e.Attribute(X + "TypeArguments");
            var t = targ == null ? typeof(object) : TypeByName(targ);
            // This stub always chooses Android and Phone. Xamarin.Forms instead resolves
            // OnPlatform by Device.RuntimePlatform and OnIdiom by Device.Idiom at run time.
            string want = e.Name.LocalName == "OnPlatform" ? "Android" : "Phone";
            foreach (var on in e.Elements().Where(c => c.Name.LocalName == "On"))
            {
                if (!((string)on.Attribute("Platform") ?? "").Split(',').Any(p => p.Trim() == want)) continue;
                var va = on.Attribute("Value");
                var v = va != null ? Value(va.Value, null, "Value") : on.Elements().Select(c => Build(c)).FirstOrDefault();
                return Convert(v, t, null, null);
            }
            var a = e.Attribute(want) ?? e.Attribute("Default");
            return Convert(a == null ? null : Value(a.Value, null, a.Name.LocalName), t, null, null);
        }

        void Attribute(object o, XAttribute a)
        {
            string n = a.Name.LocalName;
            int dot = n.IndexOf('.');
            if (dot > 0)
            {   // attached property: Grid.Row="1", NavigationPage.HasNavigationBar="False"
                var ns = a.Name.Namespace == XNamespace.None ? current.GetDefaultNamespace() : a.Name.Namespace;
                var owner = ResolveType(ns, n.Substring(0, dot)) ?? throw new XamlParseException("Type not found: " + n.Substring(0, dot));
                string prop = n.Substring(dot + 1);
                SetAttached(o, owner, prop, Value(a.Value, o, prop));
                return;
            }
            if (!a.Value.StartsWith("{") && TryEvent(o, n, a.Value)) return;
            SetMember(o, n, Value(a.Value, o, n));
        }

        void PropertyElement(object o, XElement c)
        {
            var parts = c.Name.LocalName.Split('.');
            var owner = ResolveType(c.Name.Namespace, parts[0]) ?? throw new XamlParseException("Type not found: " + c.Name);
            string prop = parts[1];
            var kids = c.Elements().ToList();
            if (!owner.IsInstanceOfType(o))
            {   // attached, e.g. <telerikPrimitives:RadPopup.Popup>
                foreach (var k in kids) SetAttached(o, owner, prop, Build(k));
                return;
            }
            var pi = FindProperty(o.GetType(), prop);
            foreach (var k in kids)
            {
                var v = Build(k);
                var cur = pi != null && pi.CanRead && pi.GetIndexParameters().Length == 0 ? pi.GetValue(o) : null;
                if (v is ResourceDictionary rd && cur is ResourceDictionary existing && existing != rd)
                    foreach (var kv in rd) existing.Add(kv.Key, kv.Value);
                else if (kids.Count == 1 && (pi == null || v == null || pi.PropertyType.IsInstanceOfType(v) || v is BindingBase || v is string))
                    SetMember(o, prop, v);
                else
                {
                    if (cur == null)
                    {
                        if (pi == null || !pi.CanWrite) throw new XamlParseException($"Cannot add to {prop} of {o.GetType().Name}");
                        pi.SetValue(o, cur = Activator.CreateInstance(pi.PropertyType));
                    }
                    AddTo(cur, v, k);
                }
            }
        }

        void AddContent(object o, XElement c)
        {
            var v = Build(c);
            var cp = o is ResourceDictionary ? null : ContentPropertyName(o.GetType());
            if (cp == null) { AddTo(o, v, c); return; }
            var pi = FindProperty(o.GetType(), cp);
            var cur = pi != null && pi.CanRead ? pi.GetValue(o) : null;
            if (pi != null && v != null && !pi.PropertyType.IsInstanceOfType(v) && cur is IEnumerable && !(cur is string)) AddTo(cur, v, c);
            else SetMember(o, cp, v);
        }

        void AddTo(object coll, object v, XElement kid)
        {
            if (coll is ResourceDictionary rd)
            {
                var key = (string)kid?.Attribute(X + "Key") ?? (v is Style st ? st.TargetType.FullName : throw new XamlParseException("Resource without x:Key"));
                rd.Add(key, v);
                return;
            }
            var add = coll.GetType().GetMethods().Concat(coll.GetType().GetInterfaces().SelectMany(i => i.GetMethods()))
                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && (v == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(v)));
            if (add != null) add.Invoke(coll, new[] { v });
            else if (coll is IList l) l.Add(v);
            else throw new XamlParseException($"Cannot add {v?.GetType().Name} to {coll.GetType().Name}");
        }

        static string ContentPropertyName(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetCustomAttribute<ContentPropertyAttribute>(false) is ContentPropertyAttribute a) return a.Name;
            return null;
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetProperties(All | BindingFlags.Instance).FirstOrDefault(p => p.Name == name) is PropertyInfo p) return p;
            return null;
        }

        static BindableProperty FindBindable(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                if (t.GetField(name + "Property", All | BindingFlags.Static) is FieldInfo f && typeof(BindableProperty).IsAssignableFrom(f.FieldType))
                    return (BindableProperty)f.GetValue(null);
            return null;
        }

        void SetMember(object o, string name, object value)
        {
            if (o is Setter setter)
            {
                if (name == "Property" && value is string s) { setter.Property = SetterProperty(s); return; }
                if (name == "Value" && setter.Property != null && !(value is BindingBase) && !(value is DynamicRef))
                { setter.Value = Convert(value, setter.Property.ReturnType, null, null); return; }
            }
            var pi = FindProperty(o.GetType(), name);
            var bp = FindBindable(o.GetType(), name);
            if (bp != null && o is BindableObject bo) { Apply(bo, bp, value, pi); return; }
            if (pi == null || !pi.CanWrite) throw new XamlParseException($"No settable property {name} on {o.GetType().Name}");
            if (value is BindingBase) throw new XamlParseException($"{name} on {o.GetType().Name} is not a bindable property");
            if (value is DynamicRef d) value = FindResource(d.Key, false);
            pi.SetValue(o, Convert(value, pi.PropertyType, pi, o));
        }

        void SetAttached(object o, Type owner, string prop, object value)
        {
            var bp = FindBindable(owner, prop);
            if (bp != null && o is BindableObject bo) { Apply(bo, bp, value, null); return; }
            var m = owner.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .FirstOrDefault(x => x.Name == "Set" + prop && x.GetParameters().Length == 2);
            if (m != null) { m.Invoke(null, new[] { o, Convert(value, m.GetParameters()[1].ParameterType, m, o) }); return; }
            if (owner.IsInstanceOfType(o)) { SetMember(o, prop, value); return; }
            throw new XamlParseException($"No attached property {owner.Name}.{prop}");
        }

        void Apply(BindableObject bo, BindableProperty bp, object value, PropertyInfo pi)
        {
            if (value is BindingBase b) bo.SetBinding(bp, b);
            else if (value is DynamicRef d)
            {
                var m = bo.GetType().GetMethod("SetDynamicResource", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new[] { typeof(BindableProperty), typeof(string) }, null);
                if (m != null) m.Invoke(bo, new object[] { bp, d.Key });
                else if (FindResource(d.Key, false) is object v) bo.SetValue(bp, Convert(v, bp.ReturnType, pi, bo));
            }
            else bo.SetValue(bp, Convert(value, bp.ReturnType, pi, bo));
        }

        // Setter Property="FontFamily": the bindable property of the enclosing Style's TargetType (or "Type.Name").
        BindableProperty SetterProperty(string s)
        {
            int d = s.LastIndexOf('.');
            var t = d > 0 ? TypeByName(s.Substring(0, d))
                : stack.OfType<Style>().LastOrDefault()?.TargetType ?? throw new XamlParseException("Setter outside a Style");
            string n = d > 0 ? s.Substring(d + 1) : s;
            return FindBindable(t, n) ?? throw new XamlParseException($"No bindable property {n} on {t.Name}");
        }

        bool TryEvent(object o, string name, string handler)
        {
            EventInfo ev = null;
            for (var t = o.GetType(); t != null && ev == null; t = t.BaseType) ev = t.GetEvent(name, All | BindingFlags.Instance);
            if (ev == null) return false;
            MethodInfo mi = null;
            for (var t = root.GetType(); t != null && mi == null; t = t.BaseType)
                mi = t.GetMethods(All | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault(m => m.Name == handler && m.GetParameters().Length == 2);
            if (mi == null) throw new XamlParseException($"No method {handler} on {root.GetType().Name} for event {name}");
            var del = mi.IsStatic ? Delegate.CreateDelegate(ev.EventHandlerType, mi) : Delegate.CreateDelegate(ev.EventHandlerType, root, mi);
            ev.GetAddMethod(true).Invoke(o, new object[] { del });
            return true;
        }

        // StaticResource: the resources of the objects being built (innermost first), their parents, then the application's.
        internal object FindResource(string key, bool required)
        {
            for (int i = stack.Count - 1; i >= 0; i--)
                if (TryResource(stack[i], key, out var v)) return v;
            for (var p = (stack.Count > 0 ? stack[0] : root) as Element; p != null; p = p.Parent)
                if (TryResource(p, key, out var v)) return v;
            if (Application.Current is Application app && TryResource(app, key, out var av)) return av;
            if (required) throw new XamlParseException("StaticResource not found for key " + key);
            return null;
        }

        static bool TryResource(object o, string key, out object v)
        {
            v = null;
            var rd = o as ResourceDictionary ?? (o is VisualElement ve ? ve.ResourcesIfAny : o is Application a ? a.ResourcesIfAny : null);
            return rd != null && rd.TryGetValue(key, out v);
        }
    }

    internal sealed class DynamicRef
    {
        internal DynamicRef(string key) { Key = key; }
        internal string Key { get; }
    }
}
