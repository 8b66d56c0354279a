/*
 * Runs the list of recorded submissions and the whole flow for making and uploading them. A new
 * submission goes through sign-in, a survey results page, location and address lookup, camera and
 * microphone permission checks, video capture and transcoding, and then packaging and upload. The
 * shared file uploader reports progress, completion and errors through events. Each event is
 * matched to a row by its tag, which is the submission id, and the row's state is saved to the
 * data store. The uploadSub field tells the authentication callback which job it is finishing, and
 * the visible aiLayout overlay doubles as a busy flag that blocks overlapping actions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using BrineRio.ViewModels;
using BrineRio.Services;
using BrineRio.Models;
using Microsoft.MobCAT;
using Microsoft.MobCAT.Forms.Pages;
using Microsoft.MobCAT.Forms.Services;
using Plugin.Media;
using Plugin.FileUploader;
using Plugin.FileUploader.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions;
using Microsoft.MobCAT.Forms;
using Plugin.Permissions.Abstractions;
using BrineRio.Utils;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace BrineRio.Views
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubCollectionPage : BaseContentPage<SubCollectionViewModel>, OauthDelegate
	{
		protected IDataStore<Sub> dataStore;
		protected ISubmissionPackagingService submissionPackagingService;
		protected OauthService oauthService;
		/// <summary>
		/// Set only while a retry upload waits for sign-in; OnAuthenticationCompleted takes it and
		/// clears it. Null there means sign-in was for a new submission.
		/// </summary>
		protected Sub uploadSub;

		/// <summary>
		/// Holds a results page waiting to be handled; OnAppearing clears it and calls HandleResult
		/// once the version check passes.
		/// </summary>
		public GaResultsPage GaResultsPage { get; set; }

		public SubCollectionPage()
		{
			InitializeComponent();

			dataStore = ServiceContainer.Resolve<IDataStore<Sub>>();
			submissionPackagingService = ServiceContainer.Resolve<ISubmissionPackagingService>();
			oauthService = ServiceContainer.Resolve<OauthService>();

			this.ItemTapped = new Microsoft.MobCAT.MVVM.Command<SubViewModel>(async (SubViewModel svm) => await HandleItemTapped(svm));
			// The uploader events arrive with the tag given at upload time, so each handler scans
			// every group for the row whose Id equals that tag; break leaves only the inner loop.
			// SaveAsync is not awaited here.
			CrossFileUploader.Current.FileUploadCompleted += (object sender, FileUploadResponse uploadResponse) =>
			{
				foreach (var g in ViewModel.SubViewModelGroups)
				{
					foreach (var svm in g)
					{
						if (svm.Id.Equals(uploadResponse.Tag))
						{
							svm.UploadStatus = SubUploadStatus.Completed;
							svm.UploadProgress = 1.0;
							dataStore.SaveAsync();
							break;
						}
					}
				}
				Logger.Info($"{uploadResponse.Tag} - completed");
			};

			// Storing the message and status code lets StatusClicked show them in the retry
			// prompt.
			CrossFileUploader.Current.FileUploadError += (object sender, FileUploadResponse uploadResponse) => {
				foreach (var g in ViewModel.SubViewModelGroups)
				{
					foreach (var svm in g)
					{
						if (svm.Id.Equals(uploadResponse.Tag))
						{
							svm.UploadStatus = SubUploadStatus.Error;
							svm.Sub.FileUploadErrorMessage = uploadResponse.Message;
							svm.Sub.FileUploadStatusCode = uploadResponse.StatusCode;
							svm.UploadProgress = 0.0;
							dataStore.SaveAsync();
							break;
						}
					}
				}
				Logger.Info($"{uploadResponse.Tag} - error: [{uploadResponse.StatusCode}] {uploadResponse.Message}");
			};

			// Progress is only shown on screen and not saved; a restart keeps only the status
			// written by the other handlers.
			CrossFileUploader.Current.FileUploadProgress += (object sender, FileUploadProgress uploadProgress) => {

				foreach (var g in ViewModel.SubViewModelGroups)
				{
					foreach (var svm in g)
					{
						if (svm.Id.Equals(uploadProgress.Tag))
						{
							// Percentage is 0–100 and becomes a 0–1 fraction, and the row updates
							// only after a jump of more than 0.1. Stored 0.25 with Percentage 30
							// gives 0.35 < 0.30, which is false, so no update; Percentage 40 gives
							// 0.35 < 0.40, so progress becomes 0.40.
							if (svm.UploadProgress + 0.1 < uploadProgress.Percentage * 0.01)
							{
								svm.UploadProgress = uploadProgress.Percentage * 0.01;
								Logger.Info($"{uploadProgress.Tag} - {uploadProgress.TotalBytesSent} - {uploadProgress.Percentage}");
							}
							break;
						}
					}
				}
			};
		}

		public Microsoft.MobCAT.MVVM.Command<SubViewModel> ItemTapped { get; set; }

		protected async override void OnAppearing()
		{
			base.OnAppearing();

			// ShowWelcomeMessage returns true only when the user picked Help and the tab was
			// switched, and then nothing else runs on this appearance.
			if (await ShowWelcomeMessage() == false)
			{
				aiLayout.IsVisible = true;
				ai.IsVisible = true;

				// The overlay shows during the version check; once it passes, the overlay is
				// cleared and any pending results page is handled.
				if (await CheckClientVersion())
				{
					aiLayout.IsVisible = false;
					ai.IsVisible = false;

					if (this.GaResultsPage != null)
					{
						// The field is cleared before HandleResult so a later OnAppearing does not
						// handle the same page again.
						var whatToDoNow = this.GaResultsPage;
						this.GaResultsPage = null;
						whatToDoNow.HandleResult();
					}

				}
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		public async Task HandleItemTapped(SubViewModel svm)
		{
			if (svm == null) return;


            if (svm.Sub.SurveyItemGroups == null)
			{
				// used for old submissions that didn't have groups

				await HandleItemWithoutGroupsTapped(svm);
				return;
			}

			// A visible overlay means another action is running, so repeated taps are ignored
			// until the finally block hides it.
			if (aiLayout.IsVisible) return;
			aiLayout.IsVisible = true;
			try
			{
				// Keeping the page in the field lets OnAppearing call its HandleResult when
				// navigation returns here.
				this.GaResultsPage = new GaResultsPage(svm.Sub);
				this.GaResultsPage.SubCollectionViewModel = ViewModel;
				await Navigation.PushAsync(this.GaResultsPage);
			} finally
			{
				aiLayout.IsVisible = false;
			}
		}

		public async Task HandleItemWithoutGroupsTapped(SubViewModel svm)
		{
			if (svm == null) return;

			if (aiLayout.IsVisible) return;
			aiLayout.IsVisible = true;
			try
			{
				var player = new PlayVideoResourcePage();
				player.Sub = svm.Sub;
				player.SubCollectionViewModel = ViewModel;
				// With no stored video path the page is built but not pushed, so the tap does
				// nothing.
				if (!player.Sub.VideoPath.IsNullOrEmpty())
					await Navigation.PushAsync(player);
			}
			finally
			{
				aiLayout.IsVisible = false;
			}
		}

		/// <summary>
		/// The button's CommandParameter carries the submission id, and the stored record decides
		/// the action: delete the local copy after upload, retry after an error, or nothing while
		/// uploading.
		/// </summary>
		public async void StatusClicked(object sender, EventArgs e)
		{
			var button = (Button)sender;
			var subs = ServiceContainer.Resolve<IDataStore<Sub>>();
			var sub = await subs.GetItemAsync((string)button.CommandParameter);

			switch (sub.UploadStatus)
			{
				case SubUploadStatus.Completed:
					if (await DisplayAlert("Delete recording?", "This will only delete the copy of the recording on this device. The uploaded copy of this recording will not be affected.", "Yes", "No"))
					{
						await ViewModel.DeleteSub(sub);
					}
					break;
				case SubUploadStatus.Error:
					// A non-null uploadSub means a retry is already waiting for authentication, so
					// a second retry request is ignored until that sign-in ends.
					if (this.uploadSub != null) return;
					if (await DisplayAlert("Retry upload?", $"Previous error:{sub.FileUploadErrorMessage.IfNullOrWhitespace("Unknown")}\nCode: {sub.FileUploadStatusCode}", "Yes", "No"))
					{
						this.uploadSub = sub;
						// Retry goes through sign-in first so the upload gets a fresh token;
						// OnAuthenticationCompleted then uploads uploadSub.
						await ServiceContainer.Resolve<OauthService>().AuthenticateAsync(this);
					}
					break;
				case SubUploadStatus.InProgress:
					// no-op
					break;
			}
		}

		public async void StartNewSubmissionTapped(object s, EventArgs e)
		{
			if (aiLayout.IsVisible) return;

			ai.IsVisible = true;
			// The overlay stays up through sign-in; every authentication callback path hides it
			// again.
			aiLayout.IsVisible = true; // earlier in the process than other spots

			// Clearing uploadSub sends OnAuthenticationCompleted down the new-submission path to
			// the results page.
			this.uploadSub = null;
			await ServiceContainer.Resolve<OauthService>().AuthenticateAsync(this);
		}

		public async Task OnAuthenticationCompleted(OauthToken oauthToken)
		{
			// Callbacks may arrive off the UI thread, so the work is queued on the main thread.
			// The field is read and cleared there before the upload starts.
			Device.BeginInvokeOnMainThread(async () => {
				if (this.uploadSub != null)
				{
					var sub = this.uploadSub;
					this.uploadSub = null;
					await UploadSub(sub);
				}
				else
				{
					await ShowGaResultsPage();
				}
			});
		}

		/// <summary>
		/// sigs is null for a fresh submission. It is passed back in when the user cancels
		/// recording, so earlier answers are shown again.
		/// </summary>
		public async Task ShowGaResultsPage(List<SurveyItemGroup> sigs = null)
		{
			this.GaResultsPage = new GaResultsPage(sigs);
			this.GaResultsPage.DialogResultHandler = new Action<GaResultsPage>(async (GaResultsPage p) =>
			{
				switch (p.DialogResult)
				{
					case DialogResult.Ok:
						// The token is reloaded from storage instead of taken from the sign-in
						// callback, and the chosen groups go on to recording.
						await OnNewSubPopupPageOK(await oauthService.LoadOauthToken(), p.SurveyItemGroups);
						break;
					case DialogResult.Cancel:
						// no-op
						break;
				}
			});
			await Navigation.PushAsync(this.GaResultsPage);
		}

		/// <summary>
		/// Keeps a counter in secure storage so each new submission gets the next number; the first
		/// call stores and returns 1. A stored value that is not an integer makes int.Parse throw.
		/// </summary>
		public async Task<int> GetNextSubSequence()
		{
			var currentSubSequence = await SecureStorage.GetAsync("SubSequence");
			if (currentSubSequence == null)
			{
				currentSubSequence = "0";
			}
			var nextSubSequence = int.Parse(currentSubSequence) + 1;
			await SecureStorage.SetAsync("SubSequence", nextSubSequence.ToString());
			return nextSubSequence;
		}

		public async Task DoLocation()
		{
			var _geolocationService = ServiceContainer.Resolve<IGeolocationService>();
			var _geocodingService = ServiceContainer.Resolve<IGeocodingService>();

			try
			{
				var location = await _geolocationService.GetLocationAsync();

				var addresses = await _geocodingService.GetPlacesAsync(location);
				var address = addresses?.FirstOrDefault();
			}
			catch (AggregateException exc)
			{
				// Each inner exception gets its own alert.
				foreach (var inner in exc.InnerExceptions)
				{
					await Application.Current.MainPage.DisplayAlert("Location Error", inner.Message, "OK");
				}
			} catch (Exception exc)
			{
				await Application.Current.MainPage.DisplayAlert("Location Error", "Error: " + exc.Message, "OK");
			}
		}

		public async Task OnNewSubPopupPageOK(OauthToken oauthToken, List<SurveyItemGroup> sigs)
		{
			aiLayout.IsVisible = true;
			ai.IsVisible = true;

			// Only iOS checks location permission here; other platforms go straight to the
			// continued flow.
			if (Device.RuntimePlatform == "iOS")
			{
				// iOS requires a prompt delay for the location dialog to work
				var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();
				if (status != PermissionStatus.Granted)
				{
					// On iOS this background thread polls the permission once a second. It
					// continues on Granted, keeps polling while the answer is still Unknown and
					// resets the busy overlay on any other status.
					new System.Threading.Thread(new System.Threading.ThreadStart(async () =>
					{
						while (true)
						{
							System.Threading.Thread.Sleep(1000);

							var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();
							if (status == PermissionStatus.Granted)
							{
								await Device.InvokeOnMainThreadAsync(() => OnNewSubPopupPageOKContinued(oauthToken, sigs));
								return;
							}
							else if (status != PermissionStatus.Unknown)
							{
								await Device.InvokeOnMainThreadAsync(() =>
								{
									aiLayout.IsVisible = false;
									ai.IsVisible = false;
								});
								return;
							}
						}
					})).Start();

					// The request shows the system dialog. This method then returns, and the
					// polling thread continues or cancels the flow once the status settles.
					await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
					return;
				}
			}

			await OnNewSubPopupPageOKContinued(oauthToken, sigs);
		}
		/// <summary>
		/// Steps run in order, and most failures end the flow early, with the finally block hiding
		/// the overlays. A failed location lookup stops with an alert, while a failed geocode
		/// continues with an "Unknown" address.
		/// </summary>
		public async Task OnNewSubPopupPageOKContinued(OauthToken oauthToken, List<SurveyItemGroup> sigs)
		{
			var dataStore = ServiceContainer.Resolve<IDataStore<Sub>>();
			Sub sub = null;
			try {

				var _geolocationService = ServiceContainer.Resolve<IGeolocationService>();
				var _geocodingService = ServiceContainer.Resolve<IGeocodingService>();

				// Before we start processing the new sub, generate a new id
				var newId = Guid.NewGuid().ToString();

				Coordinates location = null;
				Address address = null;
				IEnumerable<Address> addresses = null;

				try
				{
					location = await _geolocationService.GetLocationAsync();
				}
				catch (AggregateException exc)
				{
					foreach (var inner in exc.InnerExceptions)
					{
						await Application.Current.MainPage.DisplayAlert("Location Error", inner.Message, "OK");
					}
					return;
				}
				catch (Exception exc)
				{
					await Application.Current.MainPage.DisplayAlert("Location Error", "Error: " + exc.Message, "OK");
					return;
				}

				try
				{
					addresses = await _geocodingService.GetPlacesAsync(location);
					address = addresses?.FirstOrDefault();

				} catch (AggregateException exc)
				{
					Logger.Error(exc);
					foreach (var inner in exc.InnerExceptions)
					{
						await Application.Current.MainPage.DisplayAlert("Geocoding Error", inner.Message, "Continue");
					}
					address = new Address { Address1 = "Unknown" };
				}
				catch (Exception exc)
				{
					Logger.Error(exc);
					await Application.Current.MainPage.DisplayAlert("Geocoding Error", "Error: " + exc.Message, "Continue");
					address = new Address { Address1 = "Unknown" };
				}

				await CrossMedia.Current.Initialize();

				// A device without a camera or video support ends the flow silently.
				if (!CrossMedia.Current.IsCameraAvailable ||
					!CrossMedia.Current.IsTakeVideoSupported)
				{
					return;
				}


				var status = await CheckAndRequestCameraPermission();
				if (status != PermissionStatus.Granted)
				{
					return;
				}

				status = await CheckAndRequestMicrophonePermission();
				if (status != PermissionStatus.Granted)
				{
					return;
				}

				// Only the spinner is hidden while the camera is open; aiLayout stays up until the
				// finally block.
				ai.IsVisible = false;

				var mediaService = ServiceContainer.Resolve<IMediaService>();
				var mediaFile = await mediaService.TakeVideo();
				// A null file means no video came back, so the results page reopens with the same
				// groups.
				if (mediaFile == null)
				{
					await ShowGaResultsPage(sigs);
					return;
				}

				var mainDir = FileSystem.AppDataDirectory;
				// With id abc, this gives AppDataDirectory/abc for the package folder,
				// AppDataDirectory/abc.zip for the zip and abc/abc-video.mp4 for the video.
				var packageDirectory = mainDir + "/" + newId;

				sub = new Sub
				{
					Id = newId,
					Sequence = await GetNextSubSequence(),
					SurveyItemGroups = sigs,
					CreatedBy = oauthToken.Email,
					CreatedDate = DateTime.Now,
					Address = address,
					Location = location,
					ZipPath = packageDirectory + ".zip",
					UploadStatus = SubUploadStatus.InProgress,
				};

				Logger.Info("Video recorded");

				// The record is added before any file work, so the catch blocks can remove it if
				// transcoding, thumbnails or upload fail.
				var svm = await ViewModel.AddSub(sub);

				Directory.CreateDirectory(packageDirectory);

				string videoPath = packageDirectory + "/" + newId + "-video.mp4";

				await ServiceContainer.Resolve<IMediaService>().Transcode(mediaFile, videoPath);

				// The raw recording is deleted once the transcoded copy exists at videoPath.
				File.Delete(mediaFile);

				sub.VideoPath = videoPath;

				svm.Thumbnail = mediaService.GenerateThumbImage(
					videoPath,
					1
				);

				await UploadSub(svm);
			} catch (AggregateException exc)
			{
				foreach (var inner in exc.InnerExceptions)
				{
					await Application.Current.MainPage.DisplayAlert("Video Processing Error", inner.Message, "OK");
					Logger.Error(exc);
				}
				// sub is non-null only once the record has been built, so a failure before that
				// leaves nothing to delete.
				if (sub != null)
				{
					await ViewModel.DeleteSub(sub);
				}
				
			}
			catch (Exception exc)
			{
				Logger.Error(exc);
				await DisplayAlert("Video Processing Error", exc.Message, "OK");
				if (sub != null)
				{
					await ViewModel.DeleteSub(sub);
				}
			}
			finally
			{
				aiLayout.IsVisible = false;
				ai.IsVisible = false;
			}
		}

		/// <summary>
		/// Retry entry point: finds the row showing this record and does nothing if no row is
		/// found.
		/// </summary>
		public async Task UploadSub(Sub sub)
		{
			var svm = ViewModel.FindSubViewModel(sub);
			if (svm == null) return;

			await UploadSub(svm);
		}

		/// <summary>
		/// A failed version check marks the row as an error with status 400, so StatusClicked will
		/// offer a retry. Otherwise the error state is reset and saved before packaging, so a crash
		/// mid-upload leaves it InProgress.
		/// </summary>
		public async Task UploadSub(SubViewModel svm)
		{
			if (!await CheckClientVersion())
			{
				svm.UploadStatus = SubUploadStatus.Error;
				svm.Sub.FileUploadErrorMessage = "App update required.";
				svm.Sub.FileUploadStatusCode = (int)System.Net.HttpStatusCode.BadRequest;
				svm.UploadProgress = 0.0;
				await dataStore.SaveAsync();
				return;
			}

			svm.UploadStatus = SubUploadStatus.InProgress;
			svm.Sub.FileUploadErrorMessage = null;
			svm.Sub.FileUploadStatusCode = 0;
			svm.UploadProgress = 0.0;
			await dataStore.SaveAsync();

			string packagePath = await submissionPackagingService.CreatePackageAsync(svm.Sub);
			Logger.Info("PackageCreated");

			var oauthToken = await oauthService.LoadOauthToken();

			var uploader = CrossFileUploader.Current;

			// Tag is the Id for the sub so that we can track it in the CrossFileUploader
			var headers = new Dictionary<string, string>() {
				{ "Id-Token", oauthToken.IdToken },
				{ "Client-Version", Xamarin.Essentials.VersionTracking.CurrentVersion },
			};

			var fpi = new FilePathItem("uploads",  packagePath);
			var uploaderFilePath = new FilePathItem[] { fpi };

			// The tag is the package file name without extension, and the event handlers compare
			// it to the submission Id. The package must therefore be named after the submission
			// id, or progress and results never reach the row.
			await uploader.UploadFileAsync(
				ServiceContainer.Resolve<AppInfoService>().UploadUrl, uploaderFilePath,
				Path.GetFileNameWithoutExtension(packagePath), headers, null, null
			);
		}

		/// <summary>
		/// Clearing uploadSub lets a later retry start, since StatusClicked ignores retries while
		/// it is set.
		/// </summary>
		public async Task OnAuthenticationFailed(string message, Xamarin.Auth.AuthenticatorErrorEventArgs exception)
		{
			Device.BeginInvokeOnMainThread(async () => {
				this.uploadSub = null;
				aiLayout.IsVisible = false;
				ai.IsVisible = false;
				await DisplayAlert("Authentication Failed", message, "OK");
			});
		}

		public async Task OnAuthenticationCanceled()
		{
			Device.BeginInvokeOnMainThread(async () => {
				this.uploadSub = null;
				aiLayout.IsVisible = false;
				ai.IsVisible = false;
			});
		}

		/// <summary>
		/// On iOS a Denied status cannot be asked again, so the user is sent to Settings and no
		/// request is made. Otherwise a rationale is shown if the platform asks for one, then the
		/// permission is requested and its status returned.
		/// </summary>
		public async System.Threading.Tasks.Task<PermissionStatus> CheckAndRequestCameraPermission()
		{
			var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
			if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
			{
				await DisplayAlert("Camera Permission Required",
					"Permission to use the camera is required to make recordings." +
					" Please enable Settings > BrineRio > Camera and try again.",
					"OK"
				);

				return status;
			}

			if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(
				Permission.Camera))
			{
				await DisplayAlert("Camera Permission Required",
					"Permission to use the camera is required to make recordings.",
					"OK"
				);
			}

			status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
			if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
			{
				await DisplayAlert("Camera Permission Required",
					"Permission to use the camera is required to make recordings." +
					" Please enable Settings > BrineRio > Camera and try again.",
					"OK"
				);

				return status;
			}

			return status;
		}

		public async System.Threading.Tasks.Task<PermissionStatus> CheckAndRequestMicrophonePermission()
		{
			// Android returns Granted without checking or requesting the microphone.
			if (DeviceInfo.Platform == DevicePlatform.Android) return PermissionStatus.Granted;

			var status = await CrossPermissions.Current.CheckPermissionStatusAsync<MicrophonePermission>();
			if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
			{
				await DisplayAlert("Microphone Permission Required",
					"Permission to use the microphone is required to make recordings." +
					" Please enable Settings > BrineRio > Microphone and try again.",
					"OK"
				);

				return status;
			}

			if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(
				Permission.Microphone))
			{
				await DisplayAlert("Microphone Permission Required",
					"Permission to use the microphone is required to make recordings.",
					"OK"
				);
			}

			status = await CrossPermissions.Current.RequestPermissionAsync<MicrophonePermission>();
			if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
			{
				await DisplayAlert("Microphone Permission Required",
					"Permission to use the microphone is required to make recordings." +
					" Please enable Settings > BrineRio > Microphone and try again.",
					"OK"
				);

				return status;
			}

			return status;
		}

		/// <summary>
		/// Runs only on the first launch ever and only once, with the
		/// Application.Current.Properties key as the guard. The first button passed to DisplayAlert
		/// is Help, so true means Help was chosen.
		/// </summary>
		public async Task<bool> ShowWelcomeMessage()
		{
			if (!Xamarin.Essentials.VersionTracking.IsFirstLaunchEver)
				return false; // we only do this at initial install

			if (Application.Current.Properties.ContainsKey("WelcomeMessageShown"))
				return false; // we only do this once

			Application.Current.Properties.Add("WelcomeMessageShown", true);

			var help = await this.DisplayAlert("Welcome!", "Thank you for using BrineRio!  Tap 'OK' to get started or 'Help' for instructions.", "Help", "OK");

			if (help)
            {
				// Assumes the page sits in a TabbedPage with at least two children and switches to
				// the second one.
				var masterPage = this.Parent as TabbedPage;
				masterPage.CurrentPage = masterPage.Children[1];
				return true;
            }

			return false;

		}

		/// <summary>
		/// The request is sent only when the CheckClientVersion key is in
		/// Application.Current.Properties, which ClientVersionIsBad adds; otherwise this returns
		/// true with no network call. The key is removed first, and only a 400 response counts as a
		/// bad version; any other status or an exception passes.
		/// </summary>
		public async Task<bool> CheckClientVersion()
        {
			if (Application.Current.Properties.ContainsKey("CheckClientVersion"))
			{
				Application.Current.Properties.Remove("CheckClientVersion");

				try
				{
					using (var httpClient = new System.Net.Http.HttpClient())
					{
						httpClient.DefaultRequestHeaders.Add("Client-Version", Xamarin.Essentials.VersionTracking.CurrentVersion);
						var result = await httpClient.GetAsync("https://uploads.vote-collect.example/CheckClientVersion");

						if (result.StatusCode == System.Net.HttpStatusCode.BadRequest)
						{
							await ClientVersionIsBad();
							return false;
						}
					}
				}
				catch (Exception)
				{
					// it's ok if this fails, we'll assume that the client version is ok
					// better to try to upload and fail than to fail before
				}
			}

			return true;
		}

		public async Task ClientVersionIsBad()
        {
			// Adding the key makes the next CheckClientVersion call ask the server again. On the
			// path from CheckClientVersion the key has just been removed, so Add does not hit a
			// duplicate.
			Application.Current.Properties.Add("CheckClientVersion", true);

			await DisplayAlert("App Update Required", "Please update the app to continue.", "OK");

			var appInfoService = ServiceContainer.Resolve<AppInfoService>();
			var url = appInfoService.UpdateUrl;
			// The update URL comes from AppInfoService and opens in the system browser after the
			// alert is dismissed.
			await Browser.OpenAsync(new Uri(url));
		}
	}

}
