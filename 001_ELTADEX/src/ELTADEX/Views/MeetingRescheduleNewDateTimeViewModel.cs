/*
 * Reschedules a conference call in three chained steps: texting the attendees, calling the
 * conference API, then moving the matching device calendar entry. Executing
 * RescheduleConferenceSms starts the chain. A true result sets SmsInvitesHaveBeenSent, whose
 * change invokes RescheduleConferenceApi, and a successful HTTP status then invokes
 * RescheduleCalendarEntry. All three steps read Meeting and NewDateAndTime, so Meeting must be set
 * and a date and time chosen before the first command runs. The user's email and name are loaded
 * from the cache into locals that the commands capture.
 */
using Acr.UserDialogs;
using Akavache;
using ELTADEX.Abstract;
using ELTADEX.Concrete;
using Humanizer;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ELTADEX.Views
{
    public class MeetingRescheduleNewDateTimeViewModel : ReactiveObject
    {
        public MeetingRescheduleNewDateTimeViewModel()
        {
            string userEmailAddress = string.Empty;
            string name = string.Empty;
            // The cache read completes asynchronously, and until it emits, userEmailAddress and
            // name stay empty strings; the commands use whatever values the locals hold when they
            // run.
            BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey).Subscribe(settings =>
            {
                userEmailAddress = settings.EmailAddress;
                name = settings.FullName;
            });
            RescheduleConferenceSms = ReactiveCommand.CreateFromTask(() => {
                ISmsService smsService = DependencyService.Get<ISmsService>(DependencyFetchTarget.GlobalInstance);
                TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
                string[] destinationPhoneNumbers = Utils.GetDestinationPhoneNumbersFromAttendees(Meeting.Attendees);
                // When there are no attendee numbers, the command still reports true, so the API
                // and calendar steps run without sending any SMS.
                if (destinationPhoneNumbers == null || !destinationPhoneNumbers.Any())
                {
                    return Task.FromResult(true);
                }
                else
                {
                    // The SMS service completes source, and the bool it sets becomes the command's
                    // result, which decides whether the chain continues.
                    smsService.SendSms(source, destinationPhoneNumbers, GetRescheduleSmsMessage(Meeting.Description, name, Meeting.ScheduledDate.Value, NewDateAndTime, Constants.ConferenceMobilePhoneNumber, Meeting.ParticipantPin));
                    return source.Task;
                }
            });
            // Meeting.iphone_conf_invites_id here, and Meeting.ScheduledDate in the SMS and
            // calendar steps, are nullable and read with .Value, so both must hold values.
            RescheduleConferenceApi = ReactiveCommand.CreateFromTask(() => new EltadexApiClient().RescheduleConference(userEmailAddress, Meeting.AdminPin, NewDateAndTime, Meeting.iphone_conf_invites_id.Value));
            RescheduleConferenceSms.Where(sent => sent).Subscribe(_ => {
                SmsInvitesHaveBeenSent = true;
            });
            // NewDateAndTime is recomputed whenever either selection changes; a SelectedDate at
            // midnight plus a SelectedTime of 14:30 gives that day at 14:30.
            this.WhenAnyValue(x => x.SelectedDate, x => x.SelectedTime, (date, timeSpan) => date.Add(timeSpan))
                .ToPropertyEx(this, x => x.NewDateAndTime);
            // The initial false that WhenAnyValue emits is filtered out, so the API runs only
            // after a successful SMS step.
            var smsInvitesSent = this.WhenAnyValue(x => x.SmsInvitesHaveBeenSent).Where(sent => sent);

            smsInvitesSent.Select(_ => Unit.Default).InvokeCommand(RescheduleConferenceApi);
            // This is subscribed after InvokeCommand, so the API is invoked first. Resetting to
            // false lets the next successful send change the property again, because setting true
            // while it is already true would raise no notification.
            smsInvitesSent.Subscribe(_ => {
                SmsInvitesHaveBeenSent = false;
            });
            RescheduleCalendarEntry = ReactiveCommand.CreateFromTask(() => {
                return Task.Run(async () => {
                    try
                    {
                        var calendars = await CrossCalendars.Current.GetCalendarsAsync();
                        var calendar = calendars.GetEltadexCalendar();
                        DateTime scheduledDate = Meeting.ScheduledDate.Value;
                        // Seconds are dropped, and events are searched from the old start to 61
                        // minutes later, so 10:00:45 searches 10:00 to 11:01. Only the first event
                        // found is moved.
                        DateTime fromDateTime = new DateTime(scheduledDate.Year, scheduledDate.Month, scheduledDate.Day, scheduledDate.Hour, scheduledDate.Minute, 0);
                        DateTime toDateTime = fromDateTime.AddHours(1).AddMinutes(1);
                        CalendarEvent calendarEvent = (await CrossCalendars.Current.GetEventsAsync(calendar, fromDateTime, toDateTime)).FirstOrDefault();
                        if (calendarEvent != null)
                        {
                            calendarEvent.Start = NewDateAndTime;
                            // The moved event gets a fixed one-hour length, whatever its previous
                            // duration was.
                            calendarEvent.End = NewDateAndTime.AddHours(1);
                            await CrossCalendars.Current.AddOrUpdateEventAsync(calendar, calendarEvent);
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            });
            // The calendar entry is moved only when the API response has a success status code.
            RescheduleConferenceApi.Where(response => response.IsSuccessStatusCode).Select(_ => Unit.Default)
                .InvokeCommand(RescheduleCalendarEntry);
        }

        public ReactiveCommand<Unit, Unit> RescheduleCalendarEntry { get; set; }

        public string GetRescheduleSmsMessage(string description, string name, DateTime oldScheduleTime, DateTime newScheduledTime, string phoneNumber, string pin)
        {
            // Day 3 becomes "3rd of" followed by the current culture's abbreviated month name.
            // Times use 24-hour HH:mm, so 9:05 pm reads "21:05".
            string oldDay = oldScheduleTime.Day.Ordinalize() + " of " + oldScheduleTime.ToString("MMM");
            string oldTime = oldScheduleTime.ToString("HH:mm");
            string newDay = newScheduledTime.Day.Ordinalize() + " of " + newScheduledTime.ToString("MMM");
            string newTime = newScheduledTime.ToString("HH:mm");
            return $"The conference call arranged by {name} at {oldTime} on the {oldDay} has been rescheduled for {newTime} on the {newDay}." +
                $" To access this conference dial {phoneNumber} and use PIN code {pin}.";
        }

        [Reactive]
        public bool SmsInvitesHaveBeenSent { get; set; }

        public ReactiveCommand<Unit, HttpResponseMessage> RescheduleConferenceApi { get; set; }

        public DateTime NewDateAndTime {
            [ObservableAsProperty]
            get;
        }

        public ReactiveCommand<Unit, bool> RescheduleConferenceSms { get; set; }

        public Meeting Meeting { get; set; }


        [Reactive]
        public TimeSpan SelectedTime { get; set; }

        [Reactive]
        public DateTime SelectedDate { get; set; }
    }
}
