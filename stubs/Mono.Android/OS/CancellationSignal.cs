// Stand-in for Android.OS.CancellationSignal (Mono.Android, not served here).
using System;

namespace Android.OS
{
    public class CancellationSignal
    {
        /// <summary>
        /// A handler added after Cancel never runs here, while Android runs a listener set on an
        /// already-canceled signal at once.
        /// </summary>
        public event EventHandler CancelEvent;
        public bool IsCanceled { get; private set; }

        public void Cancel()
        {
            if (IsCanceled) return;
            IsCanceled = true;
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
