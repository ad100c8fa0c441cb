using Xamarin.Forms;

namespace MelteNo.HelpDesk.CustomControls
{
    // An SVG picture embedded in this assembly, named by its manifest resource id.
    public class Icon : ContentView
    {
        /// <summary>
        /// Expects the full, namespace-qualified manifest resource name. Defaults to null.
        /// </summary>
        public static readonly BindableProperty ResourceIdProperty = BindableProperty.Create(nameof(ResourceId), typeof(string), typeof(Icon), default(string));

        public string ResourceId
        {
            get => (string)GetValue(ResourceIdProperty);
            set => SetValue(ResourceIdProperty, value);
        }
    }
}
