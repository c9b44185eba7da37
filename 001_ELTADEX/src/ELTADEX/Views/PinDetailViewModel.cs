/*
 * Backs a screen for one conference PIN. It turns the PIN's last or next conference date into a
 * sentence, shares the PIN as text, creates new PINs through the API client and drives dialling
 * into the conference. A local UserSettings copy is shared by most commands; it is loaded from the
 * Akavache UserAccount cache at construction and reloaded whenever the app status reports a link
 * change. Dialling is a chain: once DiallingConference becomes true, a stored prescreening number
 * triggers prescreening plus dialling, while no stored number triggers a PIN reminder interaction
 * followed by dialling. A finished dial resets the flag.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using ELTADEX.Abstract;
using ELTADEX.Concrete;
using Humanizer;
using Plugin.Connectivity;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELTADEX.Views
{
    public class PinDetailViewModel : ReactiveObject, IActivatableViewModel
    {
        /// <summary>
        /// Holds the latest sentence derived from ConferenceUseDate; ConferenceUseText reads its
        /// current value.
        /// </summary>
        private readonly ObservableAsPropertyHelper<string> _conferenceUseText;

        #region Properties
        [Reactive]
        public string UserPin { get; set; }
        [Reactive]
        public bool Record { get; set; }
        public string AdminPin { get; set; }
        /// <summary>
        /// The view handles this to ask the user for a number; GetPrescreeningPhoneNumber awaits it
        /// only when the cached settings hold none.
        /// </summary>
        public Interaction<Unit, string> PrescreeningPhoneNumber { get; }
        /// <summary>
        /// Carries the user PIN to the view so it can be shown before dialling; finishing
        /// RemindUserOfPin triggers DialConference.
        /// </summary>
        public Interaction<string, Unit> RemindUserOfPinNumberRequiredInteraction { get; }
        /// <summary>
        /// Becoming true starts the dial pipelines wired near the end of the constructor;
        /// DialConference sets it back to false when it completes.
        /// </summary>
        [Reactive]
        public bool DiallingConference { get; set; }
        [Reactive]
        public DateTime? ConferenceUseDate { get; set; }
        public AppStatus Status { get; set; }
        public ReactiveCommand<Unit, bool> ShareConferenceDetails { get; set; }

        #endregion
        /// <summary>
        /// Builds the text that ShareConferenceDetails sends, placing the pin into fixed wording.
        /// </summary>
        public string GetShareMessage(string name, string pin)
        {
            return $@"I’ve scheduled a conference for (enter date and time here). Pin code is {pin}, call 0306 999 0000 from mobile or 0808 157 0000 from a landline.";
        }

        /// <summary>
        /// Picks one of seven sentences: one for no date, three for a future date (tomorrow, today,
        /// later) and three for a past date (today, yesterday, earlier). For example, a future date
        /// on day 3 of a later month at 14:05 renders as "3rd", the month name, the year and
        /// "14:05".
        /// </summary>
        private string GetConferenceUsageDescriptionText(DateTime? conferenceDate)
        {
            if (!conferenceDate.HasValue)
            {
                return "You have not used this PIN for any Conferences yet, why not create one now?";
            }

            var pinDate = conferenceDate.Value;

            // Compared against local DateTime.Now, so a time later today counts as future and
            // lands in the today branch, while an earlier time today is past.
            if (pinDate >= DateTime.Now)
            {
                if (Utils.IsTomorrow(pinDate))
                {
                    return String.Format("You have a Conference using this PIN scheduled for tomorrow at {0:HH:mm}", conferenceDate);
                }
                else if (Utils.IsToday(pinDate))
                {
                    return String.Format("You have a Conference using this PIN scheduled for today at {0:HH:mm}", conferenceDate);
                }
                else
                {
                    // The MMMM format prints the full month name from the same date, and
                    // Ordinalize turns a day of 21 into "21st".
                    return String.Format("You have a Conference using this PIN scheduled for {0} {1:MMMM} {2} at {3:HH:mm}", pinDate.Day.Ordinalize(), pinDate,
                        pinDate.Year, conferenceDate);
                }
            }
            else
            {
                // Past dates that are neither today nor yesterday fall through to the full day,
                // month and year form.
                if (Utils.IsToday(pinDate))
                {
                    return String.Format("You last had a Conference arranged using this PIN at {0:HH:mm}", conferenceDate);
                }
                else if (Utils.IsYesterday(pinDate))
                {
                    return String.Format("You last had a Conference arranged using this PIN yesterday at {0:HH:mm}", conferenceDate);
                }
                else
                {
                    return String.Format("You last had a Conference arranged using this PIN on {0} {1:MMMM} {2} at {3:HH:mm}", pinDate.Day.Ordinalize(), pinDate,
                        pinDate.Year, conferenceDate);
                }
            }
        }

        public string ConferenceUseText => _conferenceUseText.Value;

        public ReactiveCommand<Unit, Unit> DialConference { get; set; }
        public ReactiveCommand<Unit, HttpResponseMessage> PrescreenConference { get; set; }
        public ReactiveCommand<Unit, Unit> RemindUserOfPin { get; set; }
        public ReactiveCommand<Unit, string> GetPrescreeningPhoneNumber { get; set; }
        public ReactiveCommand<Unit, Unit> FetchActiveConference { get; set; }
        public ReactiveCommand<Unit, Shared.DTOs.ConferenceCreationDto> GeneratePin { get; set; }
        public ViewModelActivator Activator { get; }
        public MeetingInvitation MeetingInvitation { get; set; }
        [Reactive]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// appStatus supplies link-change notifications and the connectivity check that gates
        /// GeneratePin and FetchActiveConference, and it is written to when a prescreening number
        /// is saved.
        /// </summary>
        public PinDetailViewModel(AppStatus appStatus)
        {
            Record = true;
            PrescreeningPhoneNumber = new Interaction<Unit, string>();
            RemindUserOfPinNumberRequiredInteraction = new Interaction<string, Unit>();
            Activator = new ViewModelActivator();
            PhoneNumber = "0306 999 0000";
            Status = appStatus;
            var apiClient = Locator.Current.GetService<IEltadexApiClient>();
            // Filled when the cache read below delivers, and replaced on each later reload.
            UserSettings userSettings = null; 

            BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey).Subscribe(us => userSettings = us);

            // Re-reads settings each time the link-status observable emits true.
            this.Status.HasLinkStatusChangedObservable.Where(change => change).Subscribe(_ => {
                BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey).Subscribe(us => userSettings = us);
            });
            // Returns null without prompting when offline. Otherwise it re-reads settings, prefers
            // the stored prescreening number, and asks the user through the interaction only when
            // none is stored.
            GetPrescreeningPhoneNumber = ReactiveCommand.CreateFromTask(async () =>
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    return null;
                }

                var response = await BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey).GetAwaiter();
                userSettings = response;

                if (!String.IsNullOrEmpty(response.PrescreeningMobileNumber))
                {
                    return response.PrescreeningMobileNumber;
                }

                return await PrescreeningPhoneNumber.Handle(Unit.Default);
            });

            // Recomputes the sentence on every ConferenceUseDate change, including the initial
            // null, which gives the "not used yet" text.
            _conferenceUseText = this
                .WhenAnyValue(x => x.ConferenceUseDate)
                .Select(GetConferenceUsageDescriptionText)
                .ToProperty(this, x => x.ConferenceUseText);

            ShareConferenceDetails = ReactiveCommand.CreateFromTask(async () =>
            {
                return await CrossShare.Current.Share(new ShareMessage()
                {
                    Title = "New Conference",
                    Text = GetShareMessage(userSettings.FullName, UserPin)
                });
            });

            ShareConferenceDetails.Subscribe(_ =>
            {

            });

            // A non-empty result is written into the settings, persisted to the cache and flagged
            // on the app status.
            GetPrescreeningPhoneNumber
                .Where(pn => !String.IsNullOrEmpty(pn))
                .Subscribe(pn =>
                {
                    userSettings.PrescreeningMobileNumber = pn;
                    BlobCache.UserAccount.InsertObject(Constants.UserSettingsKey, userSettings).Subscribe();
                    Status.HasLinkStatusChanged = true;
                });

            // Any result sets the flag, including null from the offline path. Because it is
            // subscribed after the save above, the dial pipelines see the updated number.
            GetPrescreeningPhoneNumber.Subscribe(_ => DiallingConference = true);

            RemindUserOfPin = ReactiveCommand.CreateFromObservable(()
                => RemindUserOfPinNumberRequiredInteraction.Handle(UserPin));

            // Runs the API call off the UI thread with the stored prescreening number, AdminPin
            // and email address; it is started by the dial pipeline below.
            PrescreenConference = ReactiveCommand.CreateFromTask(() => Task.Run(() => apiClient.PrescreenConference(userSettings.PrescreeningMobileNumber, AdminPin, userSettings.EmailAddress)));

            // The dialer is used on the main thread, so the work is queued there. The Task.Run
            // returns once BeginInvokeOnMainThread has queued it, not once the call is placed.
            DialConference = ReactiveCommand.CreateFromTask(async () =>
            {
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Dial the actual number
                        var dialer = CrossMessaging.Current.PhoneDialer;
                        if (dialer.CanMakePhoneCall)
                        {
                            dialer.MakePhoneCall(Constants.ConferenceMobilePhoneNumber);
                        }
                    });

                    return Unit.Default;
                });
            });
            // Clearing the flag matters because WhenAnyValue emits only on change, so a later true
            // can start the chain again; it also marks conference list data as new.
            DialConference.Subscribe(unit =>
                {
                    DiallingConference = false;
                    ((App)Application.Current).AppStatus.NewConferenceListDataAvailable = true;
                }
                );

            // The three pipelines share one trigger. With a stored number, both
            // PrescreenConference and DialConference run; without one, only the reminder runs.
            // Neither command waits for the other.
            this.WhenAnyValue(model => model.DiallingConference)
                .Where(dialling => dialling && Utils.IsNotNullOrEmpty(userSettings.PrescreeningMobileNumber))
                .Select(_ => Unit.Default)
                .InvokeCommand(PrescreenConference);

            this.WhenAnyValue(model => model.DiallingConference)
                .Where(dialling => dialling && Utils.IsNotNullOrEmpty(userSettings.PrescreeningMobileNumber))
                .Select(_ => Unit.Default)
                .InvokeCommand(DialConference);

            this.WhenAnyValue(model => model.DiallingConference)
                .Where(dialling => dialling && Utils.IsNullOrEmpty(userSettings.PrescreeningMobileNumber))
                .Select(_ => Unit.Default)
                .InvokeCommand(RemindUserOfPin);

            // Once the user has seen the PIN reminder, dialling goes ahead.
            RemindUserOfPin.InvokeCommand(DialConference);

            // Can run only while the connectivity observable reports internet; the API call runs
            // off the UI thread.
            GeneratePin = ReactiveCommand.CreateFromTask(() => Task.Run(() => apiClient.CreateConferencePin(userSettings.FullName, userSettings.EmailAddress)), Status.NetworkConnectivityService.IsInternetConnectivityAvailable());
            GeneratePin.Subscribe(confDto =>
            {
                // A null result leaves state unchanged. Otherwise it copies the new pins and
                // clears the usage date so the text shows the PIN as unused.
                if (confDto != null)
                {
                    UserPin = confDto.UserPin;
                    AdminPin = confDto.AdminPin;
                    Record = confDto.Record;
                    ConferenceUseDate = null;
                    // Cached under its own user PIN as the key; once written, the app's
                    // RefreshPins command is executed.
                    BlobCache.UserAccount.InsertObject(confDto.UserPin, new ConferencePin(confDto)).Subscribe(unit => {
                        ((App)Application.Current).AppStatus.RefreshPins.Execute(unit).Subscribe();
                    });

                    // The same pins are also stored as the active conference.
                    BlobCache.UserAccount.InsertObject(Constants.ActiveConferenceKey, new ActivePin()
                    {
                        UserPin = confDto.UserPin,
                        AdminPin = confDto.AdminPin,
                        Record = confDto.Record
                    }).Subscribe();
                }
            });

            // Gated by the same connectivity check as GeneratePin.
            FetchActiveConference = ReactiveCommand.Create(() =>
            {
                return Unit.Default;
            }, Status.NetworkConnectivityService.IsInternetConnectivityAvailable());
        }
    }
}
