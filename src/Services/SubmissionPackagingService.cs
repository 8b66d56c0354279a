/*
 * Builds an upload package for one Sub. It writes a JSON record of the Sub's metadata, address,
 * app and device details and survey answers, plus a JPEG thumbnail, into a folder named by the
 * Sub's Id under the app data directory. That folder is then zipped to a sibling Id.zip, and the
 * zip's path is returned. The thumbnail comes from the Sub's own stream image when it has one.
 * Otherwise it is made through IMediaService from the video file expected in the same folder.
 */
using BrineRio.Models;
using BrineRio.Services;
using Microsoft.MobCAT;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrineRio.Services
{
    class SubmissionPackagingService : ISubmissionPackagingService
    {
        /// <summary>
        /// Packages the submission data and thumbnail into a zip file
        /// </summary>
        /// <param name="sub"></param>
        /// <returns>zip package path string</returns>
        public async Task<String> CreatePackageAsync(Sub sub)
        {
            JObject Jto = new JObject();
            Jto.Add("Uid", sub.Id);
            Jto.Add("CreatedBy", sub.CreatedBy);
            // The zzz specifier appends the local UTC offset, so the timestamp stays exact across
            // time zones.
            Jto.Add("CreatedDate", sub.CreatedDate.ToString("yyyy-MM-ddTHH:mm:sszzz"));
            // The ?. guards only Address, so Location must be set whenever Address is. The numbers
            // are formatted with the current culture.
            Jto.Add("LocLatDeg", sub.Address?.Location.Latitude.ToString());
            Jto.Add("LocLongDeg", sub.Address?.Location.Longitude.ToString());
            Jto.Add("Comment1", sub.Comment1);
            // Address is required: from here on it is read directly, and a Sub without one throws
            // NullReferenceException.
            Jto.Add("Address1", sub.Address.Address1);
            Jto.Add("Address2", sub.Address.Address2);
            Jto.Add("Address3", sub.Address.Address3);
            Jto.Add("City", sub.Address.City);
            Jto.Add("County", sub.Address.County);
            Jto.Add("State", sub.Address.State);
            Jto.Add("PostalCode", sub.Address.PostalCode);
            Jto.Add("Country", sub.Address.CountryCode);
            Jto.Add("AppVersion", VersionTracking.CurrentVersion);
            Jto.Add("AppBuild", VersionTracking.CurrentBuild);
            Jto.Add("DeviceModel", DeviceInfo.Model);
            Jto.Add("DeviceManufacturer", DeviceInfo.Manufacturer);
            Jto.Add("DeviceName", DeviceInfo.Name);
            Jto.Add("DeviceOsVersion", DeviceInfo.VersionString);
            Jto.Add("DevicePlatform", DeviceInfo.Platform.ToString());
            Jto.Add("DeviceIdiom", DeviceInfo.Idiom.ToString());
            Jto.Add("DeviceType", DeviceInfo.DeviceType.ToString());
            // Stores the groups with their SurveyItems and responses; a missing list is written as
            // JSON null.
            Jto.Add("SurveyItemGroups", sub.SurveyItemGroups == null ? null : JToken.FromObject(sub.SurveyItemGroups));

            String json = Jto.ToString();

            String path = FileSystem.AppDataDirectory;
            // For Id "abc", dir is the app data folder plus /abc, the zip is abc.zip beside it,
            // and the video is expected at abc/abc-video.mp4 inside dir.
            String dir = path + "/" + sub.Id;
            String zip = dir + ".zip";
            String video = dir + "/" + sub.Id + "-video.mp4";

            Directory.CreateDirectory(dir);

            //write thumb jpg file
            var streamImageSource = sub.Thumbnail as StreamImageSource;
            // A Sub reloaded by SubmissionDataStore carries a FileImageSource thumbnail, so it
            // takes this branch and its thumbnail is regenerated from the video.
            if (streamImageSource == null)
            {
                IMediaService mediaService = ServiceContainer.Resolve<IMediaService>();
                // The cast requires the media service to return a StreamImageSource; anything else
                // throws InvalidCastException.
                streamImageSource = (StreamImageSource)mediaService.GenerateThumbImage(video, 1);
            }
            // The using declaration keeps the stream open until the method returns.
            using var thumbStream = await streamImageSource.Stream(default);
            // This is the same file that SubmissionDataStore points Thumbnail at after a load.
            await File.WriteAllBytesAsync(path + "/" + sub.Id + "/" + sub.Id + "-thumb.jpg", GetBytesFromStream(thumbStream));

            //write jto json file
            await File.WriteAllTextAsync(path + "/" + sub.Id + "/" + sub.Id + "-jto.json", json);

            //zip it
            File.Delete(zip);
            // CreateFromDirectory throws if the zip already exists, hence the delete just above,
            // which does nothing when there is no file. Everything in the folder goes in, the
            // video included.
            ZipFile.CreateFromDirectory(dir, zip);

            return zip;
        }


        /// <summary>
        /// Copies from the stream's current position to its end and returns the bytes; the caller
        /// keeps ownership of the stream.
        /// </summary>
        public static byte[] GetBytesFromStream(Stream fileContentStream)
        {
            using (var memoryStream = new MemoryStream())
            {
                fileContentStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

    }
}
