// Stand-in for the platform head's media service (the device's camera and codecs): the camera is
// CrossMedia's stand-in, transcoding and thumbnails are done by ffmpeg.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using BrineRio.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Host
{
    class MediaService : IMediaService
    {
        public async Task<string> TakeVideo()
        {
            var file = await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions { Directory = "BrineRio", Name = "PollTape.mp4", Quality = VideoQuality.High });
            return file?.Path;
        }

        public Task Transcode(string inputPath, string outputPath) =>
            Task.Run(() => Ffmpeg("-i", inputPath, "-c:v", "libx264", "-preset", "veryfast", "-c:a", "aac", "-movflags", "+faststart", outputPath));

        /// <summary>
        /// A JPEG of the frame at usecond microseconds; each read of the source gets a fresh stream.
        /// </summary>
        public ImageSource GenerateThumbImage(string url, long usecond)
        {
            var jpeg = Ffmpeg("-ss", (usecond / 1e6).ToString("0.######", System.Globalization.CultureInfo.InvariantCulture),
                "-i", url, "-frames:v", "1", "-f", "image2pipe", "-c:v", "mjpeg", "pipe:1");
            return ImageSource.FromStream(() => new MemoryStream(jpeg));
        }

        static byte[] Ffmpeg(params string[] arguments)
        {
            var start = new ProcessStartInfo("ffmpeg") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var argument in new[] { "-v", "error", "-y" })
                start.ArgumentList.Add(argument);
            foreach (var argument in arguments)
                start.ArgumentList.Add(argument);
            using var ffmpeg = Process.Start(start);
            var errors = ffmpeg.StandardError.ReadToEndAsync();
            var output = new MemoryStream();
            ffmpeg.StandardOutput.BaseStream.CopyTo(output);
            ffmpeg.WaitForExit();
            return ffmpeg.ExitCode == 0 ? output.ToArray() : throw new IOException("ffmpeg failed: " + errors.Result);
        }
    }
}
