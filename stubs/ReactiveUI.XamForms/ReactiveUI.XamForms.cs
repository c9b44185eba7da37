// Stand-in for ReactiveUI.XamForms (not served here): the reactive tabbed page, the main-thread scheduler on the
// phone's loop, and page activation from Appearing/Disappearing, registered by Forms.Init.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Splat;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    public class ReactiveTabbedPage<TViewModel> : TabbedPage, IViewFor<TViewModel> where TViewModel : class
    {
        public TViewModel ViewModel
        {
            get => Get<TViewModel>();
            set { if (Set(value)) BindingContext = value; }
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }
    }

    // Runs scheduled work on the main thread through Device.BeginInvokeOnMainThread.
    public sealed class XamarinFormsScheduler : LocalScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var cancelled = new BooleanDisposable();
            var work = new SingleAssignmentDisposable();
            void Run()
            {
                if (!cancelled.IsDisposed) work.Disposable = action(this, state);
            }
            if (dueTime <= TimeSpan.Zero)
            {
                Device.BeginInvokeOnMainThread(Run);
                return new CompositeDisposable(cancelled, work);
            }
            var timer = Scheduler.Default.Schedule(dueTime, () => Device.BeginInvokeOnMainThread(Run));
            return new CompositeDisposable(cancelled, work, timer);
        }
    }

    // A page is active while it is the visible one (between Appearing and Disappearing).
    public sealed class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view) => typeof(Page).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            var page = (Page)view;
            var appearing = Observable.FromEventPattern(h => page.Appearing += h, h => page.Appearing -= h).Select(_ => true);
            var disappearing = Observable.FromEventPattern(h => page.Disappearing += h, h => page.Disappearing -= h).Select(_ => false);
            return Observable.Defer(() => appearing.Merge(disappearing).StartWith(page.IsShown)).DistinctUntilChanged();
        }
    }

    // ReactiveUI 20's own by-name lookup of "ReactiveUI.XamForms.Registrations" needs its internal IWantsToRegisterStuff,
    // so the platform's Forms.Init registers these instead (no type of that name here, or ReactiveUI's cast would fail).
    public static class XamFormsRegistrations
    {
        static bool _done;

        public static void Register()
        {
            if (_done) return;
            _done = true;
            Locator.CurrentMutable.RegisterConstant(new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            RxApp.MainThreadScheduler = new XamarinFormsScheduler();
        }
    }
}
