using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Bootstrap.Begin must have run; the Home tab pushes pages, so AppHome sits in a NavigationPage.
        /// </summary>
        public App()
        {
            InitializeComponent();
            MainPage = new NavigationPage(new AppHome());
        }
    }
}
