// Plays Android's part and no more: the launcher icon (or a tapped notification) starts the app's MainActivity.
// dotnet run --project stubs/AndroidHost [--push KEY=VALUE ...]
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;

namespace AndroidHost
{
    public static class Program
    {
        static void Main(string[] args) { Launch(args); }

        // Launches the app as Android does; returns once LoadApplication returns (at once when the screen is not
        // interactive). `--push KEY=VALUE ...`: the app is opened from a notification carrying that data.
        public static Activity Launch(params string[] args)
        {
            var intent = new Intent(Intent.ActionMain);
            var push = args.SkipWhile(a => a != "--push").Skip(1).TakeWhile(a => !a.StartsWith("--")).ToList();
            if (push.Count > 0)
                intent.PutExtra("onesignalData", JsonSerializer.Serialize(push.Select(p => p.Split('=', 2))
                    .ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "")));
            return ActivityThread.Launch(typeof(MelteNo.HelpDesk.Droid.MainActivity).Assembly, intent);
        }
    }
}
