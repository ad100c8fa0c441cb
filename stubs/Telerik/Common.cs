// Stand-in for Telerik UI for Xamarin: Telerik.XamarinForms.Common (TelerikFont) and the Common.Http namespace.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    public static class TelerikFont
    {
        public static readonly BindableProperty UseEmbeddedFontProperty =
            BindableProperty.CreateAttached("UseEmbeddedFont", typeof(bool), typeof(TelerikFont), false);
    }
}

namespace Telerik.XamarinForms.Common.Http
{
    // The app names this namespace in a using; nothing of it is called.
    internal static class HttpNamespace { }
}
