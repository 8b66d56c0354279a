using System;
using System.IO;
using System.Linq;
using BrineRio;
using Host;
using Microsoft.MobCAT;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrineRio.Tests
{
    /// <summary>
    /// Starts the app through the host stand-in, each time on a data folder of its own, and does
    /// what a person's taps and a platform's renderer would.
    /// </summary>
    public static class Harness
    {
        static readonly Lazy<string> uploadUrl = new Lazy<string>(() =>
            UploadServer.UploadServer.Start(0, Path.Combine(Path.GetTempPath(), "brinerio-uploads")).Urls.First() + "/Sub/Upload");
        public static readonly StringWriter Output = new StringWriter();

        public static string UploadFolder => Path.Combine(Path.GetTempPath(), "brinerio-uploads");

        /// <summary>
        /// A new data folder with the given DataStore.json, the settings of the stand-ins, then App.
        /// </summary>
        public static App Start(string dataStoreJson = null, string email = "volunteer@example.org", string location = "33.7491,-84.3881", bool serverUp = true, bool welcomeHelp = false)
        {
            Console.SetOut(TextWriter.Synchronized(Output));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "brinerio-tests", Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable("STANDIN_EMAIL", email);
            Environment.SetEnvironmentVariable("STANDIN_LOCATION", location);
            Environment.SetEnvironmentVariable("UPLOAD_URL", serverUp ? uploadUrl.Value : "http://127.0.0.1:9/Sub/Upload");
            if (dataStoreJson != null)
                File.WriteAllText(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "DataStore.json"), dataStoreJson);
            AppHost.Answers.Clear();
            AppHost.Answers["Welcome!"] = welcomeHelp;
            while (AppHost.Alerts.TryDequeue(out _)) { }
            return AppHost.Start();
        }

        public static string DataFolder => Xamarin.Essentials.FileSystem.AppDataDirectory;

        /// <summary>
        /// A short clip saved as a stored submission's video, as the app's transcode leaves it.
        /// </summary>
        public static string MakeVideo(string id)
        {
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(DataFolder, id)).FullName, id + "-video.mp4");
            var clip = Plugin.Media.CrossMedia.Current.TakeVideoAsync(new Plugin.Media.Abstractions.StoreVideoOptions { Name = id }).Result.Path;
            File.Move(clip, path);
            return path;
        }

        public static T Tab<T>(App app) where T : Page =>
            ((TabbedPage)((NavigationPage)app.MainPage).RootPage).Children.OfType<T>().Single();

        public static Page Top(App app) => ((NavigationPage)app.MainPage).CurrentPage;

        public static void WaitFor(Func<bool> condition, string what, int seconds = 60) =>
            Assert.True(Program.WaitUntil(condition, seconds), "Timed out waiting for " + what + "\n" + Output);

        /// <summary>
        /// The view a CollectionView or ListView template makes for an item, as the renderer would.
        /// </summary>
        public static View Realise(DataTemplate template, object item, Element parent)
        {
            var content = template.CreateContent();
            var view = content is ViewCell cell ? cell.View : (View)content;
            view.Parent = parent;
            view.BindingContext = item;
            return view;
        }

        public static T Find<T>(View view, Func<T, bool> match = null) where T : Element =>
            view.LogicalChildren.OfType<T>().Concat(view.LogicalChildren.OfType<View>().SelectMany(child => child.LogicalChildren.OfType<T>()))
                .First(element => match == null || match(element));

        public static void Click(Button button) => ((IButtonController)button).SendClicked();

        /// <summary>
        /// The submissions in DataStore.json once until holds for them.
        /// </summary>
        public static JObject[] Stored(Func<JObject[], bool> until)
        {
            JObject[] subs = null;
            WaitFor(() =>
            {
                try
                {
                    subs = JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, "DataStore.json"))).OfType<JObject>().ToArray();
                    return until(subs);
                }
                catch (IOException) { return false; }
                catch (Newtonsoft.Json.JsonException) { return false; }
            }, "DataStore.json");
            return subs;
        }

        public static JObject Stored(string id, Func<JObject, bool> until) =>
            Stored(subs => subs.Any(sub => (string)sub["Id"] == id && until(sub))).Single(sub => (string)sub["Id"] == id);

        public static T Resolve<T>() => ServiceContainer.Resolve<T>();
    }
}
