// Stand-in for Android.Content.Context (Mono.Android, not served here): the app's handle on the phone.
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Permission CheckSelfPermission(string permission) =>
            PermissionStore.Answer(permission) == "allow" ? Permission.Granted : Permission.Denied;
    }
}
