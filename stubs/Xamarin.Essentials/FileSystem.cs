// Stand-in for Xamarin.Essentials' FileSystem, SecureStorage and VersionTracking: the app's folders
// and stored values live under the user's local data folder (XDG_DATA_HOME).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory =>
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BrineRio")).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }

    /// <summary>
    /// One file a key, in a folder of the data folder.
    /// </summary>
    public static class SecureStorage
    {
        static string PathOf(string key) => Path.Combine(Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "securestorage")).FullName, key);

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null);

        public static Task SetAsync(string key, string value) => File.WriteAllTextAsync(PathOf(key), value);

        public static bool Remove(string key)
        {
            var existed = File.Exists(PathOf(key));
            File.Delete(PathOf(key));
            return existed;
        }
    }

    public static class VersionTracking
    {
        static readonly ConcurrentDictionary<string, bool> firstLaunch = new ConcurrentDictionary<string, bool>();
        static Version Version => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);

        public static string CurrentVersion => $"{Version.Major}.{Version.Minor}.{Math.Max(0, Version.Build)}";

        public static string CurrentBuild => Math.Max(0, Version.Revision).ToString();

        /// <summary>
        /// True for the whole of the first launch in a data folder; the launch is recorded there.
        /// </summary>
        public static bool IsFirstLaunchEver => firstLaunch.GetOrAdd(FileSystem.AppDataDirectory, dir =>
        {
            var marker = Path.Combine(dir, "launched");
            var first = !File.Exists(marker);
            File.WriteAllText(marker, CurrentVersion);
            return first;
        });
    }
}
