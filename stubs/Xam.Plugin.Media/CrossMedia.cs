// Replacement for Xam.Plugin.Media; the camera's stand-in records a short real clip with ffmpeg
// (a test pattern and a tone) into the cache folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum VideoQuality { Low, Medium, High }

    public enum MediaPickerModalPresentationStyle { FullScreen, OverFullScreen }

    public class StoreVideoOptions
    {
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
        public VideoQuality Quality { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakeVideoSupported { get; }
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new CameraStandIn();

        class CameraStandIn : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);

            public bool IsCameraAvailable => true;

            public bool IsTakeVideoSupported => true;

            public async Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
            {
                var dir = Directory.CreateDirectory(Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, options.Directory ?? "")).FullName;
                var path = Path.Combine(dir, $"{Path.GetFileNameWithoutExtension(options.Name)}-{Guid.NewGuid():N}.mp4");
                var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg",
                    $"-v error -y -f lavfi -i testsrc=duration=2:size=320x240:rate=15 -f lavfi -i sine=duration=2 -shortest -pix_fmt yuv420p \"{path}\"")
                    { RedirectStandardError = true });
                var errors = await ffmpeg.StandardError.ReadToEndAsync();
                ffmpeg.WaitForExit();
                return ffmpeg.ExitCode == 0 ? new MediaFile(path) : throw new IOException("Recording failed: " + errors);
            }
        }
    }
}
