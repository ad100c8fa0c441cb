// Stand-in for Telerik UI for Xamarin: Telerik.XamarinForms.Common (TelerikFont).
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    public static class TelerikFont
    {
        public static readonly BindableProperty UseEmbeddedFontProperty =
            BindableProperty.CreateAttached("UseEmbeddedFont", typeof(bool), typeof(TelerikFont), false);
    }
}
