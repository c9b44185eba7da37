// Part of the Mono.Android stand-in: the phone's own apps that intents open (contact picker, SMS app,
// dialer, share sheet, audio player), each an Overlay on the screen that prints what it was handed.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Provider;

namespace Android.App
{
    static class SystemApps
    {
        public static void Open(Intent intent, Action<Result, Intent> closed)
        {
            string chooser = null;
            if (intent.Action == Intent.ActionChooser)
            {
                chooser = intent.GetStringExtra(Intent.ExtraTitle) ?? "Share with";
                intent = intent.Target;
            }
            var scheme = intent.Data?.Scheme;
            var target = Uri.UnescapeDataString(intent.Data?.SchemeSpecificPart ?? "");
            string handed;
            // Android throws ActivityNotFoundException when no app handles an intent, but this
            // stub throws InvalidOperationException for any intent that none of these cases match.
            if (intent.Action == Intent.ActionPick && ContactsContract.Contacts.ContentUri.Equals(intent.Data))
            {
                PickContact(closed);
                return;
            }
            else if (intent.Action == Intent.ActionSendto && (scheme == "smsto" || scheme == "sms"))
                handed = $"[SMS app] to {string.Join(", ", target.Split(';', ','))}: {intent.GetStringExtra("sms_body")}";
            else if ((intent.Action == Intent.ActionDial || intent.Action == Intent.ActionCall) && scheme == "tel")
                handed = $"[Dialer] {(intent.Action == Intent.ActionCall ? "calling" : "dialing")} {target}";
            else if (intent.Action == Intent.ActionSend)
                handed = $"[Share sheet] {intent.GetStringExtra(Intent.ExtraSubject)}: {intent.GetStringExtra(Intent.ExtraText)}";
            else if (intent.Action == Intent.ActionView && intent.Type?.StartsWith("audio/") == true)
            {
                var path = intent.Data == null ? null : AndroidX.Core.Content.FileProvider.PathOf(intent.Data);
                handed = path == null ? $"[Audio player] cannot play {intent.Data}"
                    : File.Exists(path) ? $"[Audio player] playing {path} ({new FileInfo(path).Length} bytes)"
                    : $"[Audio player] file not found: {path}";
            }
            else throw new InvalidOperationException("No Activity found to handle " + intent);

            Screen.Print(handed);
            var app = new Overlay { Text = (chooser == null ? "" : chooser + " > ") + handed };
            app.Back = () => { Screen.Close(app); closed(Result.Canceled, null); };
            Screen.Show(app);
        }

        static void PickContact(Action<Result, Intent> closed)
        {
            var book = ContentResolver.ContactBook();
            var picker = new Overlay
            {
                Text = "[Contacts] pick a contact:" + string.Concat(book.Select(c => "\n  " + c.Name)),
            };
            picker.Answer = name =>
            {
                var contact = book.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                if (contact == null) { Screen.Print("no contact named " + name); return; }
                Screen.Close(picker);
                closed(Result.Ok, new Intent(null, contact.Uri));
            };
            picker.Back = () => { Screen.Close(picker); closed(Result.Canceled, null); };
            Screen.Show(picker);
        }
    }
}
