/*
 * These tests cover the Help, Follow and About tabs of the tabbed root page. The web tabs are
 * selected and their WebViews are sent a Navigated event, as a platform would do. About's links,
 * version text and sign-in buttons are driven through their commands and clicks. Each Start gives
 * a fresh data folder, and the second Start in the About test runs with no account signed in.
 */
using System.Linq;
using BrineRio.Services;
using BrineRio.Views;
using Host;
using Xamarin.Forms;
using Xunit;

namespace BrineRio.Tests
{
    public class OtherTabsTests
    {
        /// <summary>
        /// This raises Navigated with Success for the view's current URL. The tests expect the
        /// page's busy overlay to be hidden after it.
        /// </summary>
        static void Navigated(WebView view) =>
            view.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, view.Source, ((UrlWebViewSource)view.Source).Url, WebNavigationResult.Success));

        [Fact]
        public void HelpAndFollowLoadOnceWithTheBusyOverlay()
        {
            var app = Harness.Start();
            var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
            var help = Harness.Tab<HelpPage>(app);
            var follow = Harness.Tab<FollowPage>(app);

            // Once Help is the current tab, its WebView points at AppInfoService.HelpUrl, and the
            // overlay shows until Navigated arrives.
            tabs.CurrentPage = help;
            var helpView = help.FindByName<WebView>("WebView");
            Assert.Equal(Harness.Resolve<AppInfoService>().HelpUrl, ((UrlWebViewSource)helpView.Source).Url);
            Assert.True(help.FindByName<StackLayout>("aiLayout").IsVisible);
            Navigated(helpView);
            Assert.False(help.FindByName<StackLayout>("aiLayout").IsVisible);

            tabs.CurrentPage = follow;
            var followView = follow.FindByName<WebView>("WebView");
            Assert.Equal("https://civicnews.example/newsletter", ((UrlWebViewSource)followView.Source).Url);
            Navigated(followView);

            // Switching away and back keeps the very same source object and leaves both overlays
            // hidden, so neither page starts loading again.
            var loaded = helpView.Source;
            tabs.CurrentPage = help;
            tabs.CurrentPage = follow;
            Assert.Same(loaded, helpView.Source);
            Assert.False(help.FindByName<StackLayout>("aiLayout").IsVisible);
            Assert.False(follow.FindByName<StackLayout>("aiLayout").IsVisible);
        }

        /// <summary>
        /// This looks only in the first StackLayout of the page content, and Single throws if no
        /// button, or more than one, has the text.
        /// </summary>
        static Button AboutButton(AboutPage about, string text) =>
            about.Content.LogicalChildren.OfType<StackLayout>().First().Children.OfType<Button>().Single(button => button.Text == text);

        [Fact]
        public void AboutShowsVersionOpensLinksAndSignsInAndOut()
        {
            var app = Harness.Start();
            var about = Harness.Tab<AboutPage>(app);
            ((TabbedPage)((NavigationPage)app.MainPage).RootPage).CurrentPage = about;
            Assert.Equal("v" + Xamarin.Essentials.VersionTracking.CurrentVersion, about.ViewModel.VersionText);
            Assert.True(about.ViewModel.IsSignedOut);

            var links = about.Content.LogicalChildren.OfType<StackLayout>().First().Children.OfType<Label>()
                .Where(label => label.FormattedText != null).Select(label => (TapGestureRecognizer)label.FormattedText.Spans[0].GestureRecognizers[0]);
            foreach (var link in links)
                link.Command.Execute(link.CommandParameter);
            Assert.Contains("[BROWSER] https://tallyline.example/brinerio\n", Harness.Output.ToString());
            Assert.Contains("[BROWSER] https://tallyline.example/privacy\n", Harness.Output.ToString());

            // Sign-in uses the account named in STANDIN_EMAIL, so the email shown is the Harness
            // default.
            Harness.Click(AboutButton(about, "Sign In"));
            Harness.WaitFor(() => about.ViewModel.IsSignedIn, "the sign-in");
            Assert.Equal("volunteer@example.org", about.ViewModel.EmailText);
            Assert.True(AboutButton(about, "Sign Out").IsVisible);
            Assert.False(AboutButton(about, "Sign In").IsVisible);

            // Signing out must also clear the stored token, so LoadOauthToken gives null.
            Harness.Click(AboutButton(about, "Sign Out"));
            Harness.WaitFor(() => about.ViewModel.IsSignedOut, "the sign-out");
            Assert.Null(Harness.Resolve<OauthService>().LoadOauthToken().Result);

            // With no account, sign-in fails with an alert straight away, the overlay stays hidden
            // and the page stays signed out, even without the About tab selected.
            app = Harness.Start(email: null);
            about = Harness.Tab<AboutPage>(app);
            Harness.Click(AboutButton(about, "Sign In"));
            Assert.Contains("Authentication Failed: No account is signed in on this device.", AppHost.Alerts);
            Assert.False(about.FindByName<StackLayout>("aiLayout").IsVisible);
            Assert.True(about.ViewModel.IsSignedOut);
        }
    }
}
