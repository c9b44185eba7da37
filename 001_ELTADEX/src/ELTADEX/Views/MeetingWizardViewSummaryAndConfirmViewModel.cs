/*
 * Final step of a meeting wizard: it texts the invitees, then registers the meeting with the
 * server, caches it locally and adds it to the device calendar. The constructor loads the active
 * PIN and user settings from the Akavache user cache asynchronously. It also wires SendSmsInvites
 * so that a true result runs PublishMeetingToApi and a false result raises NotifyUserOfSmsFailure.
 * A successful HTTP response then triggers local storage and the calendar entry. MeetingInvitation
 * must be set by the caller before either command runs.
 */
namespace ELTADEX.Views
{
	using System;
	using System.Linq;
	using System.Reactive;
	using System.Reactive.Linq;
	using System.Reactive.Subjects;
	using System.Net.Http;
	using System.Threading.Tasks;
	using ReactiveUI;
	using ReactiveUI.XamForms;
	using ReactiveUI.Fody.Helpers;
	using Xamarin.Forms;
	using Plugin.Calendars;
	using Plugin.Calendars.Abstractions;
	using ELTADEX.Concrete;
	using ELTADEX.Abstract;
	using ELTADEX.Shared.DTOs;
	using Humanizer;
	using Akavache;
	using static ELTADEX.Concrete.UserSettings;
	public class MeetingWizardViewSummaryAndConfirmViewModel : ReactiveObject
	{
		[Reactive] public bool HasPublishedSms { get; set; }

		public Interaction<Unit, Unit> NotifyUserOfSmsFailure { get; set; }
			= new Interaction<Unit, Unit>();

		public MeetingWizardViewSummaryAndConfirmViewModel()
		{
			var eltadexApiClient = new EltadexApiClient();
			this.WhenAnyValue(x => x.HasPublishedSms);
			//Load from disk the Userpin and admin pins

			BlobCache.UserAccount.GetObject<ActivePin>(Constants.ActiveConferenceKey)
					.Subscribe(activePin =>
					{
						// Filled whenever the cache emits; both commands read ActivePin and
						// UserSettings, so they depend on these loads having completed.
						this.ActivePin = activePin;
					});

			BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey)
					.Subscribe(us =>
					{
						this.UserSettings = us;

					});

			// The meeting time is the date plus the time-of-day span, e.g. a midnight date plus
			// 14:30 gives 14:30 that day.
			PublishMeetingToApi = ReactiveCommand.CreateFromTask(() =>
											Task.Run(() => eltadexApiClient.CreateMeeting(new MeetingRequestDetailDto
											{
												Description = MeetingInvitation.MeetingDescription,
												Date = MeetingInvitation.MeetingDate.Add(MeetingInvitation.MeetingTime),
												Attendees = MeetingInvitation.MeetingAttendees.Select(ma =>
																new MeetingRequestDetailDto.MeetingAttendeeDto
																{
																	ContactName = ma.Name,
																	Destination = ma.Destination
					}).ToArray(),
												HostEmailAddress = UserSettings.EmailAddress,
												AdminPin = ActivePin.AdminPin
											})
											)
											);

			// Subscribing here keeps command failures out of ReactiveUI's default exception
			// handler; they are only logged.
			PublishMeetingToApi.ThrownExceptions.Subscribe(e => Console.WriteLine(e));
			// Responses with a non-success status code pass through without any local save or
			// calendar entry.
			PublishMeetingToApi.Where(response => response.IsSuccessStatusCode).Subscribe(async message =>
			{
				try
				{
					//Save meeting to local cache
					var activePin = await BlobCache.UserAccount.GetObject<ActivePin>(Constants.ActiveConferenceKey);
					// The PINs are re-read from the cache rather than taken from the ActivePin
					// property.
					var meeting = new Meeting
					{
						ScheduledDate = MeetingInvitation.MeetingDate.Add(MeetingInvitation.MeetingTime),
						AdminPin = activePin.AdminPin,
						ParticipantPin = activePin.UserPin,
						Attendees = MeetingInvitation.MeetingAttendees
					};

					if (Utils.IsNotNullOrEmpty(MeetingInvitation.MeetingDescription))
					{
						meeting.Description = MeetingInvitation.MeetingDescription;
					}

					// Keyed by the scheduled time's string, so a second meeting at the same time
					// replaces the first in the cache.
					await BlobCache.UserAccount.InsertObject(meeting.ScheduledDate.ToString(), meeting);

					MeetingPublished = true;
					// Fire-and-forget; calendar errors are swallowed inside AddEventToUserCalendar
					// and never reach this handler.
					_ = Task.Run(AddEventToUserCalendar);
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
				}

			});

