// Stand-in for Xamarin.Android's Android.OS: the build facts of this stand-in phone and its external storage,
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
        // A serial number made once for this device and kept in the device folder.
        public static string Serial
        {
            get
            {
                var file = Path.Combine(Screen.DeviceFolder, "serial");
                if (!System.IO.File.Exists(file))
                    System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant());
                return System.IO.File.ReadAllText(file).Trim();
            }
        }

        public static class VERSION
        {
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
