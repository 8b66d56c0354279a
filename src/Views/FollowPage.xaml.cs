/*
 * Loads a fixed web page into this page's WebView each time the page appears, unless it is already
 * loaded, and shows a busy indicator until navigation finishes.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Http;
using BrineRio.Models;
using BrineRio.Services;
using BrineRio.ViewModels;
using Xamarin.Forms.Internals;

namespace BrineRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FollowPage : ContentPage
    {
        public string Source { get; set; }

        public FollowPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            string url = "https://civicnews.example/newsletter";

            // A null or non-URL source makes the right side null, so the page loads; returning to
            // an already loaded page skips reloading and the indicator stays hidden.
            if (!url.Equals((WebView.Source as UrlWebViewSource)?.Url))
            {
                aiLayout.IsVisible = true;
                ai.IsVisible = true;
                WebView.Source = url;
            }
        }

        /// <summary>
        /// Navigated fires whether the load succeeded or failed, so the indicator is always
        /// cleared.
        /// </summary>
        void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            aiLayout.IsVisible = false;
            ai.IsVisible = false;
        }

    }

}
