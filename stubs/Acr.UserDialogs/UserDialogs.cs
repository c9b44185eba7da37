// Stand-in for Acr.UserDialogs (not served here): dialogs drawn as overlays on the phone's screen and
// answered there (`answer TEXT`, `back`).
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace Acr.UserDialogs
{
    public enum InputType { Default, Email, Phone, Number }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Placeholder { get; set; }
        public InputType InputType { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    public class ProgressDialogConfig
    {
        public bool IsDeterministic { get; set; }
        public bool AutoShow { get; private set; } = true;
        public ProgressDialogConfig SetAutoShow(bool autoShow) { AutoShow = autoShow; return this; }
    }

    public interface IProgressDialog
    {
        string Title { get; set; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        Task<PromptResult> PromptAsync(PromptConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = "OK", string cancelText = "Cancel");
        Task AlertAsync(string message, string title, string okText);
        IProgressDialog Progress(ProgressDialogConfig config);
    }

    public static class UserDialogs
    {
        static IUserDialogs instance;

        /// <summary>
        /// This stub ignores the activity, while the library keeps it and shows its dialogs over
        /// that activity.
        /// </summary>
        public static void Init(Activity activity) => instance = new PhoneDialogs();

        public static IUserDialogs Instance =>
            instance ?? throw new InvalidOperationException("In android, you must call UserDialogs.Init(Activity) from your first activity");
    }

    class PhoneDialogs : IUserDialogs
    {
        static string Heading(string title, string message) =>
            string.Join(": ", new[] { title, message }.Where(s => !string.IsNullOrEmpty(s)));

        static string Buttons(params string[] buttons) =>
            string.Concat(buttons.Where(b => b != null).Select(b => $" [{b}]"));

        // shows a dialog until `answer` gives a result (null: not an answer) or `back` dismisses it
        static Task<T> Ask<T>(string text, Func<string, (bool, T)> answer, Func<T> dismissed)
        {
            var result = new TaskCompletionSource<T>();
            var dialog = new Overlay { Text = text };
            dialog.Answer = reply =>
            {
                var (done, value) = answer(reply);
                if (!done) { Screen.Print("not an answer here: " + reply); return; }
                Screen.Close(dialog);
                result.SetResult(value);
            };
            dialog.Back = () => { Screen.Close(dialog); result.SetResult(dismissed()); };
            Screen.Show(dialog);
            return result.Task;
        }

        static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            // This stub ignores cancelToken, while the library dismisses the sheet when the token
            // is cancelled.
            var choices = buttons.Append(destructive).Append(cancel).Where(b => b != null).ToList();
            return Ask(Heading(title, null) + Buttons(choices.ToArray()),
                reply => choices.FirstOrDefault(c => Same(c, reply)) is string c ? (true, c) : (false, null),
                () => cancel);
        }

        public Task<PromptResult> PromptAsync(PromptConfig config) =>
            Ask($"{Heading(config.Title, config.Message)} <{config.Placeholder ?? config.InputType.ToString()}>" +
                Buttons(config.OkText, config.CancelText),
                reply => (true, Same(config.CancelText, reply) ? new PromptResult(false, "") : new PromptResult(true, reply)),
                () => new PromptResult(false, ""));

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = "OK", string cancelText = "Cancel") =>
            Ask(Heading(title, message) + Buttons(okText, cancelText),
                reply => Same(okText, reply) ? (true, true) : Same(cancelText, reply) ? (true, false) : (false, false),
                () => false);

        public Task AlertAsync(string message, string title, string okText) =>
            Ask(Heading(title, message) + Buttons(okText), reply => (Same(okText, reply), true), () => true);

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            // This stub ignores IsDeterministic, while the library shows a percentage instead of a
            // spinner for a deterministic dialog.
            var dialog = new ProgressDialog { Title = "Loading" };
            if (config.AutoShow) dialog.Show();
            return dialog;
        }

        class ProgressDialog : IProgressDialog
        {
            // a progress dialog is not cancellable: `back` does nothing while it shows
            readonly Overlay overlay = new Overlay { Back = () => { } };

            public string Title { get => overlay.Text; set => overlay.Text = value; }

            public void Show()
            {
                Screen.Close(overlay);
                Screen.Show(overlay);
            }

            public void Hide() => Screen.Close(overlay);
        }
    }
}
