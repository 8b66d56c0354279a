/*
 * Drives the shell UI end to end against two seeded records. It installs AppShell, finds the list
 * page and its ListView, then clicks row status buttons, records a new submission and taps a row
 * to open the player. Each step waits through Harness.WaitFor because list changes arrive after
 * the click returns.
 */
using System.IO;
using System.Linq;
using BrineRio.ViewModels;
using BrineRio.Views;
using Host;
using Xamarin.Forms;
using Xunit;

namespace BrineRio.Tests
{
    public class ShellTests
    {
        [Fact]
        public void ShellListsRecordsUploadsDeletesRetriesAndPlays()
        {
            var app = Harness.Start(@"[{""Id"":""old"",""Comment1"":""old"",""UploadStatus"":3,""Address"":{""Address1"":""1 A St"",""Location"":{""Latitude"":33.7,""Longitude"":-84.4}}},
                                       {""Id"":""new"",""Comment1"":""new"",""UploadStatus"":4,""Address"":{""Address1"":""1 A St"",""Location"":{""Latitude"":33.7,""Longitude"":-84.4}}}]");
            app.MainPage = new AppShell();
            Assert.Equal("Version " + Xamarin.Essentials.VersionTracking.CurrentVersion, app.MainPage.FindByName<Label>("VersionLabel").Text);
            var page = Assert.IsType<SubListPage>(((IShellSectionController)((Shell)app.MainPage).CurrentItem.CurrentItem).PresentedPage);
            var list = page.ViewModel.SubList;
            Harness.WaitFor(() => list.Count == 2, "the list");
            // Rows come in the reverse of the seed order.
            Assert.Equal(new[] { "new", "old" }, list.Select(row => row.Id));
            // The ListView is the only child of the page's single Grid.
            var listView = (ListView)page.Content.LogicalChildren.OfType<Grid>().Single().Children.Single();

            // Realises the item template for the given row and clicks the Button found in the
            // result.
            void ClickStatus(SubViewModel row) => Harness.Click(Harness.Find<Button>(Harness.Realise(listView.ItemTemplate, row, listView)));
            // Clicking the completed "old" row's status button deletes that row.
            ClickStatus(list[1]);
            Harness.WaitFor(() => list.Select(row => row.Id).SequenceEqual(new[] { "new" }), "the deleted row to go");

            // The video for "new" is made before its status button is clicked, and the retried
            // upload must then reach Completed.
            Harness.MakeVideo("new");
            ClickStatus(list[0]);
            Harness.WaitFor(() => list[0].UploadStatus == SubUploadStatus.Completed, "the retried upload");

            Harness.Click(page.FindByName<Button>("StartNewSubmissionButton"));
            // The count is 2 again because "old" was deleted, and the new recording sits at index
            // 0.
            Harness.WaitFor(() => list.Count == 2 && list[0].UploadStatus == SubUploadStatus.Completed, "the new recording's upload");
            var recorded = list[0];
            Assert.Equal("55 Trinity Ave SW, Atlanta, GA 30303", recorded.Sub.Address.AddressFormatted);
            Assert.True(File.Exists(recorded.Sub.VideoPath));
            Assert.True(File.Exists(Path.Combine(Harness.UploadFolder, recorded.Id + ".zip")));
            // The stored record for the new Id must also show Completed, not just the view model.
            Harness.Stored(recorded.Id, sub => (int)sub["UploadStatus"] == (int)SubUploadStatus.Completed);

            // Tapping row 0 pushes a modal player whose source file is the recording's video path.
            listView.NotifyRowTapped(0, null);
            var player = Assert.IsType<PlayVideoResourcePage>(page.Navigation.ModalStack.Last());
            Assert.Equal(recorded.Sub.VideoPath, ((FormsVideoLibrary.FileVideoSource)((FormsVideoLibrary.VideoPlayer)player.Content).Source).File);
        }
    }
}
