/*
 * Manages the about page's sign-in state. On appearing it loads the stored OAuth token into the
 * view model. Sign-in shows a busy indicator and starts OAuth through OauthService, and the result
 * comes back through the OauthDelegate callbacks. Each callback hides the indicator on the main
 * thread. Sign-out clears both the stored token and the view model's copy.
 */
namespace BrineRio.Views
{
    #region Using Directives

    using System;
    using System.Threading.Tasks;
    using BrineRio.Services;
    using BrineRio.ViewModels;
    using Microsoft.MobCAT;
    using Microsoft.MobCAT.Forms.Pages;
    using Xamarin.Auth;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    #endregion

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : BaseContentPage<AboutViewModel>, OauthDelegate
    {

        public AboutPage()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reads the saved token synchronously, so a token from an earlier sign-in is shown
            // whenever the page appears.
            this.ViewModel.OauthToken = ServiceContainer.Resolve<OauthService>().LoadOauthToken().Result;
        }

        public async void SignInClicked(object sender, EventArgs e)
        {
            // The visible indicator layout doubles as an in-progress flag, so taps while a sign-in
            // is pending are ignored.
            if (this.aiLayout.IsVisible) return;

            this.ai.IsRunning = true;
            this.ai.IsVisible = true;
            this.aiLayout.IsVisible = true;
            // Passes this page as the delegate, so the outcome arrives later through one of the
            // three callbacks below, which hide the indicator again.
            await ServiceContainer.Resolve<OauthService>().AuthenticateAsync(this);
        }

        public async void SignOutClicked(object sender, EventArgs e)
        {
            // Saving null clears the stored token, so the next OnAppearing loads none.
            await ServiceContainer.Resolve<OauthService>().SaveOauthToken(null);
            this.ViewModel.OauthToken = null;
        }

        public async Task OnAuthenticationCompleted(OauthToken oauthToken)
        {
            // View changes are posted to the main thread. The token is reloaded from storage
            // rather than taken from the argument.
            Device.BeginInvokeOnMainThread(async () => {
                this.aiLayout.IsVisible = false;
                this.ai.IsVisible = false;
                this.ViewModel.OauthToken = await ServiceContainer.Resolve<OauthService>().LoadOauthToken();
            });
        }

        public async Task OnAuthenticationFailed(string message, AuthenticatorErrorEventArgs exception)
        {
            Device.BeginInvokeOnMainThread(async () => {
                this.aiLayout.IsVisible = false;
                this.ai.IsVisible = false;
                await this.DisplayAlert("Authentication Failed", message, "OK");
            });
        }

        public async Task OnAuthenticationCanceled()
        {
            Device.BeginInvokeOnMainThread(async () => {
                this.aiLayout.IsVisible = false;
                this.ai.IsVisible = false;
            });
        }
    }
}
