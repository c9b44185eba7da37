// Stand-in for Android.App.Activity (Mono.Android, not served here): an app's screen on the phone, its
// lifecycle, the apps it starts for a result and the permissions it asks the user for.
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        // what the phone does when it starts an activity
        public static Activity Launch(Type activityType)
        {
            // This stub runs only OnCreate, with no saved state, and OnResume; Android also calls
            // OnStart between them.
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.OnCreate(null);
            activity.OnResume();
            return activity;
        }

        public void StartActivity(Intent intent) => StartActivityForResult(intent, -1);

        public void StartActivityForResult(Intent intent, int requestCode) =>
            SystemApps.Open(intent, (result, data) =>
            {
                if (requestCode >= 0) OnActivityResult(requestCode, result, data);
                OnResume();
            });

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var label = GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name;
            var toAsk = permissions.Where(p => CheckSelfPermission(p) != Permission.Granted)
                .Select(PermissionStore.Group).Distinct().ToList();
            void Next()
            {
                if (toAsk.Count == 0)
                {
                    OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckSelfPermission).ToArray());
                    return;
                }
                var group = toAsk[0];
                toAsk.RemoveAt(0);
                var dialog = new Overlay { Text = $"Allow {label} to access {group}? [allow] [deny]" };
                void Reply(string answer)
                {
                    Screen.Close(dialog);
                    PermissionStore.Remember(group, answer);
                    Next();
                }
                dialog.Answer = answer =>
                {
                    if (answer == "allow" || answer == "deny") Reply(answer);
                    else Screen.Print("answer allow or deny");
                };
                dialog.Back = () => Reply("deny");
                Screen.Show(dialog);
            }
            Screen.Post(Next);
        }
    }
}
