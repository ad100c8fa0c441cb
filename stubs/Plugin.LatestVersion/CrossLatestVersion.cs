// Stand-in for Plugin.LatestVersion: the store's version is HELPDESK_STORE_VERSION (default: the installed one),
// the installed one is the package's versionName; the store page opens on the screen.
using System;
using System.Threading.Tasks;
using Plugin.LatestVersion.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        Task<bool> IsUsingLatestVersion();
        Task<string> GetLatestVersionNumber();
        Task OpenAppInStore();
    }
}

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new LatestVersionImplementation();
    }

    class LatestVersionImplementation : ILatestVersion
    {
        static Android.Content.Context Context => Android.App.Application.Context;
        static string InstalledVersion => Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName;

        public Task<string> GetLatestVersionNumber() =>
            Task.FromResult(Environment.GetEnvironmentVariable("HELPDESK_STORE_VERSION") is string v && v != "" ? v : InstalledVersion);

        public async Task<bool> IsUsingLatestVersion() =>
            Version.Parse(await GetLatestVersionNumber()) <= Version.Parse(InstalledVersion);

        /// <summary>
        /// Only prints the store link in this stub; the plugin opens the app's store page.
        /// </summary>
        public Task OpenAppInStore()
        {
            Screen.Print("STORE market://details?id=" + Context.PackageName);
            return Task.CompletedTask;
        }
    }
}
