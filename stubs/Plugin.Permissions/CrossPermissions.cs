// Replacement for Plugin.Permissions; the permission dialog's stand-in grants every permission.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public enum Permission { Unknown, Camera, Location, LocationWhenInUse, Microphone }
}

namespace Plugin.Permissions
{
    public class BasePermission
    {
    }

    public class CameraPermission : BasePermission { }
    public class LocationPermission : BasePermission { }
    public class LocationWhenInUsePermission : BasePermission { }
    public class MicrophonePermission : BasePermission { }

    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        /// <summary>
        /// Always false here, whereas Plugin.Permissions on Android asks the OS whether a rationale
        /// should be shown.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
    }
}
