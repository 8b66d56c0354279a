/*
 * Plays a recording stored on the device and lets the user delete the local copy. On appearing, it
 * replaces the page content with a player for the file named from Sub.Id. Deletion goes through
 * SubCollectionViewModel, then the page pops. Sub and SubCollectionViewModel must be set before
 * the page appears.
 */
using BrineRio.Models;
using BrineRio.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Microsoft.MobCAT;
using Xamarin.Forms.Xaml;

namespace BrineRio.Views
{
    public partial class PlayVideoResourcePage : ContentPage
    {
        public Sub Sub { get; set; }
        public SubCollectionViewModel SubCollectionViewModel { get; set; }

        public PlayVideoResourcePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //provide video view source
            var root = FileSystem.AppDataDirectory;
            // For a Sub whose Id is abc, this gives <AppDataDirectory>/abc/abc-video.mp4.
            var videoPath = $"{root}/{Sub.Id}/{Sub.Id}-video.mp4";
            Content = new FormsVideoLibrary.VideoPlayer()
            {
                Source = new FormsVideoLibrary.FileVideoSource()
                {
                    File = videoPath
                }
            };

            Title = Sub.Comment1;
        }

        protected async void OnDeleteTapped(Object sender, EventArgs e)
        {
            // Local deletion is allowed only after the upload has completed; otherwise nothing is
            // removed and the user is told to retry later.
            if (Sub.UploadStatus == SubUploadStatus.Completed)
            {
                var result = await DisplayAlert(
                    "Delete recording?",
                    "This will only delete the copy of the recording on this device. The uploaded copy of this recording will not be affected.",
                    "Yes", "No");

                if (result == false)
                    return;

                await SubCollectionViewModel.DeleteSub(Sub);

                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert("Upload Incomplete", "Please retry after the recording has been successfully uploaded.", "OK");
            }
        }
    }
}
