/*
 * Holds app-wide reactive state that views can observe: change flags, the conference pins cached
 * for the user account, and streams derived from network connectivity. RefreshPins reads every
 * ConferencePin from the Akavache user-account cache, and its result becomes UserPins. UserPins
 * then drives HasMultiplePins. Until RefreshPins has run, UserPins keeps its default value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Akavache;
using ELTADEX.Services;
using Plugin.Connectivity;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;


namespace ELTADEX.Concrete
{
    public class AppStatus : ReactiveObject
    {
        [Reactive]
        public bool NewConferenceListDataAvailable { get; set; }

        [Reactive]
        public bool HasLinkStatusChanged { get; set; } = false;

        [Reactive]
        public bool HasRequiredContactBookPermissions { get; set; }

        private readonly ObservableAsPropertyHelper<bool> _hasMultiplePins;
        public bool HasMultiplePins => _hasMultiplePins.Value;

        private readonly ObservableAsPropertyHelper<IEnumerable<ConferencePin>> _userPins;
        public IEnumerable<ConferencePin> UserPins => _userPins.Value;

        public NetworkConnectivityService NetworkConnectivityService { get; set; } = new NetworkConnectivityService();

        /// <summary>
        /// Each execution reads the whole set of cached ConferencePin objects again, so a refresh
        /// picks up pins added since the last run.
        /// </summary>
        public ReactiveCommand<Unit, IEnumerable<ConferencePin>> RefreshPins { get; set; } =
            ReactiveCommand.CreateFromObservable(() => BlobCache.UserAccount.GetAllObjects<ConferencePin>());

        public AppStatus()
        {
            RefreshPins
                .ToProperty(this, x => x.UserPins, out _userPins);

            // A null pin list, as before the first refresh, yields false. One cached pin gives
            // false and two or more give true.
            this.WhenAnyValue(status => status.UserPins)
                .Select(pins => !(pins is null) && pins.Count() > 1)
                .ToProperty(this, x => x.HasMultiplePins, out _hasMultiplePins);
        
            HasLinkStatusChangedObservable = this.WhenAnyValue(status => status.HasLinkStatusChanged);

            // Take(1) emits a single true, the first time CanCreateCalendar becomes true, and then
            // completes. Later toggles are ignored.
            EltadexCalendarRequiredStream = this.WhenAnyValue(x => x.CanCreateCalendar)
                .Where(canCreate => canCreate)
                .Take(1);

            NetworkConnectivityService = new NetworkConnectivityService();
            // Skip(1) drops the first true value seen, so only later ones are treated as a
            // reconnection that should trigger a reload.
            NetworkConnectivityService.IsInternetConnectivityAvailable()
                .Where(internet => internet)
                .Skip(1)
                .Subscribe(b =>
                {
                    // The flag is set to false and then to true so that observers get a change
                    // notification even when it was already true. A [Reactive] property notifies
                    // only when its value actually changes.
                    NewConferenceListDataAvailable = false;
                    NewConferenceListDataAvailable = true;
                });
            NetworkConnectivityService.InternetConnectivity()
                .Subscribe(types =>
                {
                });
            // Emits Unit for each false connectivity value. Publish().RefCount() lets every
            // subscriber share one upstream subscription, which is made on the first subscribe and
            // dropped after the last unsubscribe.
            NoConnectionStream = NetworkConnectivityService.IsInternetConnectivityAvailable()
                .Where(hasConnection => !hasConnection)
                .Select(_ => Unit.Default)
                .Publish()
                .RefCount();

            NetworkConnectivityService.IsInternetConnectivityAvailable()
                .Where(hasConnection => !hasConnection)
                .Select(_ => Unit.Default);
        }

        public IObservable<Unit> NoConnectionStream { get; set; }

        public IObservable<bool> EltadexCalendarRequiredStream { get; set; }

		public IObservable<bool> HasLinkStatusChangedObservable {get;set;}

        [Reactive]
        public string PushNotificationToken { get; set; }

        [Reactive]
        public bool CanCreateCalendar { get; set; }
    }
}
