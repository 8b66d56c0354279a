using Xamarin.Forms;

namespace FormsVideoLibrary
{
    public abstract class VideoSource : Element
    {
    }

    /// <summary>
    /// A video file on the device, by its path.
    /// </summary>
    public class ResourceVideoSource : VideoSource
    {
        public static readonly BindableProperty PathProperty =
            BindableProperty.Create(nameof(Path), typeof(string), typeof(ResourceVideoSource));

        public string Path
        {
            get => (string)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }
    }
}
