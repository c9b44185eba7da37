// Stand-in for Android.Media.MediaPlayer, Android.Media.Effect and Android.Media.TV (Mono.Android, not served here).
using System;

namespace Android.Media
{
    /// <summary>
    /// This stub's MediaPlayer is empty, while Android's plays audio and video.
    /// </summary>
    public class MediaPlayer { }
}

namespace Android.Media.Effect
{
    public class EffectUpdateEventArgs : EventArgs
    {
        public EffectUpdateEventArgs(object info) { Info = info; }
        public object Info { get; }
    }

    public class Effect
    {
        public event EventHandler<EffectUpdateEventArgs> Update;
        public void RaiseUpdate(object info) => Update?.Invoke(this, new EffectUpdateEventArgs(info));
    }
}

namespace Android.Media.TV
{
    public class TvView : Android.Views.ViewGroup
    {
        public class UnhandledInputEventEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }

        public event EventHandler<UnhandledInputEventEventArgs> UnhandledInputEvent;

        // returns whether a handler handled the input
        public bool RaiseUnhandledInputEvent()
        {
            var args = new UnhandledInputEventEventArgs();
            UnhandledInputEvent?.Invoke(this, args);
            return args.Handled;
        }
    }
}
