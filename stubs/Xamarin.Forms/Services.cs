// Stand-in for Xamarin.Forms (not served here): Device, DependencyService, Command and effects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static class Device
    {
        // Set by the platform to post onto the phone's main thread.
        internal static Action<Action> MainThreadInvoker;

        /// <summary>
        /// Always "Android", whereas Xamarin.Forms reports the platform actually running.
        /// </summary>
        public static string RuntimePlatform => "Android";

        public static void BeginInvokeOnMainThread(Action action)
        {
            // With no invoker the action runs at once on the calling thread, whereas Xamarin.Forms
            // always posts it to run later on the main thread.
            if (MainThreadInvoker != null) MainThreadInvoker(action);
            else action();
        }

        // Android's sizes, in device-independent units.
        public static double GetNamedSize(NamedSize size, Type targetElementType) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            _ => 14,
        };
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    // Finds implementations through [assembly: Dependency(typeof(T))] in the loaded assemblies.
    public static class DependencyService
    {
        static readonly Dictionary<Type, object> Globals = new Dictionary<Type, object>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                .Select(d => d.Implementor)
                .FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (type == null) return null;
            if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(type);
            lock (Globals)
            {
                if (!Globals.TryGetValue(type, out var instance)) Globals[type] = instance = Activator.CreateInstance(type);
                return (T)instance;
            }
        }
    }

    public sealed class Command : ICommand
    {
        readonly Action _execute;
        public Command(Action execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute();
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name) { ShortName = name; }
        public string ShortName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName) { Type = effectType; Id = uniqueName; }
        public Type Type { get; }
        public string Id { get; }
    }

    public abstract class Effect
    {
        public string ResolveId { get; internal set; }
        public Element Element { get; internal set; }

        protected abstract void OnAttached();
        protected abstract void OnDetached();

        internal void Attach(Element element)
        {
            Element = element;
            OnAttached();
        }

        internal void Detach() => OnDetached();

        // The exported effect type for an id "ResolutionGroupName.ExportName", from the loaded assemblies.
        internal static Type Resolve(string id) =>
            AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<ExportEffectAttribute>()
                    .Select(e => (id: a.GetCustomAttribute<ResolutionGroupNameAttribute>()?.ShortName + "." + e.Id, e.Type)))
                .FirstOrDefault(e => e.id == id).Type;
    }

    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId) { ResolveId = effectId; }
        protected override void OnAttached() { }
        protected override void OnDetached() { }
    }
}
