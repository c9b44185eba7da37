// Stand-in for AndroidX.Core.Content.FileProvider (AndroidX, not served here): content uris for the app's files.
using Android.Content;
using Uri = Android.Net.Uri;

namespace AndroidX.Core.Content
{
    public class FileProvider
    {
        public static Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Uri.Parse($"content://{authority}/root{file.AbsolutePath}");

        // the file a content uri of GetUriForFile stands for, as the provider resolves it
        internal static string PathOf(Uri uri)
        {
            var part = uri.SchemeSpecificPart.TrimStart('/');
            int root = part.IndexOf("/root/");
            return root < 0 ? null : part.Substring(root + "/root".Length);
        }
    }
}
