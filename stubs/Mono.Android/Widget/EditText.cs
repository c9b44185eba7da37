// Stand-in for Android.Widget.EditText (Mono.Android, not served here): a text entry view.
namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public string Text { get; set; }
    }
}