			SendSmsInvites = ReactiveCommand.CreateFromTask(() =>
			{
				var smsService = DependencyService.Get<ISmsService>();
				string[] destinations = Utils.GetDestinationPhoneNumbersFromAttendees(MeetingInvitation.MeetingAttendees);

				// With no phone numbers the command reports success, so publishing still proceeds
				// without any SMS.
				if (destinations == default || !destinations.Any())
				{
					return Task.FromResult(true);
				}

				// The platform SMS service completes this source with true or false; the command
				// finishes only when it does.
				var tcs = new TaskCompletionSource<bool>();
				smsService.SendSms(tcs, destinations, GetSmsMessage(
					MeetingInvitation.MeetingDescription,
					UserSettings.FullName,
					MeetingInvitation.MeetingDate.Add(MeetingInvitation.MeetingTime),
					ELTADEX.Concrete.Constants.ConferenceMobilePhoneNumber,
					ActivePin.UserPin));
				return tcs.Task;
			});

			// Sending the SMS successfully is what triggers the API call.
			SendSmsInvites
				.Where(smsSent => smsSent)
				.Select(_ => Unit.Default)
				.InvokeCommand(PublishMeetingToApi);

			// A failed send asks the view, through the interaction, to tell the user; nothing is
			// published.
			SendSmsInvites
				.Where(smsSent => !smsSent)
				.Select(_ => Unit.Default)
				.InvokeCommand(ReactiveCommand.CreateFromObservable(() =>
					NotifyUserOfSmsFailure.Handle(Unit.Default)
				));
		}

		public UserSettings UserSettings { get; set; }

		public ActivePin ActivePin { get; set; }

		public string GetSmsMessage(string description, string name,
										 DateTime scheduledTime, string phoneNumber, string pin)
		{
			// Day 3 becomes "3rd"; with "MMM" and "HH:mm" the text reads like "3rd Mar 2025 at
			// 14:05", using a 24-hour clock.
			string humanDay = scheduledTime.Day.Ordinalize();
			string humanMonth = scheduledTime.ToString("MMM");
			string humanYear = scheduledTime.Year.ToString();
			string humanTime = scheduledTime.ToString("HH:mm");

			// The quoted description is included only when one was entered.
			if (Utils.IsNotNullOrEmpty(description))
			{
				return
				$"Hi, you have been invited to a Conference call '{description}' by {name} to be held on " +
				$"{humanDay} {humanMonth} {humanYear} at {humanTime}. At the scheduled time please join by calling {phoneNumber} and using the PIN code {pin}";
			}
			return
				$"Hi, you have been invited to a Conference call by {name} to be held on " +
				$"{humanDay} {humanMonth} {humanYear} at {humanTime}. At the scheduled time please join by calling {phoneNumber} and using the PIN code {pin}";
		}

		public ReactiveCommand<Unit, bool> SendSmsInvites { get; set; }

		[Reactive] public bool MeetingPublished { get; set; } = false;

		public ReactiveCommand<Unit, System.Net.Http.HttpResponseMessage> PublishMeetingToApi { get; set; }

		public MeetingInvitation MeetingInvitation { get; set; }

		public string GetMeetingDetailsDescription(MeetingInvitation meetingInvitation)
		{
			// Uses the full month name, and the escaped colon in hh\:mm formats the TimeSpan as
			// two-digit hours and minutes.
			return $"{meetingInvitation.MeetingDate.Day.Ordinalize()} {meetingInvitation.MeetingDate.ToString("MMMM")} " +
							$"{meetingInvitation.MeetingDate.ToString("yyyy")} at {meetingInvitation.MeetingTime.ToString(@"hh\:mm")}";
		}

		async Task AddEventToUserCalendar()
		{
			try
			{
				var cals = await CrossCalendars.Current
				.GetCalendarsAsync();
				Calendar defaultCal = cals.GetEltadexCalendar();
				var meetingTime = MeetingInvitation.MeetingDate.Add(MeetingInvitation.MeetingTime);
				// Events last one hour and fall back to a fixed title when there is no
				// description; any failure is silently ignored.
				var calEvent = new CalendarEvent
				{
					Start = meetingTime,
					End = meetingTime.AddHours(1),
					Name = (string.IsNullOrEmpty(MeetingInvitation.MeetingDescription)
													? "CON-FLAB Conference" : MeetingInvitation.MeetingDescription)
				};

				await CrossCalendars.Current.AddOrUpdateEventAsync(defaultCal, calEvent);
			}
			catch (Exception)
			{
			}

		}
	}
}
