// Stand-in for Android.Content.Intent and ActivityFlags (Mono.Android, not served here).
using System;
using System.Collections.Generic;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1 }

    public class Intent
    {
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras["android.intent.extra.INTENT"] = target;
            return chooser.PutExtra(ExtraTitle, title);
        }

        /// <summary>
        /// This reads the wrapped intent that CreateChooser stores under EXTRA_INTENT. Android's
        /// Intent has no such member and gives it through getParcelableExtra.
        /// </summary>
        internal Intent Target => extras.TryGetValue("android.intent.extra.INTENT", out var t) ? (Intent)t : null;
        // as on Android, setting the type clears the data and setting the data clears the type
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        /// <summary>
        /// This prints act, dat and typ every time, empty when unset, while Android's
        /// Intent.toString leaves out fields that are not set.
        /// </summary>
        public override string ToString() => $"Intent {{ act={Action} dat={Data} typ={Type} }}";
    }
}
