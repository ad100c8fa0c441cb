using System;
using System.IO;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelteNo.HelpDesk.Tests
{
    /// <summary>Drives the app as a person does: a fresh device folder, the launcher through MainActivity, screen commands.</summary>
    public static class Phone
    {
        /// <summary>
        /// Static and shared by every test, which is why parallel runs are disabled for the
        /// assembly.
        /// </summary>
        public static string Device { get; private set; }

        /// <summary>A new, empty phone.</summary>
        public static void NewDevice()
        {
            Device = Path.Combine(Path.GetTempPath(), "helpdesk-test-" + Guid.NewGuid().ToString("N"));
            // The app started next finds its device folder through this variable.
            Environment.SetEnvironmentVariable("HELPDESK_DEVICE", Device);
        }

        /// <summary>Starts the app on the current device (a new one if none); returns what the screen printed while starting.</summary>
        public static string Start(params string[] args)
        {
            // Keeps the current device, so a later Start sees the preferences that an earlier one
            // left.
            if (Device == null) NewDevice();
            Screen.Reset();
            Screen.Interactive = false;
            AndroidHost.Program.Launch(args);
            return Screen.Execute("show");
        }

        public static string Do(params string[] commands)
        {
            var output = new System.Collections.Generic.List<string>();
            foreach (var command in commands)
            {
                var printed = Screen.Execute(command);
                // Empty output is dropped so the joined text holds no blank lines.
                if (printed.Length > 0) output.Add(printed);
            }
            return string.Join("\n", output);
        }

        public static string SignIn(string user = "USER1", string password = "Passw0rd1")
        {
            // Always a new device, so no session or stored preference carries over from another
            // test.
            NewDevice();
            Start();
            return Do($"type ent_Username {user}", $"type ent_Password {password}", "tap Login", "show");
        }
    }

    /// <summary>The HelpDesk server stand-in, running for the tests that need it.</summary>
    public class ServerFixture
    {
        public ServerFixture() => HelpDeskServer.ServerHost.Start();
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
