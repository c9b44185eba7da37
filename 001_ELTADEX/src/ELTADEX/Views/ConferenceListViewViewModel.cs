/*
 * Loads the meetings for the conference pins stored in the user cache from the API whenever the
 * view appears or the app raises its new-data flag. It removes duplicates, caches the result and
 * splits it into two groups bound to the list. Picking an item routes by its dates: scheduled-only
 * items go through a meeting action sheet that can send a cancellation SMS, call the cancel API
 * and delete the calendar event. Recorded items go through a recording action sheet that downloads
 * the audio, saves it and sets the playback path. SelectedMeeting is the shared state each command
 * reads while it runs, and most branches end by setting it back to null. UserSettings must have
 * loaded from the cache on activation before a cancel or download runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Akavache;
using ELTADEX.Abstract;
using ELTADEX.Concrete;
using ELTADEX.Shared.DTOs;
using Humanizer;
using PCLStorage;
using Plugin.Calendars;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using Xamarin.Forms;
using MeetingAttendee = ELTADEX.Concrete.MeetingAttendee;

namespace ELTADEX.Views
{
    public class ConferenceListViewViewModel : ReactiveObject, IActivatableViewModel
    {
        /// <summary>
        /// Local path of the selected recording's file, or null when nothing is selected; the save
        /// step writes to this path.
        /// </summary>
        private readonly ObservableAsPropertyHelper<string> _selectedMeetingRecordingFullFilePath;
        public IObservable<bool> IsInternetConnectivityAvailable { get; }

        private readonly App _app;

        /// <summary>
        /// Both groups are created once and refilled in place, so the bound outer list always holds
        /// the same two instances.
        /// </summary>
        private readonly Grouping<string, Meeting> _scheduledMeetingsGrouping;
        private readonly Grouping<string, Meeting> _unscheduledMeetingsGrouping;
        /// <summary>
        /// Subfolder under local storage where downloaded recordings are kept.
        /// </summary>
        private string RecordingsPath;
        public IObservable<Unit> AppearingStream { get; set; }
        public Interaction<Unit, string> RequestConferenceMeetingInteraction { get; set; }
        public Interaction<Unit, string> RequestConferenceRecordingActionInteraction { get; set; }
        public ReactiveCommand<HttpContent, string> SaveDownloadedHttpContentToDisk { get; set; }

        public string SelectedMeetingRecordingFullFilePath => _selectedMeetingRecordingFullFilePath.Value;

        [Reactive]
        public string FileForPlaybackFilePath { get; set; }

        public ReactiveCommand<Unit, HttpContent> DownloadConferenceRecording { get; set; }
        public ReactiveCommand<Unit, string> RequestConferenceDownloadAction { get; set; }
        public UserSettings UserSettings { get; set; }

        public ReactiveCommand<Unit, List<MeetingDto>> FetchAllMeetingsFromApi { get; set; }

        [Reactive]
        public bool SmsInviteHasBeenSent { get; set; }
        public ReactiveCommand<Unit, bool> CancelConferenceSms { get; set; }

        public ReactiveCommand<Unit, HttpResponseMessage> CancelConferenceApi { get; set; }

        public ReactiveCommand<Unit, string> RequestMeetingRescheduleAction { get; set; }

        public ReactiveList<Grouping<string, Meeting>> ConferencesGroupedByScheduledAndNotScheduled { get; set; }

        [Reactive]
        public Meeting SelectedMeeting { get; set; }

        ViewModelActivator IActivatableViewModel.Activator { get; } = new ViewModelActivator();

        public ConferenceListViewViewModel(IObservable<Unit> appearingStream)
        {
            _app = Application.Current as App;
            AppearingStream = appearingStream;
            RecordingsPath = "Recordings";
            RequestConferenceMeetingInteraction = new Interaction<Unit, string>();
            RequestConferenceRecordingActionInteraction = new Interaction<Unit, string>();
            // Gates FetchAllMeetingsFromApi and DownloadConferenceRecording: neither command can
            // execute while this reports false.
            IsInternetConnectivityAvailable = _app.AppStatus.NetworkConnectivityService.IsInternetConnectivityAvailable();
            var apiClient = new EltadexApiClient();

            _scheduledMeetingsGrouping = new Grouping<string, Meeting>("Scheduled Conferences");
            _unscheduledMeetingsGrouping = new Grouping<string, Meeting>("Recordings");
            ConferencesGroupedByScheduledAndNotScheduled = new ReactiveList<Grouping<string, Meeting>>();
            ConferencesGroupedByScheduledAndNotScheduled.AddRange(new[] { _scheduledMeetingsGrouping, _unscheduledMeetingsGrouping });

            // fetching the meetings of the stored pins
            FetchAllMeetingsFromApi = ReactiveCommand.CreateFromTask(async () =>
            {
                // Only the admin pin of each stored pin object is sent to the API.
                var pins = await BlobCache.UserAccount.GetAllObjects<ConferencePin>();
                return await apiClient.GetMeetings(pins.Select(pin => pin.AdminPin).ToList());
            }, IsInternetConnectivityAvailable);
            FetchAllMeetingsFromApi.Subscribe(UpdateMeetingList);
            // Errors are only written to the console; subscribing to ThrownExceptions keeps
            // ReactiveUI from passing them to its default handler.
            FetchAllMeetingsFromApi.ThrownExceptions.Subscribe(e => Console.WriteLine(e));

            AppearingStream.InvokeCommand(FetchAllMeetingsFromApi);
            // The flag is set to true on activation and after a successful cancel, and
            // UpdateMeetingList resets it to false. That reset lets the next true be a change that
            // triggers another fetch.
            _app.AppStatus.WhenAnyValue(status => status.NewConferenceListDataAvailable)
                .Where(available => available)
                .Select(_ => Unit.Default)
                .InvokeCommand(FetchAllMeetingsFromApi);

            // Null is filtered out because most flows end by clearing SelectedMeeting, and the
            // clear must not start a new flow.
            var meetingSelected = this.WhenAnyValue(model => model.SelectedMeeting).Where(meeting => meeting != null);

            // a scheduled meeting: cancel, reschedule or leave unchanged
            RequestMeetingRescheduleAction = ReactiveCommand.CreateFromObservable(ShowConferenceMeetingActionSheetInteractionStream);
            // Same test as the scheduled group in PopulateMeetingsList: a scheduled date and no
            // recording date.
            meetingSelected.Where(meeting => meeting.ScheduledDate.HasValue && !meeting.RecordingDate.HasValue)
                .Select(_ => Unit.Default)
                .InvokeCommand(RequestMeetingRescheduleAction);
            // "Reschedule Conference" leaves the selection as it is. A calendar-linked cancel goes
            // on to the SMS step, and any other answer just clears the selection.
            RequestMeetingRescheduleAction.Where(action => action != "Reschedule Conference" && !IsMeetingOnCalendarRequested(action))
                .Subscribe(ProcessMeetingActionSheetResponse);

            CancelConferenceSms = ReactiveCommand.CreateFromTask(SendCancellationSms);
            // IsMeetingOnCalendarRequested reads SelectedMeeting, which is still set at this
            // point; it passes only "Cancel Conference" on a meeting that has an invite id.
            RequestMeetingRescheduleAction.Where(IsMeetingOnCalendarRequested)
                .Select(_ => Unit.Default)
                .InvokeCommand(CancelConferenceSms);
            // A sent SMS, or no recipients, raises SmsInviteHasBeenSent and leads to the API
            // cancel; a failed SMS just drops the selection.
            CancelConferenceSms.Where(sent => sent).Subscribe(SetSmsInviteHasBeenSent);
            CancelConferenceSms.Where(sent => !sent).Subscribe(UnSelectMeeting);

            // The invite id's Value is only reached through the route above, where
            // IsMeetingOnCalendarRequested has checked it has a value.
            CancelConferenceApi = ReactiveCommand.CreateFromTask(() =>
                apiClient.CancelConference(UserSettings.EmailAddress, SelectedMeeting.AdminPin, SelectedMeeting.iphone_conf_invites_id.Value));
            // A true flag starts the API cancel and is reset to false straight away, so the next
            // cancellation is a fresh change.
            var smsInviteSent = this.WhenAnyValue(model => model.SmsInviteHasBeenSent).Where(sent => sent);
            smsInviteSent.Select(_ => Unit.Default).InvokeCommand(CancelConferenceApi);
            smsInviteSent.Subscribe(ClearSmsInvitesSentState);
            // The calendar event is removed before the selection is cleared, because
            // RemoveConferenceFromCalendar reads SelectedMeeting's scheduled date. The main-thread
            // step then requests a list refresh.
            CancelConferenceApi.Where(response => response.IsSuccessStatusCode)
                .SelectMany(_ => Observable.FromAsync(RemoveConferenceFromCalendar))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(unit =>
                {
                    ClearSelectedMeeting(unit);
                    _app.AppStatus.NewConferenceListDataAvailable = true;
                });
            // A failed status or a thrown exception only clears the selection; the list is not
            // refreshed.
            CancelConferenceApi.Where(response => !response.IsSuccessStatusCode).Select(_ => Unit.Default).Subscribe(ClearSelectedMeeting);
            CancelConferenceApi.ThrownExceptions.Select(_ => Unit.Default).Subscribe(ClearSelectedMeeting);

            // a recording: download and play
            _selectedMeetingRecordingFullFilePath = this.WhenAnyValue(model => model.SelectedMeeting)
                .Select(GetMeetingFullFilePath)
                .ToProperty(this, model => model.SelectedMeetingRecordingFullFilePath);

            RequestConferenceDownloadAction = ReactiveCommand.CreateFromObservable(ShowConferenceRecordingActionSheetInteractionStream);
            // Any item with a recording date takes this route, even if it also has a scheduled
            // date.
            meetingSelected.Where(meeting => meeting.RecordingDate.HasValue)
                .Select(_ => Unit.Default)
                .InvokeCommand(RequestConferenceDownloadAction);
            // Items with neither date, such as the placeholder rows from PopulateMeetingsList, are
            // deselected at once.
            meetingSelected.Where(meeting => !meeting.ScheduledDate.HasValue && !meeting.RecordingDate.HasValue)
                .Select(_ => Unit.Default)
                .Subscribe(ClearSelectedMeeting);

            // RecordingDate.Value is safe here only because the command is reached from the
            // recording route above.
            DownloadConferenceRecording = ReactiveCommand.CreateFromTask(() =>
                apiClient.DownloadConferenceRecording(UserSettings.EmailAddress, SelectedMeeting.AdminPin, SelectedMeeting.RecordingDate.Value),
                IsInternetConnectivityAvailable);
            RequestConferenceDownloadAction.Where(action => action == "Download and Play")
                .Select(_ => Unit.Default)
                .InvokeCommand(DownloadConferenceRecording);
            RequestConferenceDownloadAction.Where(action => action != "Download and Play").Subscribe(ClearSelectedMeeting);

            SaveDownloadedHttpContentToDisk = ReactiveCommand.CreateFromTask<HttpContent, string>(SaveHttpContentToDisk);
            // Saving uses SelectedMeetingRecordingFullFilePath, so the selection stays set until
            // the save has produced a path or failed.
            DownloadConferenceRecording.Where(content => content != null).InvokeCommand(SaveDownloadedHttpContentToDisk);
            DownloadConferenceRecording.Where(content => content == null).Subscribe(ClearSelectedMeeting);
            DownloadConferenceRecording.ThrownExceptions.Select(_ => Unit.Default).Subscribe(ClearSelectedMeeting);
            // The playback path is subscribed before the clear, so FileForPlaybackFilePath is set
            // before the selection goes to null.
            SaveDownloadedHttpContentToDisk.Subscribe(SetFileForPlaybackFilePath);
            SaveDownloadedHttpContentToDisk.Subscribe(ClearSelectedMeeting);
            SaveDownloadedHttpContentToDisk.ThrownExceptions.Select(_ => Unit.Default).Subscribe(ClearSelectedMeeting);

            // On each activation, settings are reloaded from the cache and the new-data flag is
            // raised, which triggers a fetch.
            this.WhenActivated(disposables =>
            {
                SetUpViewModelPropertiesFromStorageAndSettings(disposables);
                SetNewConferenceDataListAvailableFlag(disposables);
            });
        }

        /// <summary>
        /// Example: name "Sam" and a time of 14:05 on day 21 of March give "The Conference call
        /// arranged by Sam at 14:05 on the 21st of Mar has been cancelled"; the month abbreviation
        /// follows the current culture.
        /// </summary>
        public string GetCancelConferenceSmsMessage(string name, DateTime scheduledTime)
        {
            var day = scheduledTime.Day.Ordinalize() + " of " +
                      scheduledTime.ToString("MMM");

            var time = scheduledTime.ToString("HH:mm");

            return $"The Conference call arranged by {name} at {time} on the {day} has been cancelled";
        }

        private void PopulateMeetingsList(IEnumerable<Meeting> meetings)
        {
            // Materialised once so the filter and Except below do not enumerate the source twice.
            IList<Meeting> meetingList = meetings as IList<Meeting> ?? meetings.ToList();

            _scheduledMeetingsGrouping.Clear();

            var scheduledMeetings = meetingList
                .Where(meeting => meeting.ScheduledDate.HasValue && !meeting.RecordingDate.HasValue).ToList();

            if (scheduledMeetings.Any())
            {
                _scheduledMeetingsGrouping.AddRange(scheduledMeetings);
            }
            else
            {
                // This placeholder has no dates, so selecting it falls into the route that only
                // clears the selection.
                _scheduledMeetingsGrouping.Add(new Meeting
                {
                    ParticipantPin = "No scheduled Conference Calls",
                    DisplayDate = "You can arrange a Conference Call from the Home Tab"
                });
            }

            _unscheduledMeetingsGrouping.Clear();

            // Everything that is not scheduled-only lands here, including items with both dates.
            // Except also drops repeats under Meeting's equality.
            var unscheduledMeetings = meetingList.Except(scheduledMeetings).ToList();

            if (unscheduledMeetings.Any())
            {
                _unscheduledMeetingsGrouping.AddRange(unscheduledMeetings);
            }
            else
            {
                _unscheduledMeetingsGrouping.Add(new Meeting
                {
                    ParticipantPin = "You have no Recordings.",
                    DisplayDate = "Conference recordings will be made available here"
                });
            }
        }

        private IObservable<string> ShowConferenceMeetingActionSheetInteractionStream()
        {
            return RequestConferenceMeetingInteraction.Handle(Unit.Default);
        }

        private void ProcessMeetingActionSheetResponse(string action)
        {
            // The action string is not used; every answer routed here ends the same way.
            SelectedMeeting = null;
        }

        private IObservable<string> ShowConferenceRecordingActionSheetInteractionStream()
        {
            return RequestConferenceRecordingActionInteraction.Handle(Unit.Default);
        }

        private Task RemoveConferenceFromCalendar()
        {
            // Runs on the thread pool, and any exception is swallowed so the cancel flow still
            // goes on to clear the selection.
            return Task.Run(
                async () =>
                {
                    try
                    {
                        var calendars = await CrossCalendars.Current.GetCalendarsAsync();

                        var eltadexCalendar = calendars.GetEltadexCalendar();

                        var scheduledDateFrom = SelectedMeeting.ScheduledDate.Value;

                        // Seconds and sub-seconds are dropped. For example, 14:05:30 gives a
                        // window from 14:05:00 to 15:06:00, and the first event found in it is
                        // deleted.
                        var fromDateTime = new DateTime(scheduledDateFrom.Year, scheduledDateFrom.Month,
                            scheduledDateFrom.Day, scheduledDateFrom.Hour, scheduledDateFrom.Minute, 0);

                        var toDateTime = fromDateTime.AddHours(1).AddMinutes(1);

                        var events = await CrossCalendars.Current
                            .GetEventsAsync(eltadexCalendar, fromDateTime, toDateTime);

                        var calendarEvent = events.FirstOrDefault();

                        if (calendarEvent != null)
                        {
                            // The calendar is looked up again from the same list before deleting.
                            await CrossCalendars.Current.DeleteEventAsync(calendars.GetEltadexCalendar(), calendarEvent);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            );
        }

        private void ClearSelectedMeeting(Unit unit)
        {
            SelectedMeeting = null;
        }

        private void ClearSmsInvitesSentState(bool sent)
        {
            SmsInviteHasBeenSent = false;
        }

        private string GetMeetingFullFilePath(Meeting meeting)
        {
            var basePath =
                Path.Combine(FileSystem.Current.LocalStorage.Path, RecordingsPath);

            // The file name joins the admin pin and the default string form of RecordingDate,
            // passed through Utils.SanitiseFileName.
            var fileName = meeting == null
                ? null
                : Utils.SanitiseFileName($"{meeting.AdminPin}_{meeting.RecordingDate}.mp3");

            return fileName == null ? null : Path.Combine(basePath, fileName);
        }

        private async Task<string> SaveHttpContentToDisk(HttpContent content)
        {
            IFolder recordingsFolder = FileSystem.Current.LocalStorage;
            var basePath = Path.Combine(recordingsFolder.Path, RecordingsPath);


            // Creates the Recordings folder when it is missing and opens it otherwise.
            var folder = await recordingsFolder
                .CreateFolderAsync(basePath,
                    CreationCollisionOption.OpenIfExists);

            // Uses the selected meeting's full path, and a repeat download replaces the existing
            // file.
            var file = await folder.CreateFileAsync(SelectedMeetingRecordingFullFilePath,
                CreationCollisionOption.ReplaceExisting);

            // The stream is disposed before the path is returned, so the file is closed when
            // playback is set.
            using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                await content.CopyToAsync(stream);
            }

            return file.Path;
        }

        private void SetFileForPlaybackFilePath(string filePath)
        {
            FileForPlaybackFilePath = filePath;
        }

        /// <summary>
        /// These same-bodied overloads let each command's output type be subscribed to directly.
        /// </summary>
        private void ClearSelectedMeeting(HttpContent content)
        {
            SelectedMeeting = null;
        }

        private void ClearSelectedMeeting(string filePath)
        {
            SelectedMeeting = null;
        }

        /// <summary>
        /// With no recipients this returns true, so the API cancel still runs. Otherwise the task
        /// completes when the SMS service sets the completion source.
        /// </summary>
        private Task<bool> SendCancellationSms()
        {
            ISmsService service = DependencyService.Get<ISmsService>();

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            var destinations = Utils.GetDestinationPhoneNumbersFromAttendees(SelectedMeeting.Attendees);

            if (destinations == null || !destinations.Any())
            {
                return Task.FromResult(true);
            }

            service.SendSms(tcs, destinations,
                GetCancelConferenceSmsMessage(UserSettings.FullName, SelectedMeeting.ScheduledDate.Value));

            return tcs.Task;
        }


        private void SetSmsInviteHasBeenSent(bool success)
        {
            SmsInviteHasBeenSent = success;
        }

        private void UnSelectMeeting(bool sent)
        {
            SelectedMeeting = null;
        }

        /// <summary>
        /// True only for "Cancel Conference" on a meeting that has an invite id; every other answer
        /// gives false.
        /// </summary>
        private bool IsMeetingOnCalendarRequested(string action)
        {
            if (action == "Cancel Conference")
            {
                return SelectedMeeting.iphone_conf_invites_id.HasValue;
            }

            return false;
        }

        /// <summary>
        /// The mapping and caching run on a background thread, and only the grouping update goes
        /// back to the main thread, because the groups are bound to the view.
        /// </summary>
        private async void UpdateMeetingList(List<MeetingDto> meetingDtos)
        {
            await Task.Run(() =>
            {
                // The cached Meeting objects are invalidated, and the deduplicated set is written
                // back below.
                BlobCache.UserAccount.InvalidateAllObjects<Meeting>().Subscribe();

                var dictionary = new Dictionary<string, Meeting>();

                var meetingsToBind = new List<Meeting>();

                foreach (MeetingDto dto in meetingDtos)
                {
                    var meeting = new Meeting();
                    meeting.ScheduledDate = dto.ScheduledDate;
                    meeting.RecordingDate = dto.RecordDate;
                    meeting.RecordPath = dto.RecordPath;
                    meeting.AdminPin = dto.AdminPin;
                    meeting.ParticipantPin = dto.ParticipantPin;
                    meeting.iphone_conf_invites_id = dto.iphone_conf_invites_id;
                    meeting.Description = dto.Description;
                    if (dto.Attendees != null && dto.Attendees.Any())
                    {
                        meeting.Attendees = dto.Attendees.Select(meetingAttendeeDto => new MeetingAttendee
                        {
                            Destination = meetingAttendeeDto.Destination,
                            Name = meetingAttendeeDto.Name
                        }).ToList();
                    }

                    // Shows the recording date when there is one, otherwise the scheduled date.
                    // This assumes every DTO has at least one of the two.
                    meeting.DisplayDate = dto.RecordDate.HasValue
                        ? dto.RecordDate.Value.ToString("dd MMMM yyyy HH:mm")
                        : dto.ScheduledDate.Value.ToString("dd MMMM yyyy HH:mm");

                    // The key joins the chosen date, the admin pin and the invite id. Two DTOs
                    // with the same recording date, pin and invite id give the same key, and only
                    // the first is kept.
                    var key = (dto.RecordDate.HasValue
                        ? dto.RecordDate.ToString()
                        : dto.ScheduledDate.ToString()) + " " + dto.AdminPin + " " + dto.iphone_conf_invites_id;

                    if (!dictionary.ContainsKey(key))
                    {
                        meetingsToBind.Add(meeting);
                        dictionary.Add(key, meeting);
                    }
                }

                BlobCache.UserAccount
                    .InsertAllObjects(dictionary)
                    .Subscribe();

                // Reset so the next true set on the flag is a change and triggers a new fetch.
                _app.AppStatus.NewConferenceListDataAvailable = false;

                Device.BeginInvokeOnMainThread(() => { PopulateMeetingsList(meetingsToBind); });
            });
        }

        /// <summary>
        /// The settings hold the email address and full name used by the cancel, SMS and download
        /// steps.
        /// </summary>
        private void SetUpViewModelPropertiesFromStorageAndSettings(CompositeDisposable disposable)
        {
            BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey).Subscribe(
                (settings) =>
                {
                    UserSettings = settings;
                });
        }

        private void SetNewConferenceDataListAvailableFlag(CompositeDisposable disposable)
        {
            // Together with the subscription in the constructor, this makes each activation fetch
            // the list.
            _app.AppStatus.NewConferenceListDataAvailable = true;
        }
    }
}
