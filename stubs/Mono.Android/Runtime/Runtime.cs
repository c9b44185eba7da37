// Stand-in for Android.Runtime (Mono.Android, not served here): the binding attributes the project names.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }

    public static class JNIEnv
    {
    }
}
