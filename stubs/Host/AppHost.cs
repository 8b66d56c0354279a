// Stand-in for the platform head's start-up and for what the renderers do: Forms is started on
// the stand-in platform, pages are marked platform-enabled, every alert is written to the console
// and answered, and Appearing/Disappearing are sent as a phone sends them.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using BrineRio;
using BrineRio.Services;
using Microsoft.MobCAT;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public static class AppHost
    {
        static readonly PropertyInfo isPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        static readonly object alertSubscriber = new object();

        /// <summary>
        /// Alert answers by title; an alert not named here gets its accept button.
        /// </summary>
        public static ConcurrentDictionary<string, bool> Answers { get; } = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Every alert shown, as "title: message".
        /// </summary>
        public static ConcurrentQueue<string> Alerts { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Does what the Android head does: starts Forms, runs Bootstrap with the platform's services,
        /// creates App, starts it and shows its main page.
        /// </summary>
        public static App Start()
        {
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<SystemResourcesProvider>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, (page, alert) =>
            {
                var answer = alert.Accept == null || !Answers.TryGetValue(alert.Title, out var given) || given;
                Alerts.Enqueue($"{alert.Title}: {alert.Message}");
                Console.WriteLine($"[ALERT] {alert.Title}: {alert.Message} -> {(answer ? alert.Accept ?? alert.Cancel : alert.Cancel)}");
                alert.SetResult(answer);
            });

            Bootstrap.Begin(() =>
            {
                ServiceContainer.Register<IMediaService>(new MediaService());
                var uploadUrl = Environment.GetEnvironmentVariable("UPLOAD_URL");
                if (!string.IsNullOrEmpty(uploadUrl))
                    ServiceContainer.Register(new AppInfoService { UploadUrl = uploadUrl });
            });

            var app = new App();
            app.DescendantAdded += (sender, e) => Track(e.Element);
            app.ModalPushed += (sender, e) =>
            {
                Track(e.Modal);
                var stack = app.MainPage.Navigation.ModalStack;
                (stack.Count > 1 ? stack[stack.Count - 2] : app.MainPage).SendDisappearing();
                e.Modal.SendAppearing();
            };
            app.ModalPopped += (sender, e) =>
            {
                e.Modal.SendDisappearing();
                (app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage).SendAppearing();
            };
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage))
                    return;
                Track(app.MainPage);
                app.MainPage.SendAppearing();
            };
            Track(app.MainPage);
            app.SendStart();
            app.MainPage.SendAppearing();
            return app;
        }

        /// <summary>
        /// Marks the element's pages platform-enabled and follows its pushes, pops and tab changes.
        /// </summary>
        static void Track(Element element)
        {
            if (element is Shell shell)
                ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            foreach (var child in element.LogicalChildren.ToList())
                Track(child);
            if (element is Page page)
                isPlatformEnabled.SetValue(page, true);
            if (element is NavigationPage navigation)
            {
                navigation.Pushed += (sender, e) =>
                {
                    navigation.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault()?.SendDisappearing();
                    e.Page.SendAppearing();
                };
                navigation.Popped += (sender, e) =>
                {
                    e.Page.SendDisappearing();
                    navigation.CurrentPage.SendAppearing();
                };
            }
            if (element is TabbedPage tabs)
            {
                tabs.PropertyChanging += (sender, e) =>
                {
                    if (e.PropertyName == nameof(TabbedPage.CurrentPage))
                        tabs.CurrentPage?.SendDisappearing();
                };
                tabs.CurrentPageChanged += (sender, e) => tabs.CurrentPage.SendAppearing();
            }
        }
    }
}
