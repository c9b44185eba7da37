// Part of the Mono.Android stand-in: the user's permission answers, remembered in the phone's data folder.
using System.IO;
using System.Linq;
using Android.App;

namespace Android.Content
{
    static class PermissionStore
    {
        static string FilePath => Path.Combine(Screen.DataFolder, "permissions.txt");

        // android.permission.READ_CONTACTS -> contacts, ...WRITE_CALENDAR -> calendar, ...SEND_SMS -> SMS
        public static string Group(string permission)
        {
            var group = permission.Substring(permission.LastIndexOf('_') + 1).ToLowerInvariant();
            return group == "sms" ? "SMS" : group;
        }

        public static string Answer(string permission)
        {
            lock (typeof(PermissionStore))
            {
                if (!File.Exists(FilePath)) return null;
                return File.ReadAllLines(FilePath).Select(l => l.Split('=')).Where(p => p[0] == Group(permission))
                    .Select(p => p[1]).LastOrDefault();
            }
        }

        public static void Remember(string group, string answer)
        {
            lock (typeof(PermissionStore)) File.AppendAllLines(FilePath, new[] { group + "=" + answer });
        }
    }
}
