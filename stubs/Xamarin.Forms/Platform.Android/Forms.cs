// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init and the activity that hands the Forms application to
// the renderer, here the console screen.
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        // Starts the application on the screen (and, when it is interactive, runs it until it closes).
        protected void LoadApplication(Application application) { Screen.Load(application); }
    }
}
