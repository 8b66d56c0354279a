/*
 * These tests drive the Home tab end to end through Harness. Each test starts the app on a fresh
 * data folder, sometimes seeded with a DataStore.json built by Stored. It then realises row and
 * survey templates, taps and clicks as a person would, and checks the view models, alerts,
 * DataStore.json and the upload folder. One test follows a new submission from the Start button
 * through its answers and recording to an uploaded zip. The other tests use seeded rows to cover
 * failed and retried uploads, opening a row, deletion rules and starting without location or an
 * account.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using BrineRio.Models;
using BrineRio.ViewModels;
using BrineRio.Views;
using Host;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace BrineRio.Tests
{
    public class HomeJobsTests
    {
        /// <summary>
        /// This returns the Home tab only once Program.HomeLoaded holds for it, so callers can read
        /// SubViewModelGroups after the first load.
        /// </summary>
        static SubCollectionPage Home(App app)
        {
            var home = Harness.Tab<SubCollectionPage>(app);
            Harness.WaitFor(() => Program.HomeLoaded(home), "the Home list");
            return home;
        }

        /// <summary>
        /// This realises the survey CollectionView's template for one item, because no renderer
        /// runs here, and then sets the Entry's text. The returned Entry shows what the entry holds
        /// after the set, which may differ from the text given.
        /// </summary>
        static Entry Type(GaResultsPage survey, SurveyItemViewModel item, string text)
        {
            var entry = Harness.Find<Entry>(Harness.Realise(survey.FindByName<CollectionView>("cv").ItemTemplate, item, survey));
            entry.Text = text;
            return entry;
        }

        [Fact]
        public void NewSubmissionIsRecordedSavedAndUploaded()
        {
            var app = Harness.Start();
            var home = Home(app);
            Harness.Click(home.FindByName<Button>("StartNewSubmissionButton"));
            Harness.WaitFor(() => Harness.Top(app) is GaResultsPage, "the survey page");

            var survey = (GaResultsPage)Harness.Top(app);
            var groups = survey.ViewModel.SurveyItemGroupViewModelGroups;
            Assert.Equal(4, groups.Count);
            Assert.Equal(ReturnType.Done, groups.Last().Last().ReturnType);
            Assert.Equal("TAB-7", Type(survey, groups[0][0], "TAB-7").Text);
            var votes = Type(survey, groups[1][0], "1,204");
            Assert.Equal("1204", votes.Text);
            // Both later values are refused: after "1,204" was taken as "1204", the item's
            // Response still reads "1204" after "1204x" and "1000000".
            votes.Text = "1204x";
            votes.Text = "1000000";
            Assert.Equal("1204", groups[1][0].Response);

            Harness.Click(survey.FindByName<Button>("RecordPollTapeButton"));
            Harness.WaitFor(() => home.ViewModel.SubViewModelGroups.Count == 1, "the new row");
            var row = home.ViewModel.SubViewModelGroups.Single(group => group.Name == "55 Trinity Ave SW, Atlanta, GA 30303").Single();
            // The header joins the typed tabulator id with a number in parentheses.
            Assert.Equal("TAB-7 (1)", row.Header);
            Assert.Equal("volunteer@example.org", row.Sub.CreatedBy);
            Assert.Equal(33.7491, row.Sub.Location.Latitude);
            Harness.WaitFor(() => row.UploadStatus == SubUploadStatus.Completed, "the upload");

            var id = row.Id;
            Assert.Equal(1.0, row.UploadProgress);
            Assert.True(row.ShowThumbnail);
            // The video ends up as <id>-video.mp4 in a folder named by the row's id. The cache
            // holds no .mp4 afterwards, so the camera's clip is not left behind.
            Assert.Equal($"{Harness.DataFolder}/{id}/{id}-video.mp4", row.Sub.VideoPath);
            Assert.True(File.Exists(row.Sub.VideoPath));
            Assert.Empty(Directory.GetFiles(Path.Combine(Harness.DataFolder, "cache"), "*.mp4", SearchOption.AllDirectories));
            // Harness.Output captures the console, and the upload must have written both of these
            // lines to it.
            Assert.Contains($"[UPLOAD] {id}.zip", Harness.Output.ToString());
            Assert.Contains("Id-Token: yes", Harness.Output.ToString());
            // The zip holds exactly three entries, each named by the id. They are sorted by name
            // so their order inside the zip does not matter.
            using (var zip = ZipFile.OpenRead(Path.Combine(Harness.UploadFolder, id + ".zip")))
            {
                Assert.Equal(new[] { $"{id}-jto.json", $"{id}-thumb.jpg", $"{id}-video.mp4" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
                var jto = JObject.Parse(new StreamReader(zip.GetEntry($"{id}-jto.json").Open()).ReadToEnd());
                Assert.Equal("volunteer@example.org", (string)jto["CreatedBy"]);
                Assert.Equal("Atlanta", (string)jto["City"]);
                Assert.Equal("Android", (string)jto["DevicePlatform"]);
                Assert.Equal("1204", (string)jto["SurveyItemGroups"][1]["SurveyItems"][0]["Response"]);
            }
            // This polls DataStore.json until the saved copy shows Completed too, not only the
            // row.
            Harness.Stored(id, sub => (int)sub["UploadStatus"] == (int)SubUploadStatus.Completed);
        }
    
        /// <summary>
        /// This is a JSON fragment starting with a comma, meant for Stored's more argument. It
        /// gives a submission one survey group whose Tabulator ID is answered TAB-9.
        /// </summary>
        const string Survey = @",""SurveyItemGroups"":[{""Title"":""Poll Tape Details"",""SurveyItems"":[{""Prompt"":""Tabulator ID"",""Type"":""text"",""Response"":""TAB-9""}]}]";

        /// <summary>
        /// This builds one submission object for a seeded DataStore.json: Sequence 1, Comment1
        /// equal to the id, the status as its integer, and an Atlanta address at 33.7,-84.4. The
        /// text in more is appended just before the closing brace, so it must begin with a comma.
        /// For example, Stored("v2", Completed, "1 A St", video) ends with
        /// ,"VideoPath":"kept.mp4"}.
        /// </summary>
        static string Stored(string id, SubUploadStatus status, string street, string more = "") =>
            $@"{{""Id"":""{id}"",""Sequence"":1,""Comment1"":""{id}"",""UploadStatus"":{(int)status},""Address"":{{""Address1"":""{street}"",""City"":""Atlanta"",""Location"":{{""Latitude"":33.7,""Longitude"":-84.4}}}}{more}}}";

        /// <summary>
        /// Single across all groups, so this throws if the id is missing or listed twice.
        /// </summary>
        static SubViewModel Row(SubCollectionPage home, string id) =>
            home.ViewModel.SubViewModelGroups.SelectMany(group => group).Single(row => row.Id == id);

        /// <summary>
        /// This takes the only CollectionView inside the only Grid of the page content and realises
        /// its item template for the row.
        /// </summary>
        static View Realise(SubCollectionPage home, SubViewModel row) =>
            Harness.Realise(home.Content.LogicalChildren.OfType<Grid>().Single().Children.OfType<CollectionView>().Single().ItemTemplate, row, home);

        /// <summary>
        /// The first Button found in the realised row is taken as its status button.
        /// </summary>
        static void ClickStatus(SubCollectionPage home, SubViewModel row) => Harness.Click(Harness.Find<Button>(Realise(home, row)));

        [Fact]
        public void FailedUploadMarksTheRowErrorAndSavesIt()
        {
            // A row stored as InProgress, with the upload URL pointing at a closed port, loads as
            // Error. The alert below shows its error as Interrupted with code -1.
            var app = Harness.Start($"[{Stored("s1", SubUploadStatus.InProgress, "1 A St")}]", serverUp: false);
            var home = Home(app);
            Harness.MakeVideo("s1");
            var row = Row(home, "s1");
            Assert.Equal(SubUploadStatus.Error, row.UploadStatus);

            // The retry prompt quotes the previous error. The retry then fails against the closed
            // port, replacing code -1 with a message containing "refused" and resetting progress
            // to 0.
            ClickStatus(home, row);
            Assert.Contains("Retry upload?: Previous error:Interrupted.  Please retry.\nCode: -1", AppHost.Alerts);
            Harness.WaitFor(() => row.Sub.FileUploadStatusCode != -1 && row.Sub.FileUploadErrorMessage != null, "the failed upload");
            Assert.Equal(SubUploadStatus.Error, row.UploadStatus);
            Assert.Contains("refused", row.Sub.FileUploadErrorMessage);
            Assert.Equal(0.0, row.UploadProgress);
            Harness.Stored("s1", sub => (string)sub["FileUploadErrorMessage"] == row.Sub.FileUploadErrorMessage);
        }

        [Fact]
        public void RetryOfAnErrorRowUploadsItAgain()
        {
            // The row is seeded as Error with a 502 and no account. The first click fails at
            // sign-in, and only after STANDIN_EMAIL is set does the second click reach the retry
            // prompt quoting Bad Gateway.
            var app = Harness.Start($"[{Stored("s2", SubUploadStatus.Error, "1 A St", @",""FileUploadErrorMessage"":""Bad Gateway"",""FileUploadStatusCode"":502")}]", email: null);
            var home = Home(app);
            Harness.MakeVideo("s2");
            var row = Row(home, "s2");

            ClickStatus(home, row);
            Harness.WaitFor(() => AppHost.Alerts.Contains("Authentication Failed: No account is signed in on this device."), "the failed sign-in");
            System.Environment.SetEnvironmentVariable("STANDIN_EMAIL", "volunteer@example.org");
            ClickStatus(home, row);
            Assert.Contains("Retry upload?: Previous error:Bad Gateway\nCode: 502", AppHost.Alerts);
            Harness.WaitFor(() => row.UploadStatus == SubUploadStatus.Completed, "the upload");
            // A successful upload clears the earlier error message and leaves a thumbnail in the
            // submission's folder.
            Assert.Null(row.Sub.FileUploadErrorMessage);
            Assert.True(File.Exists(Path.Combine(Harness.UploadFolder, "s2.zip")));
            Assert.True(File.Exists(Path.Combine(Harness.DataFolder, "s2", "s2-thumb.jpg")));
            Harness.Stored("s2", sub => (int)sub["UploadStatus"] == (int)SubUploadStatus.Completed);
        }
    
        /// <summary>
        /// This fires the only gesture recognizer of a freshly realised view of the row, which must
        /// be a TapGestureRecognizer.
        /// </summary>
        static void Tap(SubCollectionPage home, string id)
        {
            var view = Realise(home, Row(home, id));
            ((TapGestureRecognizer)view.GestureRecognizers.Single()).SendTapped(view);
        }

        /// <summary>
        /// This triggers the page's Delete toolbar item. Single throws if the page has none or more
        /// than one.
        /// </summary>
        static void Activate(Page page) => ((IMenuItemController)page.ToolbarItems.Single(item => item.Text == "Delete")).Activate();

        [Fact]
        public void RowOpensItsAnswersReadOnlyAndItsRecording()
        {
            // Both rows have a VideoPath, but only v1 also has survey answers. Tapping v1 opens
            // its survey, while v2 goes straight to the player.
            const string video = @",""VideoPath"":""kept.mp4""";
            var app = Harness.Start($"[{Stored("v1", SubUploadStatus.Completed, "1 A St", Survey + video)},{Stored("v2", SubUploadStatus.Completed, "1 A St", video)}]");
            var home = Home(app);
            var path = Harness.MakeVideo("v1");

            Tap(home, "v1");
            var survey = Assert.IsType<GaResultsPage>(Harness.Top(app));
            // Opened from a row, the survey is not new: the recording button shows, and the stored
            // TAB-9 answer sits in a disabled Entry.
            Assert.False(survey.ViewModel.IsNew);
            Assert.True(survey.FindByName<Button>("ViewRecordingButton").IsVisible);
            var entry = Harness.Find<Entry>(Harness.Realise(survey.FindByName<CollectionView>("cv").ItemTemplate, survey.ViewModel.SurveyItemGroupViewModelGroups[0][0], survey));
            Assert.Equal("TAB-9", entry.Text);
            Assert.False(entry.IsEnabled);

            Harness.Click(survey.FindByName<Button>("ViewRecordingButton"));
            var player = Assert.IsType<PlayVideoResourcePage>(Harness.Top(app));
            // The player's file is the clip MakeVideo placed in v1's folder, not the stored
            // kept.mp4.
            Assert.Equal(path, ((FormsVideoLibrary.FileVideoSource)((FormsVideoLibrary.VideoPlayer)player.Content).Source).File);

            // Go back to Home first. v2's player is titled v2, which is both its id and its
            // Comment1.
            player.Navigation.PopToRootAsync().Wait();
            Tap(home, "v2");
            player = Assert.IsType<PlayVideoResourcePage>(Harness.Top(app));
            Assert.Equal("v2", player.Title);
        }

        [Fact]
        public void DeleteOnlyAfterUploadFromStatusSurveyAndVideoPage()
        {
            // There are four rows. d1 is still in Error. d2 and d3 are uploaded and share the "2 B
            // St" group, and d3 has answers. d4 is uploaded with a video and no answers.
            var app = Harness.Start($"[{Stored("d1", SubUploadStatus.Error, "1 A St", Survey)},{Stored("d2", SubUploadStatus.Completed, "2 B St")},"
                + $"{Stored("d3", SubUploadStatus.Completed, "2 B St", Survey)},{Stored("d4", SubUploadStatus.Completed, "3 C St", @",""VideoPath"":""x.mp4""")}]");
            var home = Home(app);
            var groups = home.ViewModel.SubViewModelGroups;

            // d1 is not uploaded, so Delete is refused with an alert and the survey page is popped
            // by hand.
            Tap(home, "d1");
            Activate(Harness.Top(app));
            Assert.Contains("Upload Incomplete: Please retry after the recording has been successfully uploaded.", AppHost.Alerts);
            Harness.Top(app).Navigation.PopAsync().Wait();

            // For an uploaded row, the status button deletes it. The shared group must then hold
            // only d3.
            ClickStatus(home, Row(home, "d2"));
            Harness.WaitFor(() => groups.Single(group => group.Name == "2 B St, Atlanta").Select(row => row.Id).SequenceEqual(new[] { "d3" }), "d2 to go");

            Tap(home, "d3");
            Activate(Harness.Top(app));
            // Deleting from the survey page closes it until the top page is AppHome.
            Harness.WaitFor(() => Harness.Top(app) is AppHome, "the survey page to close");

            Tap(home, "d4");
            Activate(Assert.IsType<PlayVideoResourcePage>(Harness.Top(app)));
            // Removing d4 also removes its now-empty group, leaving only d1's group.
            Harness.WaitFor(() => groups.Select(group => group.Name).SequenceEqual(new[] { "1 A St, Atlanta" }), "d4 and its group to go");
            // There are three confirmations, for d2, d3 and d4. d1 was refused before any
            // confirmation.
            Assert.Equal(3, AppHost.Alerts.Count(alert => alert.StartsWith("Delete recording?")));
            Harness.Stored(subs => subs.Select(sub => (string)sub["Id"]).SequenceEqual(new[] { "d1" }));
        }

        [Fact]
        public void NoSubmissionWithoutLocationOrSignIn()
        {
            // With location off, the survey still opens, but recording shows a Location Error
            // alert, hides the busy overlay and adds no row.
            var app = Harness.Start(location: null);
            var home = Home(app);
            Harness.Click(home.FindByName<Button>("StartNewSubmissionButton"));
            Harness.WaitFor(() => Harness.Top(app) is GaResultsPage, "the survey page");
            Harness.Click(((GaResultsPage)Harness.Top(app)).FindByName<Button>("RecordPollTapeButton"));
            Harness.WaitFor(() => !home.FindByName<StackLayout>("aiLayout").IsVisible, "the overlay to hide");
            Assert.Contains("Location Error: Error: Location services are not enabled on device.", AppHost.Alerts);
            Assert.Empty(home.ViewModel.SubViewModelGroups);

            // A second Start gets a fresh data folder. With no account, sign-in fails as soon as
            // Start is clicked, so the survey never opens and the tabbed page stays on Home.
            app = Harness.Start(email: null);
            home = Home(app);
            Harness.Click(home.FindByName<Button>("StartNewSubmissionButton"));
            Assert.Contains("Authentication Failed: No account is signed in on this device.", AppHost.Alerts);
            Assert.False(home.FindByName<StackLayout>("aiLayout").IsVisible);
            Assert.Same(home, ((TabbedPage)Harness.Top(app)).CurrentPage);
        }
    }
}
