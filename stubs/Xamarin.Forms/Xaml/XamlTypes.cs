// Stand-in for Xamarin.Forms.Xaml: markup extension interfaces, XamlCompilation, XamlParseException, StaticResourceExtension.
using System;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    /// <summary>
    /// Only Compile exists in this stub; the real Xamarin.Forms enum also has Skip.
    /// </summary>
    public enum XamlCompilationOptions { Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// This stub discards the option, unlike Xamarin.Forms, which keeps it in the attribute's
        /// XamlCompilationOptions property.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    [ContentProperty("Key")]
    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null) throw new XamlParseException("StaticResource: no Key");
            return ((XamlServiceProvider)serviceProvider).Loader.FindResource(Key, true);
        }
    }

    // What the loader hands to ProvideValue: the loader (for resource lookup).
    internal sealed class XamlServiceProvider : IServiceProvider
    {
        internal XamlServiceProvider(XamlLoader loader) { Loader = loader; }
        internal XamlLoader Loader { get; }
        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
    }
}
