/*
 * Video helpers for thumbnails, transcoding and recording. Packaging casts the result of
 * GenerateThumbImage to StreamImageSource.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRio.Services
{
    public interface IMediaService
    {
        public ImageSource GenerateThumbImage(string url, long usecond);
        Task Transcode(string inputPath, string outputPath);

        Task<string> TakeVideo();
    }
}
