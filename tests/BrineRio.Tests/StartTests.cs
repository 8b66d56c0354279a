/*
 * Checks the tabbed start layout. The Home tab must list stored submissions grouped by address. A
 * first launch must show one welcome alert and open Help. Both tests start Harness and read the
 * TabbedPage as the root of the NavigationPage.
 */
using System.Linq;
using BrineRio.Views;
using Host;
using Xamarin.Forms;
using Xunit;

namespace BrineRio.Tests
{
    public class StartTests
    {
        [Fact]
        public void HomeListsStoredSubmissionsGroupedByAddress()
        {
            // a1 and a2 share an address and form one group, while b1 has no postal code.
            var app = Harness.Start(@"[
                {""Id"":""a1"",""Sequence"":1,""UploadStatus"":3,""Comment1"":""first"",""CreatedDate"":""2026-11-03T07:15:00"",""Address"":{""Address1"":""55 Trinity Ave SW"",""City"":""Atlanta"",""State"":""GA"",""PostalCode"":""30303""}},
                {""Id"":""b1"",""Sequence"":2,""UploadStatus"":0,""Comment1"":""second"",""Address"":{""Address1"":""2 E Bay St"",""City"":""Savannah"",""State"":""GA""}},
                {""Id"":""a2"",""Sequence"":3,""UploadStatus"":4,""Address"":{""Address1"":""55 Trinity Ave SW"",""City"":""Atlanta"",""State"":""GA"",""PostalCode"":""30303""},
                 ""SurveyItemGroups"":[{""Title"":""Poll Tape Details"",""SurveyItems"":[{""Prompt"":""Tabulator ID"",""Type"":""text"",""Response"":""TAB-7""}]}]}]");
            var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
            Assert.Equal(new[] { "Home", "Help", "Follow", "About" }, tabs.Children.Select(page => page.Title));
            var home = Harness.Tab<SubCollectionPage>(app);
            Assert.Same(home, tabs.CurrentPage);
            Harness.WaitFor(() => Program.HomeLoaded(home), "the Home list");

            var groups = home.ViewModel.SubViewModelGroups;
            // Group names join the address parts with commas and leave out the missing postal
            // code.
            Assert.Equal(new[] { "55 Trinity Ave SW, Atlanta, GA 30303", "2 E Bay St, Savannah, GA" }, groups.Select(group => group.Name));
            // With no Comment1, a2's header falls back to its survey response, and each header
            // ends with the Sequence in parentheses.
            Assert.Equal(new[] { "first (1)", "TAB-7 (3)" }, groups[0].Select(row => row.Header));
            Assert.Equal(new[] { "\uF2ED", "\uF06A" }, groups[0].Select(row => row.StatusIcon));
            // The completed row reports full progress, 1.0.
            Assert.Equal(1.0, groups[0][0].UploadProgress);
        }

        [Fact]
        public void FirstLaunchWelcomesAndHelpOpensTheHelpTab()
        {
            var app = Harness.Start(welcomeHelp: true);
            var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
            Assert.Single(AppHost.Alerts, alert => alert.StartsWith("Welcome!"));
            Assert.IsType<HelpPage>(tabs.CurrentPage);

            // Moving to Home must not raise a second alert, so the count stays at one.
            tabs.CurrentPage = tabs.Children[0];
            Assert.Single(AppHost.Alerts);
        }
    }
}
