/*
 * Shows the help web page in a WebView, reading its URL from AppInfoService each time the page
 * appears and hiding the loading indicator once navigation finishes.
 */
using BrineRio.Services;
using Microsoft.MobCAT;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public string Source { get; set; }

        public HelpPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var appInfoService = ServiceContainer.Resolve<AppInfoService>();
            var source = appInfoService.HelpUrl; 

            // Reload only when the URL differs from what the WebView already shows, so returning
            // keeps the loaded page; the indicator stays visible until OnNavigated.
            if (!source.Equals((WebView.Source as UrlWebViewSource)?.Url))
            {
                aiLayout.IsVisible = true;
                ai.IsVisible = true;
                WebView.Source = source;
            }
        }

        void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            aiLayout.IsVisible = false;
            ai.IsVisible = false;
        }
    }
}
