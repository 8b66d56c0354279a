// Stand-in for Xamarin.Essentials' DeviceInfo and Browser: this machine's facts, and a browser
// that says what it would open.
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DeviceIdiom { Unknown, Phone, Tablet, Desktop }

    public enum DeviceType { Unknown, Physical, Virtual }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    /// <summary>
    /// The host stands in for the Android head, so the platform is Android; the rest is this machine's.
    /// </summary>
    public static class DeviceInfo
    {
        /// <summary>
        /// Here Model is the OS architecture and Manufacturer is the OS description, where
        /// Xamarin.Essentials gives the device's model and maker.
        /// </summary>
        public static string Model => RuntimeInformation.OSArchitecture.ToString();
        public static string Manufacturer => RuntimeInformation.OSDescription;
        public static string Name => Environment.MachineName;
        public static string VersionString => Environment.OSVersion.Version.ToString();
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            // This only prints the URI, while Xamarin.Essentials opens it in a browser.
            Console.WriteLine($"[BROWSER] {uri}");
            return Task.CompletedTask;
        }
    }
}
