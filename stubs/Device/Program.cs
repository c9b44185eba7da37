// The host's part of the phone stand-in: sets the phone's settings from the arguments, boots the app's
// launcher activity as the phone does and hands the phone's screen to the user (stdin/stdout).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;

static class Device
{
    static int Main(string[] args)
    {
        var settings = new Dictionary<string, string>
        {
            ["--data"] = "DEVICE_DATA_DIR", ["--contacts"] = "DEVICE_CONTACTS", ["--model"] = "DEVICE_MODEL",
        };
        for (int i = 0; i < args.Length; i += 2)
        {
            if (!settings.TryGetValue(args[i], out var name) || i + 1 == args.Length)
            {
                Console.Error.WriteLine("usage: Device [--data DIR] [--contacts FILE] [--model NAME]");
                return 2;
            }
            Environment.SetEnvironmentVariable(name, name == "DEVICE_MODEL" ? args[i + 1] : Path.GetFullPath(args[i + 1]));
        }

        var launcher = Assembly.Load("ELTADEX.Android").GetTypes().FirstOrDefault(t =>
            t.IsSubclassOf(typeof(Activity)) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        if (launcher == null)
        {
            Console.Error.WriteLine("ELTADEX.Android has no activity marked [Activity(MainLauncher = true)]");
            return 1;
        }

        // an exception escaping a background thread kills the app too
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            Console.WriteLine("FATAL EXCEPTION: " + e.ExceptionObject);
            Environment.Exit(1);
        };
        Screen.Run(() => Activity.Launch(launcher), Console.In);
        return Screen.Crashed ? 1 : 0;
    }
}
