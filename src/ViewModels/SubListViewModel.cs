/*
 * Keeps a flat list of SubViewModels, with each added row at the top, and drives a submission from
 * recording to upload. The create command authenticates. On completion a video is recorded and
 * transcoded into a per-submission folder, and the Sub is tagged with location and address, stored
 * and listed, then packaged and handed to the file uploader. Uploader events, subscribed in
 * InitAsync, find the row whose Id equals the event's tag, update its status and progress and save
 * the data store. The list and the data store are shared by all these paths, and InitAsync must
 * run before any of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using BrineRio.Models;
using BrineRio.Services;
using BrineRio.Utils;
using Microsoft.MobCAT;
using Microsoft.MobCAT.MVVM;
using Plugin.FileUploader;
using Plugin.FileUploader.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Auth;
using Xamarin.Essentials;

namespace BrineRio.ViewModels
{
    public class SubListViewModel : BaseShellViewModel, OauthDelegate
    {
        public static OAuth2Authenticator Auth = null;

        private ObservableCollection<SubViewModel> _subList = null;
        private IMediaService _mediaService = null;
        private ISubmissionPackagingService _submissionPackagingService = null;
        private IGeolocationService _geolocationService = null;
        private IGeocodingService _geocodingService = null;
        private ILocalizationService _localizationService = null;
        private OauthService _oauthService = null;
        private IDataStore<Sub> _dataStore = null;

        public ObservableCollection<SubViewModel> SubList 
        {
            get => _subList;
            set => RaiseAndUpdate(ref _subList, value);
        }

        public Command LoadItemsCommand { get; set; }
        public Command CreateSubmissionCommand { get; set; }

        // Note: This allows us to replace the usual construcor with a call to an async init function
        public override async Task InitAsync()
        {
            _oauthService = ServiceContainer.Resolve<OauthService>();
            _mediaService = ServiceContainer.Resolve<IMediaService>();
            _submissionPackagingService = ServiceContainer.Resolve<ISubmissionPackagingService>();
            _geolocationService = ServiceContainer.Resolve<IGeolocationService>();
            _geocodingService = ServiceContainer.Resolve<IGeocodingService>();
            _dataStore = ServiceContainer.Resolve<IDataStore<Sub>>();

            SubList = new ObservableCollection<SubViewModel>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            // Passes this view model, which implements OauthDelegate, to the service.
            CreateSubmissionCommand = new Command(async () => await _oauthService.AuthenticateAsync(this));

            // Each handler walks SubList for the first row whose Id equals the event's tag; here a
            // tag with no matching row changes nothing but is still logged.
            CrossFileUploader.Current.FileUploadCompleted += (object sender, FileUploadResponse uploadResponse) =>
            {
                foreach (var svm in SubList)
                {
                    if (svm.Id.Equals(uploadResponse.Tag))
                    {
                        svm.UploadStatus = SubUploadStatus.Completed;
                        svm.UploadProgress = 1.0;
                        _dataStore.SaveAsync();
                        break;
                    }
                }

                Logger.Info($"{uploadResponse.Tag} - completed");
            };

            CrossFileUploader.Current.FileUploadError += (object sender, FileUploadResponse uploadResponse) =>
            {
                foreach (var svm in SubList)
                {
                    if (svm.Id.Equals(uploadResponse.Tag))
                    {
                        svm.UploadStatus = SubUploadStatus.Error;
                        // The uploader's message and status code are kept on the Sub; UploadSub
                        // clears them again before the next attempt.
                        svm.Sub.FileUploadErrorMessage = uploadResponse.Message;
                        svm.Sub.FileUploadStatusCode = uploadResponse.StatusCode;
                        svm.UploadProgress = 0.0;
                        _dataStore.SaveAsync();
                        break;
                    }
                }

                Logger.Info($"{uploadResponse.Tag} - error: [{uploadResponse.StatusCode}] {uploadResponse.Message}");
            };

            CrossFileUploader.Current.FileUploadProgress += (object sender, FileUploadProgress uploadProgress) =>
            {
                foreach (var svm in SubList)
                {
                    if (svm.Id.Equals(uploadProgress.Tag))
                    {
                        // Progress is only raised when it grows by more than 0.1, which limits UI
                        // updates and logging: at 0.25, 30% (0.3) is skipped and 40% (0.4) is
                        // taken.
                        if (svm.UploadProgress + 0.1 < (uploadProgress.Percentage * 0.01))
                        {
                            svm.UploadProgress = uploadProgress.Percentage * 0.01;
                            Logger.Info($"{uploadProgress.Tag} - {uploadProgress.TotalBytesSent} - {uploadProgress.Percentage}");
                        }
                        break;
                    }
                }
            };

            // Wait for the _dataStore to initialize, then load the list using ExecuteLoadItemsCommand()
            await _dataStore.Initialization;
            await ExecuteLoadItemsCommand();

            // Then call the regular old init.
            await base.InitAsync();
        }

        public async Task OnAuthenticationCompleted(OauthToken oauthToken)
        {
            // The new GUID names the package folder, the zip and the video file, and also serves
            // as the Sub's Id and Comment1.
            var newId = Guid.NewGuid().ToString();

            await Plugin.Media.CrossMedia.Current.Initialize();

            // Without a camera or video support, or if no video comes back, the flow ends quietly
            // and nothing is stored.
            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable ||
               !Plugin.Media.CrossMedia.Current.IsTakeVideoSupported)
            {
                return;
            }

            MediaFile mediaFile = await CrossMedia.Current.TakeVideoAsync(
                new StoreVideoOptions
                {
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen,
                    Quality = VideoQuality.High,
                    Directory = "BrineRio",
                    Name = "NewVideo.mp4"
                });

            if (mediaFile == null) return;

            var mainDir = Xamarin.Essentials.FileSystem.AppDataDirectory;
            var packageDirectory = $"{mainDir}/{newId}";

            Logger.Info("VideoRecorded");

            var location = await _geolocationService.GetLocationAsync();
            // The first geocoded place becomes the address; no places leaves Address null.
            var addresses = await _geocodingService.GetPlacesAsync(location);
            var address = addresses?.FirstOrDefault();
            var sub = new Sub()
            {
                Id = newId,
                Comment1 = newId,
                CreatedBy = oauthToken.Email,
                CreatedDate = DateTime.Now,
                Address = address,
                Location = location,
                ZipPath = $"{packageDirectory}.zip",
                UploadStatus = SubUploadStatus.InProgress
            };

            // The Sub is listed and stored before transcoding, so its row appears at the top while
            // the video is still being processed.
            var svm = AddSub(sub);
            await (_dataStore?.AddItemAsync(sub));

            System.IO.Directory.CreateDirectory(packageDirectory);

            var videoPath = $"{packageDirectory}/{newId}-video.mp4";
            // The recording is transcoded into the package folder and the original recording is
            // deleted afterwards.
            await ServiceContainer.Resolve<IMediaService>().Transcode(mediaFile.Path, videoPath);
            System.IO.File.Delete(mediaFile.Path);
            sub.VideoPath = videoPath;

            svm.Thumbnail = _mediaService.GenerateThumbImage(videoPath, 1);

            await UploadSub(svm);
        }
        /// <summary>
        /// Finds the listed row with the same Id and uploads it; a Sub not in the list is ignored.
        /// </summary>
        public async Task UploadSub(Sub sub)
        {
            var svm = SubList.Where((item) => item.Id == sub.Id).FirstOrDefault();
            if (svm == null) return;

            await UploadSub(svm);
        }

        /// <summary>
        /// Resets the status, error fields and progress and saves them before packaging, so an
        /// upload after an earlier error starts from a fresh InProgress state.
        /// </summary>
        public async Task UploadSub(SubViewModel svm)
        {
            svm.UploadStatus = SubUploadStatus.InProgress;
            svm.Sub.FileUploadErrorMessage = null;
            svm.Sub.FileUploadStatusCode = 0;
            svm.UploadProgress = 0;
            await _dataStore.SaveAsync();

            var packagePath = await _submissionPackagingService.CreatePackageAsync(svm.Sub);

            Logger.Info("PackageCreated");

            var uploader = CrossFileUploader.Current;
            var uploaderFilePath = new[]{ 
                new FilePathItem("uploads", packagePath) 
            };

            // The tag passed is the package file name without its extension, and the event
            // handlers above match that tag against the row Id, so a row updates only when the two
            // agree.
            await uploader.UploadFileAsync(ServiceContainer.Resolve<AppInfoService>().UploadUrl, uploaderFilePath, System.IO.Path.GetFileNameWithoutExtension(packagePath));
        }

        public async Task OnAuthenticationFailed(string message, AuthenticatorErrorEventArgs exception)
        {
        }

        public async Task OnAuthenticationCanceled()
        {
        }

        /// <summary>
        /// Inserts at index 0, so the latest addition comes first; loading inserts stored items one
        /// by one, so items A, B, C from the store display as C, B, A.
        /// </summary>
        public SubViewModel AddSub(Sub sub)
        {
            var svm = new SubViewModel(sub);
            SubList.Insert(0, svm);

            return svm;
        }

        /// <summary>
        /// Removes the row only and leaves the data store untouched; with no matching Id the list
        /// is unchanged.
        /// </summary>
        public void DeleteSub(Sub sub)
        {
            var svm = SubList.Where((item) => item.Id == sub.Id).FirstOrDefault();

            SubList.Remove(svm);
        }

        private void AddSubInAddressOrder(Sub submission)
        {
            SubList.InsertInPlace(new SubViewModel(submission), (x, y) =>
            {
                // Orders by formatted address, then by creation date when the addresses are equal.
                var comparison = x.Sub.Address.AddressFormatted.CompareTo(y.Sub.Address.AddressFormatted);
                if (comparison == 0)
                {
                    comparison = x.Sub.CreatedDate.CompareTo(y.Sub.CreatedDate);
                }
                return comparison;
            });
        }

        private async Task ExecuteLoadItemsCommand()
        {
            // An overlapping load is dropped, and finally clears the flag even after a logged
            // failure.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Clearing first means a failed load leaves the list empty.
                SubList.Clear();

                var subs = await (_dataStore?.GetItemsAsync(false));

                // Now create SubmissionViewModels from the saved stuff.
                foreach (var sub in subs)
                {
                    AddSub(sub);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
