// Stand-in for Plugin.Permissions: this phone has granted the app every permission it asks for.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.Internals;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera = 1, Storage = 12 }

    public enum PermissionStatus { Denied = 0, Granted = 2 }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    class PermissionsImplementation : IPermissions
    {
        /// <summary>
        /// Every permission counts as granted here, with no prompt, unlike the plugin, which
        /// reports what the user actually allowed.
        /// </summary>
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));

        public bool OpenAppSettings()
        {
            Screen.Print("SETTINGS the app's permissions");
            return true;
        }
    }
}
