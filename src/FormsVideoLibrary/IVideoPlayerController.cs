/*
 * Exposes a settable playback Status and Duration so a video player can report its state and
 * length.
 */
using System;

namespace FormsVideoLibrary
{
    public interface IVideoPlayerController
    {
        VideoStatus Status { get; set; }

        TimeSpan Duration { get; set; }
    }
}
