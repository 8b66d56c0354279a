// Replacement for MobCAT.Forms' BaseContentPage: a page that owns its view model.
using System.Threading.Tasks;
using Microsoft.MobCAT.MVVM;
using Xamarin.Forms;

namespace Microsoft.MobCAT.Forms.Pages
{
    public class BaseContentPage<T> : ContentPage where T : BaseNavigationViewModel, new()
    {
        /// <summary>
        /// Created before the page's XAML is loaded, made the BindingContext, and initialised.
        /// </summary>
        public T ViewModel { get; }

        public BaseContentPage()
        {
            ViewModel = new T();
            BindingContext = ViewModel;
            ViewModel.InitAsync().ContinueWith(t => Logger.Error(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
