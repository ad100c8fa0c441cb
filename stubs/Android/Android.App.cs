// Stand-in for Xamarin.Android's Android.App: the application (its package facts read from the APK's
// AndroidManifest.xml), activities, alert dialogs on the screen, and the launcher that starts the main activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; private set; }

        readonly PackageManager packageManager;
        readonly PackageInfo package;
        readonly Android.Views.WindowManager windowManager = new Android.Views.WindowManager();

        // apk: the assembly that embeds AndroidManifest.xml (the app's head).
        internal Application(Assembly apk)
        {
            using var stream = apk.GetManifestResourceStream("AndroidManifest.xml")
                ?? throw new InvalidOperationException(apk.GetName().Name + " has no AndroidManifest.xml");
            var manifest = XDocument.Load(stream).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            package = new PackageInfo
            {
                PackageName = (string)manifest.Attribute("package"),
                VersionName = (string)manifest.Attribute(android + "versionName"),
            };
            packageManager = new PackageManager(package);
            Context = this;
        }

        public override Context ApplicationContext => this;
        public override string PackageName => package.PackageName;
        public override PackageManager PackageManager => packageManager;
        /// <summary>
        /// Only "window" gives a service in this stub and any other name gives null, unlike
        /// Android, where names such as the notification or clipboard service each give their own
        /// manager.
        /// </summary>
        public override Java.Lang.Object GetSystemService(string name) => name == "window" ? windowManager : null;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; internal set; }
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        // Closes this task's activities: the app is gone from the screen.
        public void FinishAffinity() { Screen.Close(); }
    }

    // What Android does when the launcher icon (or a notification) is tapped: the application of the APK, then its
    // MainLauncher activity with the intent, OnCreate.
    public static class ActivityThread
    {
        public static Activity CurrentActivity { get; private set; }

        public static Activity Launch(Assembly apk, Intent intent)
        {
            new Application(apk);
            var type = apk.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            CurrentActivity = activity;
            activity.OnCreate(null);
            return activity;
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        const int ButtonPositive = -1, ButtonNegative = -2;
        string title, message;
        readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new();

        public void SetTitle(string title) { this.title = title; }
        /// <summary>
        /// The icon id is ignored in this stub; Android shows the icon beside the dialog's title.
        /// </summary>
        public void SetIcon(int iconId) { }
        public void SetMessage(string message) { this.message = message; }
        /// <summary>
        /// The flag is ignored in this stub; on Android it decides whether Back or a touch outside
        /// the dialog dismisses it.
        /// </summary>
        public void SetCancelable(bool flag) { }
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons.Add((ButtonPositive, text, handler)); }

        // The dialog is shown on the screen; the button pressed there runs its handler.
        public async void Show()
        {
            var order = buttons.OrderByDescending(b => b.Which).ToList();
            var pressed = await Screen.AlertAsync(title, message, order.Select(b => b.Text).ToArray());
            var button = order.FirstOrDefault(b => b.Text == pressed);
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();
            /// <summary>
            /// Both constructors ignore the context and the theme, which Android uses to style the
            /// dialog.
            /// </summary>
            public Builder(Context context) { }
            public Builder(Context context, int themeResId) { }
            /// <summary>
            /// Each call gives back the same dialog in this stub, unlike Android, whose Create
            /// builds a new dialog every time.
            /// </summary>
            public AlertDialog Create() => dialog;
            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetCancelable(bool flag) { dialog.SetCancelable(flag); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Add((ButtonPositive, text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons.Add((ButtonNegative, text, handler)); return this; }
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }
}
