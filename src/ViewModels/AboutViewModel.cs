/*
 * Supplies an about screen with sign-in state, the signed-in email, the app version and a command
 * that opens tapped links in the system browser.
 */
using System;
using System.Windows.Input;
using BrineRio.Models;
using BrineRio.Services;
using Microsoft.MobCAT;
using Microsoft.MobCAT.MVVM;
using Plugin.FileUploader.Abstractions;
using Xamarin.Essentials;

namespace BrineRio.ViewModels
{
    public class AboutViewModel : BaseNavigationViewModel
    {
        private OauthToken oauthToken = null;
        public ICommand LinkTappedCmd => new Command<string>(LinkTapped);

        public AboutViewModel() : base()
        {
        }

        /// <summary>
        /// IsSignedIn, IsSignedOut and EmailText are computed from the token, so they are raised
        /// here whenever it is set.
        /// </summary>
        public OauthToken OauthToken { get => oauthToken; set { RaiseAndUpdate(ref oauthToken, value); Raise("IsSignedIn"); Raise("IsSignedOut"); Raise("EmailText"); } }
        public bool IsSignedIn => OauthToken != null;
        public bool IsSignedOut => !IsSignedIn;
        public string VersionText => "v" + ServiceContainer.Resolve<AppInfoService>().Version;
        public string EmailText => oauthToken?.Email;

        protected async void LinkTapped(string url)
        {
            await Browser.OpenAsync(new Uri(url), BrowserLaunchMode.SystemPreferred);
        }
    }
}
