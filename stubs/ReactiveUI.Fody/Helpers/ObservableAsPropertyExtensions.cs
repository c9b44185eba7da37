// Stand-in for ReactiveUI.Fody.Helpers' ToPropertyEx (not served here): backs an [ObservableAsProperty]
// with an ObservableAsPropertyHelper kept in the field that the weaver adds ("$<Name>Helper").
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    public static class ObservableAsPropertyExtensions
    {
        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(this IObservable<TRet> item, TObj source, Expression<Func<TObj, TRet>> property,
            TRet initialValue = default, bool deferSubscription = false, IScheduler scheduler = null) where TObj : ReactiveObject
        {
            var name = ((MemberExpression)property.Body).Member.Name;
            FieldInfo field = null;
            for (var type = source.GetType(); type != null && field == null; type = type.BaseType)
                field = type.GetField("$" + name + "Helper", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            // The field is looked up before ToProperty is called, so a property that was not woven
            // throws before anything subscribes to the observable.
            if (field == null)
                throw new InvalidOperationException($"{name} is not woven as an [ObservableAsProperty] on {source.GetType()}");
            var helper = item.ToProperty(source, property, initialValue, deferSubscription, scheduler);
            field.SetValue(source, helper);
            return helper;
        }
    }
}
