// Stand-in for Xamarin.Android's Android.OS: the build version of this stand-in phone and its external storage,
// a folder "storage" in the device folder.
using System;
using System.IO;
using Xamarin.Forms.Internals;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at Q; Android reports the device's level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public static class Environment
    {
        public static string ExternalStorageState => Directory.Exists(ExternalStorageDirectory.ToString()) ? "mounted" : "removed";

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = Path.Combine(Screen.DeviceFolder, "storage");
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }
    }
}
