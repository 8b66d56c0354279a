/*
 * A video view whose Source is a bindable property; Status and Duration are plain properties with
 * no change notification, written back by the platform renderer.
 */
using System;
using Xamarin.Forms;

namespace FormsVideoLibrary
{
    /// <summary>
    /// Plays Source; the platform renderer draws it and writes Status and Duration back.
    /// </summary>
    public class VideoPlayer : View, IVideoPlayerController
    {
        /// <summary>
        /// Each newly set source inherits the player's BindingContext, so bindings on the source
        /// resolve against the same object as the player's.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null,
                propertyChanged: (bindable, oldValue, newValue) => SetInheritedBindingContext((VideoSource)newValue, bindable.BindingContext));

        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public VideoStatus Status { get; set; }

        public TimeSpan Duration { get; set; }
    }
}
