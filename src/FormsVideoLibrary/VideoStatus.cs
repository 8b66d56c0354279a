/*
 * Playback states read through IVideoPlayerController.Status; NotReady is the enum's default
 * value.
 */
namespace FormsVideoLibrary
{
    public enum VideoStatus
    {
        NotReady,
        Playing,
        Paused
    }
}
