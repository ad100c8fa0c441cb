// Stand-in for Xamarin.Forms.NameScopeExtensions: the x:Name scope of each loaded XAML root (and of each DataTemplate content).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        static readonly ConditionalWeakTable<object, Dictionary<string, object>> scopes = new ConditionalWeakTable<object, Dictionary<string, object>>();

        internal static void SetNameScope(object root, Dictionary<string, object> scope)
        {
            scopes.Remove(root);
            scopes.Add(root, scope);
        }

        // The scope of the nearest XAML root at or above the element.
        public static T FindByName<T>(this Element element, string name)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (scopes.TryGetValue(e, out var scope))
                    return scope.TryGetValue(name, out var o) ? (T)o : default(T);
            return default(T);
        }
    }
}
