// Stand-in for Plugin.Share (not served here): hands text to the phone's share sheet.
using System.Threading.Tasks;
using Android.Content;
using Plugin.CurrentActivity;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    /// <summary>
    /// Only Title and Text exist here, while the plugin's ShareMessage also carries a Url.
    /// </summary>
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; } = new ShareImplementation();
    }

    class ShareImplementation : IShare
    {
        public Task<bool> Share(ShareMessage message)
        {
            var intent = new Intent(Intent.ActionSend).SetType("text/plain").PutExtra(Intent.ExtraText, message.Text);
            if (message.Title != null) intent.PutExtra(Intent.ExtraSubject, message.Title);
            CrossCurrentActivity.Current.Activity.StartActivity(Intent.CreateChooser(intent, null));
            return Task.FromResult(true);
        }
    }
}
