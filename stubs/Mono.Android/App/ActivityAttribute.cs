// Stand-in for Android.App.ActivityAttribute and Result (Mono.Android, not served here).
using System;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool MainLauncher { get; set; }
    }

    /// <summary>
    /// Android's Result also has FirstUser (1), which this stub lacks.
    /// </summary>
    public enum Result { Canceled = 0, Ok = -1 }
}
