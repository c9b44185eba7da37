// Stand-in for ReactiveUI.Fody.Helpers (not served here): the markers that the ReactiveUI.Fody weaver
// (../Weaver) rewrites at build time.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }
}
