/*
 * Shows the list of submissions held in a SubListViewModel and handles two kinds of taps. Tapping
 * a row opens a modal video player for that submission, but only when it has a local video path.
 * Tapping a status button looks up the submission in the shared data store and acts on its upload
 * status. A completed upload can have its local copy deleted, and a failed upload can be retried.
 */
using BrineRio.Models;
using BrineRio.Services;
using BrineRio.Utils;
using BrineRio.ViewModels;
using Microsoft.MobCAT;
using Microsoft.MobCAT.Forms.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubListPage : BaseContentPage<SubListViewModel>
    {
        public SubListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast assumes every row item is a SubViewModel.
        /// </summary>
        private async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            var player = new PlayVideoResourcePage();
            player.Sub = ((SubViewModel)e.Item).Sub;
            
            // A submission without a local video path has nothing to play, so no modal page is
            // pushed; the row is de-selected either way.
            if (!player.Sub.VideoPath.IsNullOrEmpty())
                await this.Navigation.PushModalAsync(player);

            // De-select tapped item
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// The button's CommandParameter must hold the submission id string, since both the lookup
        /// and the delete use it.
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
                        // The item is removed from the store first and then from the view model's
                        // list, so the page matches stored data.
                        await subs.DeleteItemAsync((string)button.CommandParameter);
                        ViewModel.DeleteSub(sub);
                    }
                    break;
                case SubUploadStatus.Error:
                    // A missing or blank error message is shown as "Unknown".
                    if (await DisplayAlert("Retry upload?", $"Previous error:{sub.FileUploadErrorMessage.IfNullOrWhitespace("Unknown")}\nCode: {sub.FileUploadStatusCode}", "Yes", "No"))
                    {
                        await ViewModel.UploadSub(sub);
                    }
                    break;
                // A click during an upload that is still in progress does nothing.
                case SubUploadStatus.InProgress:
                    break;
                default:
                    break;
            }
        }
    }
}
