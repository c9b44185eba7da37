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
using System.Linq.Expressions;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Reactive;
using System.Reactive.Concurrency;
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
            BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey).Subscribe<UserSettings>(delegate (UserSettings settings)
            {
                userEmailAddress = settings.EmailAddress;
                name = settings.FullName;
            });
            this.RescheduleConferenceSms = ReactiveCommand.CreateFromTask<bool>(delegate () {
                ISmsService smsService = DependencyService.Get<ISmsService>(DependencyFetchTarget.GlobalInstance);
                TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
                string[] desintationPhoneNumbersFromAttendees = Utils.GetDesintationPhoneNumbersFromAttendees(this.Meeting.Attendees);
                Task<bool> result;
                if (desintationPhoneNumbersFromAttendees == null || !desintationPhoneNumbersFromAttendees.Any<string>())
                {
                    result = Task.FromResult(true);
                }
                else
                {
                    string[] phoneNumbers = desintationPhoneNumbersFromAttendees;
                    string description = this.Meeting.Description;
                    DateTime value = this.Meeting.ScheduledDate.Value;
                    DateTime newDateAndTime = this.NewDateAndTime;
                    string conferenceMobilePhoneNumber = Constants.ConferenceMobilePhoneNumber;
                    string participantPin = this.Meeting.ParticipantPin;
                    smsService.SendSms(source, phoneNumbers, this.GetRescheduleSmsMessage(description, name, value, newDateAndTime, conferenceMobilePhoneNumber, participantPin));
                    result = source.Task;
                }
                return result;
            }, null, null);
            this.RescheduleConferenceApi = ReactiveCommand.CreateFromTask<HttpResponseMessage>(() => new EltadexApiClient().RescheduleConference(userEmailAddress, this.Meeting.AdminPin, this.NewDateAndTime, this.Meeting.iphone_conf_invites_id.Value), null, null);
            this.RescheduleConferenceSms.Where<bool>((bool sent) => sent).Subscribe<bool>(delegate (bool _) {
                this.SmsInvitesHaveBeenSent = true;
            });
            ObservableAsPropertyExtensions.ToPropertyEx<MeetingRescheduleNewDateTimeViewModel, DateTime>(
                WhenAnyMixin.WhenAnyValue<MeetingRescheduleNewDateTimeViewModel, DateTime, DateTime, TimeSpan>(this, (Expression<Func<MeetingRescheduleNewDateTimeViewModel, DateTime>>)(x => x.SelectedDate), (Expression<Func<MeetingRescheduleNewDateTimeViewModel, TimeSpan>>)(x => x.SelectedTime),
                (DateTime date, TimeSpan timeSpan) => date.Add(timeSpan)), this, (Expression<Func<MeetingRescheduleNewDateTimeViewModel, DateTime>>)(x => x.NewDateAndTime),
                default(DateTime), false, (IScheduler)null);
            var conferenceCalendarInvitations = this.WhenAnyValue<MeetingRescheduleNewDateTimeViewModel, bool>(x => x.SmsInvitesHaveBeenSent).Where<bool>((bool sent) => sent);

            ReactiveCommandMixins.InvokeCommand(Observable.Select<bool, Unit>(conferenceCalendarInvitations, (bool _) => Unit.Default), 
                (ReactiveCommandBase<Unit, HttpResponseMessage>)this.RescheduleConferenceApi);
            conferenceCalendarInvitations.Subscribe<bool>(delegate (bool _) {
                this.SmsInvitesHaveBeenSent = false;
            });
            this.RescheduleCalendarEntry = ReactiveCommand.CreateFromTask(delegate () {
                return Task.Run(async delegate {
                    try
                    {
                        IList<Plugin.Calendars.Abstractions.Calendar> calendarsAsync = await CrossCalendars.Current.GetCalendarsAsync();
                        Plugin.Calendars.Abstractions.Calendar calendar = EltadexExtensions.GetEltadexCalendar(calendarsAsync);
                        DateTime value = this.Meeting.ScheduledDate.Value;
                        DateTime d = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
                        DateTime d2 = d.AddHours(1.0).AddMinutes(1.0);
                        CalendarEvent calendarEvent = (await CrossCalendars.Current.GetEventsAsync(calendar, d, d2)).FirstOrDefault<CalendarEvent>();
                        if (calendarEvent != null)
                        {
                            calendarEvent.Start = this.NewDateAndTime;
                            calendarEvent.End = this.NewDateAndTime.AddHours(1.0);
                            await CrossCalendars.Current.AddOrUpdateEventAsync(calendar, calendarEvent);
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }, null, null);
            ReactiveCommandMixins.InvokeCommand(Observable.Select<HttpResponseMessage, Unit>(Observable.Where<HttpResponseMessage>((IObservable<HttpResponseMessage>)this.RescheduleConferenceApi, 
                (HttpResponseMessage response) => response.IsSuccessStatusCode), (HttpResponseMessage _) => Unit.Default), (ReactiveCommandBase<Unit, Unit>)this.RescheduleCalendarEntry);
        }

        public ReactiveCommand<Unit, Unit> RescheduleCalendarEntry { get; set; }

        public string GetRescheduleSmsMessage(string description, string name, DateTime oldScheduleTime, DateTime newScheduledTime, string phoneNumber, string pin)
        {
            string text = oldScheduleTime.Day.Ordinalize() + " of " + oldScheduleTime.ToString("MMM");
            string text2 = oldScheduleTime.ToString("HH:mm");
            string text3 = newScheduledTime.Day.Ordinalize() + " of " + newScheduledTime.ToString("MMM");
            string text4 = newScheduledTime.ToString("HH:mm");
            return string.Concat(new string[]
            {
            "The conference call arranged by ",
            name,
            " at ",
            text2,
            " on the ",
            text,
            " has been rescheduled for ",
            text4,
            " on the ",
            text3,
            ". To access this conference dial 01632 960 000 and use PIN code ",
            pin,
            "."
            });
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
