/*
 * Shell container whose constructor builds its XAML layout, then labels it with the app version
 * from the service container.
 */
using BrineRio.Localization;
using BrineRio.Services;
using BrineRio.Views;
using Microsoft.MobCAT;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates VersionLabel, and relies on
            // AppInfoService being registered beforehand.
            VersionLabel.Text = "Version " + ServiceContainer.Resolve<AppInfoService>().Version;
        }
    }
}
