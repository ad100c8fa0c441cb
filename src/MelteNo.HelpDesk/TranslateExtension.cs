/*
 * XAML markup extension that looks up Text as a key in the AppResources resource set, using the
 * culture saved under the "Language" preference.
 */
using MelteNo.HelpDesk.Resx;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        string ResourceId = "MelteNo.HelpDesk.Resx.AppResources";

        /// <summary>
        /// The culture is fixed when the extension is created. An empty preference gives the
        /// invariant culture, so the neutral resources are used.
        /// </summary>
        readonly CultureInfo ci = new CultureInfo(Preferences.Get("Language",string.Empty));

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                // Null Text yields null, a missing key yields null from GetString, and any
                // exception during lookup yields an empty string.
                if (Text == null)
                    return null;

                ResourceManager resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);

                var translation = resmgr.GetString(Text, ci);

                return translation;
            }
            catch(Exception ex)
            {
                return "";
            }
        }
    }
}
