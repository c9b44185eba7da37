// Stand-in for Plugin.Permissions (not served here): runtime permissions asked of the user through the
// current activity, answered on the phone's screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Only three permissions and two statuses exist here, while the plugin's enums also hold
    /// others, such as Camera and Location, and Unknown and Restricted.
    /// </summary>
    public enum Permission { Calendar, Contacts, Sms }

    public enum PermissionStatus { Denied, Granted }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        const int RequestCode = 25;
        readonly object gate = new object();
        TaskCompletionSource<Dictionary<Permission, PermissionStatus>> pending;
        Permission[] requested;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        static string[] AndroidNames(Permission permission) => permission switch
        {
            Permission.Calendar => new[] { "android.permission.READ_CALENDAR", "android.permission.WRITE_CALENDAR" },
            Permission.Contacts => new[] { "android.permission.READ_CONTACTS", "android.permission.WRITE_CONTACTS" },
            _ => new[] { "android.permission.SEND_SMS", "android.permission.READ_SMS" },
        };

        static Android.App.Activity Activity =>
            CrossCurrentActivity.Current.Activity ?? throw new InvalidOperationException("No current activity: call CrossCurrentActivity.Current.Init");

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(AndroidNames(permission).All(n => Activity.CheckSelfPermission(n) == Android.Content.PM.Permission.Granted)
                ? PermissionStatus.Granted : PermissionStatus.Denied);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            lock (gate)
            {
                if (pending != null) throw new InvalidOperationException("A permission request is already in progress");
                pending = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
                requested = permissions;
                Activity.RequestPermissions(permissions.SelectMany(AndroidNames).ToArray(), RequestCode);
                return pending.Task;
            }
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            TaskCompletionSource<Dictionary<Permission, PermissionStatus>> done;
            Dictionary<Permission, PermissionStatus> results;
            lock (gate)
            {
                if (requestCode != RequestCode || pending == null) return;
                var granted = permissions.Where((name, i) => grantResults[i] == Android.Content.PM.Permission.Granted).ToHashSet();
                results = requested.Distinct().ToDictionary(p => p,
                    p => AndroidNames(p).All(granted.Contains) ? PermissionStatus.Granted : PermissionStatus.Denied);
                done = pending;
                pending = null;
            }
            done.SetResult(results);
        }
    }
}
