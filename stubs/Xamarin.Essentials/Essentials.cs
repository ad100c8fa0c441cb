// Stand-in for Xamarin.Essentials: preferences kept in a JSON file of the device folder (they survive a restart),
// connectivity, device facts of this stand-in phone, and e-mail composed on the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();
        static string FilePath => Path.Combine(Screen.DeviceFolder, "preferences.json");

        static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var all = Load();
                if (value == null) all.Remove(key); else all[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
            }
        }
    }

    public enum NetworkAccess { None = 1, Internet = 4 }

    public static class Connectivity
    {
        /// <summary>
        /// This stub always reports Internet, unlike Xamarin.Essentials, which reports the device's
        /// current network state.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public enum DeviceType { Virtual = 2 }

    public static class DeviceInfo
    {
        public static string VersionString => "10";
        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        // The mail app opens with the message composed: it is shown on the screen.
        public static Task ComposeAsync(EmailMessage message)
        {
            var to = string.Join(", ", message.To ?? new List<string>());
            Screen.Print($"EMAIL to: {to} | subject: {message.Subject} | body: {message.Body?.Replace("\r", "").Replace("\n", "\\n")}");
            return Task.CompletedTask;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException { }
}
