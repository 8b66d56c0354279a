using Xamarin.Forms;

namespace FormsVideoLibrary
{
    public abstract class VideoSource : Element
    {
    }

    /// <summary>
    /// A video file on the device, by its path.
    /// </summary>
    public class FileVideoSource : VideoSource
    {
        public static readonly BindableProperty FileProperty =
            BindableProperty.Create(nameof(File), typeof(string), typeof(FileVideoSource));

        public string File
        {
            get => (string)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }
    }
}
