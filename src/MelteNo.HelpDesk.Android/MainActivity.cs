/*
 * Starts the app on Android. The assembly attribute registers AndroidUtils with DependencyService,
 * and OnCreate hands the activity to the current-activity plugin, then initialises Xamarin.Forms
 * before loading the shared App.
 */
using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(MelteNo.HelpDesk.Droid.Helper.AndroidUtils))]

namespace MelteNo.HelpDesk.Droid
{
    [Activity(Label = "HelpDesk", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            CrossCurrentActivity.Current.Init(this, bundle);
            Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
