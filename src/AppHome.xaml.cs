/*
 * Builds the tabbed page from its XAML, then sets the title on AppHomePage.
 */
using BrineRio.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppHome : TabbedPage
    {
        public AppHome()
        {

            InitializeComponent();
            // This must follow InitializeComponent, which assigns AppHomePage; before that call
            // the field is still null.
            AppHomePage.Title = "BrineRio";
        }
    }
}
