// Stand-in for Xamarin.Forms.Platform.Android (not served here): Forms.Init, the activity that hosts the app,
// platform effects and colour conversion.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Context = activity;
            Device.MainThreadInvoker = Screen.Post;
            Page.ShowDialog = ShowDialog;
            ReactiveUI.XamForms.XamFormsRegistrations.Register();
        }

        // An alert or action sheet as an overlay on the phone's screen, answered with one of its buttons (back = cancel).
        static Task<string> ShowDialog(string title, string message, string cancel, string destruction, string[] buttons)
        {
            var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var options = buttons.Append(destruction).Append(cancel).Where(b => b != null).ToList();
            var overlay = new Overlay { Text = title + (message == null ? "" : ": " + message) + " " + string.Join(" ", options.Select(o => $"[{o}]")) };
            void Finish(string answer)
            {
                Screen.Close(overlay);
                done.TrySetResult(answer);
            }
            overlay.Answer = answer =>
            {
                var chosen = options.FirstOrDefault(o => string.Equals(o, answer, StringComparison.OrdinalIgnoreCase));
                if (chosen != null) Finish(chosen);
                else Screen.Print("answer one of: " + string.Join(", ", options));
            };
            overlay.Back = () => Finish(cancel);
            Screen.Show(overlay);
            return done.Task;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// This stub only stores these resource ids, while the real activity inflates its tab
        /// layout and toolbar from them.
        /// </summary>
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// This sets Application.Current and hands the app to the phone's text screen, whereas
        /// Xamarin.Forms renders the main page with native Android views.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            AppScreen.Start(application);
        }
    }

    public abstract class PlatformEffect : Effect
    {
        // The native view of the element: an EditText for an Entry.
        public global::Android.Views.View Control { get; internal set; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
    }
}
