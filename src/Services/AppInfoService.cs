using Xamarin.Essentials;

namespace BrineRio.Services
{
    /// <summary>
    /// The app's version and the addresses it opens or uploads to.
    /// </summary>
    public class AppInfoService
    {
        public string Version => VersionTracking.CurrentVersion;
        public string HelpUrl => "https://www.civictally.example/brinerio/mobile-app-instructions/";
        public string UpdateUrl => "https://tallyline.example/brinerio";
        public string UploadUrl { get; set; } = "https://uploads.vote-collect.example/Sub/Upload";
    }
}
