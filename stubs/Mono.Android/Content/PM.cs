// Stand-in for Android.Content.PM (Mono.Android, not served here): permission results and config changes.
using System;

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}
