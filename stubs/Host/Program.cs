// Stand-in for the platform head's launch: starts the app and prints what its first screen holds.
using System;
using System.Linq;
using BrineRio;
using BrineRio.Views;
using Xamarin.Forms;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            var app = AppHost.Start();
            var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
            Console.WriteLine("Tabs: " + string.Join(" | ", tabs.Children.Select(page => page.Title)) + $" (showing {tabs.CurrentPage.Title})");

            var home = (SubCollectionPage)tabs.Children[0];
            WaitUntil(() => HomeLoaded(home));
            foreach (var group in home.ViewModel.SubViewModelGroups)
            {
                Console.WriteLine(group.Name);
                foreach (var row in group)
                    Console.WriteLine($"    {row.Header} | {row.CreatedDate:g} | {row.UploadStatus}");
            }
            if (home.ViewModel.SubViewModelGroups.Count == 0)
                Console.WriteLine("(no submissions)");
        }

        /// <summary>
        /// True once the Home list holds every stored submission.
        /// </summary>
        public static bool HomeLoaded(SubCollectionPage home)
        {
            var store = Microsoft.MobCAT.ServiceContainer.Resolve<BrineRio.Services.IDataStore<BrineRio.Models.Sub>>();
            return store.Initialization.IsCompleted && !home.ViewModel.IsBusy
                && home.ViewModel.SubViewModelGroups.Sum(group => group.Count) == store.GetItemsAsync().Result.Count();
        }

        public static bool WaitUntil(Func<bool> condition, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                System.Threading.Thread.Sleep(50);
            }
            return true;
        }
    }
}
