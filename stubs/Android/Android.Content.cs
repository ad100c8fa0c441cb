// Stand-in for Xamarin.Android's Android.Content, Android.Content.PM, Android.Net.Uri, Android.Provider.Settings and
// AndroidX.Core.Content: contexts, intents (an opened file is shown on the screen), the installed package's facts from
// its manifest, and the device's ANDROID_ID, made once and kept in the device folder.
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms.Internals;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => ApplicationContext.PackageName;
        public virtual PM.PackageManager PackageManager => ApplicationContext.PackageManager;
        public virtual Java.Lang.Object GetSystemService(string name) => ApplicationContext.GetSystemService(name);
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        // The system resolves the intent: a chooser is answered with its target, a file view opens on the screen.
        public virtual void StartActivity(Intent intent)
        {
            // Android starts the activity that resolves the intent. This stub starts none and only
            // prints a viewed file's path and type.
            if (intent.Action == Intent.ActionChooser)
                intent = intent.Target;
            if (intent.Action == Intent.ActionView && intent.Data != null)
                Screen.Print($"OPEN {intent.Data.FilePath} ({intent.Type})");
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, NoHistory = 0x40000000, NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionMain = "android.intent.action.MAIN";
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        internal Intent Target;

        public Intent(string action) { Action = action; }
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;
        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser) { Target = target };
    }

    public class ContentResolver : Java.Lang.Object { }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum PackageInfoFlags { }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        readonly PackageInfo installed;
        internal PackageManager(PackageInfo installed) { this.installed = installed; }
        /// <summary>
        /// Android throws PackageManager.NameNotFoundException here, not InvalidOperationException,
        /// and it honours the flags.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            packageName == installed.PackageName ? installed : throw new InvalidOperationException("Package not installed: " + packageName);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // Unlike Android, this ignores the resolver and answers any name. It makes a
                // random 16-hex-digit value once and keeps it in a file.
                var file = Path.Combine(Screen.DeviceFolder, name);
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(file).Trim();
            }
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        internal readonly string FilePath;
        internal Uri(string text, string filePath) { this.text = text; FilePath = filePath; }
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath, file.AbsolutePath);
        public override string ToString() => text;
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        // content://AUTHORITY/external/PATH-IN-EXTERNAL-STORAGE, as a provider sharing the external storage root.
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            // Android maps files by the provider's configured paths and throws for a file outside
            // them. This stub maps any file against external storage, using .. segments for one
            // outside it.
            var root = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            var relative = Path.GetRelativePath(root, file.AbsolutePath).Replace(Path.DirectorySeparatorChar, '/');
            return new Android.Net.Uri($"content://{authority}/external/{relative}", file.AbsolutePath);
        }
    }
}
