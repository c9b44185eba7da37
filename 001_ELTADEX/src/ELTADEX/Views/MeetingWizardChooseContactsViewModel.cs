using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ELTADEX.Abstract;
using ELTADEX.Concrete;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using ReactiveUI.XamForms;
using Xamarin.Forms;

namespace ELTADEX.Views
{
	/// <summary>
	/// View model for the step of a meeting wizard where the user picks attendees: destinations
	/// arrive from the contact picker, from a follow-up destination prompt or from typed-in
	/// entries, and the list is mirrored into MeetingInvitation.MeetingAttendees.
	/// </summary>
	public class MeetingWizardChooseContactsViewModel : ReactiveObject
	{
		/// <summary>
		/// Fetched as a new instance in the constructor; its ContactSelectionObservable feeds two
		/// subscriptions, split by whether the selection already carries a destination.
		/// </summary>
		readonly IContactPicker _contactPicker;

		/// <summary>
		/// Becomes true only once the SMS permission is granted at OS level, and it never returns
		/// to false here; each change re-triggers PermissionsUpdatedOrNextButtonTappedStream.
		/// </summary>
		[Reactive]
		public bool HasGrantedRequiredSmsPermissions { get; set; }

		public IObservable<Unit> UserHasRequestedNextWizardStep { get; set; }

		public IObservable<bool> PermissionsUpdatedOrNextButtonTappedStream { get; set; }

		public Interaction<Unit, Unit> NoContactsErrorInteraction { get; } = new Interaction<Unit, Unit>();
		public Interaction<ContactBookSelection, string> RequestSingleContactDestinationInteraction{ get; set; } = new Interaction<ContactBookSelection, string>();
		public Interaction<DestinationType, string> RequestAdhocDestinationInteraction { get; set; } = new Interaction<DestinationType, string>();

		public ReactiveList<MeetingAttendee> ContactDestinations { get; } = new ReactiveList<MeetingAttendee>();

		public Interaction<Unit, Unit> ExplainWhyWeNeedSmsPermissions { get; set; } = new Interaction<Unit, Unit>();

		public MeetingWizardChooseContactsViewModel(IObservable<Unit> userWantsToProgressClickStream)
		{
			UserHasRequestedNextWizardStep = userWantsToProgressClickStream;

			var hasGrantedRequiredSmsPermissionsStream = this.WhenAnyValue(x => x.HasGrantedRequiredSmsPermissions);

			// CombineLatest emits only after both sources have emitted, so nothing comes out
			// before the first next tap. After that, every tap or permission change emits again.
			// The selector ignores its arguments and reads the current state, giving true when SMS
			// is granted or no destination looks like a phone number.
			PermissionsUpdatedOrNextButtonTappedStream = Observable.CombineLatest(UserHasRequestedNextWizardStep,
																hasGrantedRequiredSmsPermissionsStream,
																(nextButtonTap, hasSms) => HasGrantedRequiredSmsPermissions || !HasAtLeastOnePhoneNumberContactDestination());

			// Reacts only when a phone destination exists and the flag is still false. If the OS
			// already grants SMS, the flag is just set; otherwise the explanation is shown before
			// the request. Setting the flag re-emits the combined stream, this time with true.
			PermissionsUpdatedOrNextButtonTappedStream.Where(_ => (!HasGrantedRequiredSmsPermissions && HasAtLeastOnePhoneNumberContactDestination()))
				                                      .Subscribe(async _ =>
				                                      {
				                                      	if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Sms) != PermissionStatus.Granted)
				                                      	{
				                                      		await ExplainWhyWeNeedSmsPermissions.Handle(Unit.Default);
				                                      		var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Sms);

				                                      		// If access is denied or the key is missing, the
				                                      		// flag stays false, so the next tap asks again.
				                                      		if (results.ContainsKey(Permission.Sms) && results[Permission.Sms] == PermissionStatus.Granted)
				                                      		{
				                                      			HasGrantedRequiredSmsPermissions = true;
				                                      		}
				                                      	}
				                                      	else {
				                                      		HasGrantedRequiredSmsPermissions = true;
				                                      	}
				                                      });

			_contactPicker = DependencyService.Get<IContactPicker>(DependencyFetchTarget.NewInstance);

			// A selection without a destination is held in CurrentContactToRequestDestination
			// until the user picks one through AskUserToSelectSingleContactDestination.
			_contactPicker.ContactSelectionObservable.Where((ContactBookSelection selection) => string.IsNullOrEmpty(selection.SelectedContactDestination))
				.Subscribe((ContactBookSelection selection) => { CurrentContactToRequestDestination = selection; });

			// A selection that already has a destination becomes an attendee at once, with its
			// display name.
			_contactPicker.ContactSelectionObservable.Where((ContactBookSelection selection) => selection.SelectedContactDestination.IsNotNullOrEmpty())
				                                     .Subscribe((ContactBookSelection selection) => { 
				                                     	var meetingAttendee = new MeetingAttendee { Name = selection.DisplayName, Destination = selection.SelectedContactDestination};
				                                     	ContactDestinations.Add(meetingAttendee);
				                                     });

			// Each change replaces the invitation's attendee list with a fresh copy, so
			// MeetingInvitation has to be assigned before the list first changes.
			ContactDestinations.Changed.Subscribe(e => { MeetingInvitation.MeetingAttendees = ContactDestinations.ToList(); });

			AskUserToSelectSingleContactDestination = ReactiveCommand.CreateFromObservable((ContactBookSelection contactSelection) => {

				return RequestSingleContactDestinationInteraction.Handle(contactSelection);

			});

			// An empty answer or "Cancel" is dropped and the held contact stays in place.
			// Otherwise the held contact's name is paired with the chosen destination, and the
			// held slot is cleared.
			AskUserToSelectSingleContactDestination.Where((cd) => (cd.IsNotNullOrEmpty()) && cd != "Cancel").Subscribe(contactDestination => {

				var userSelectedContactName = CurrentContactToRequestDestination.DisplayName;
				CurrentContactToRequestDestination = null;

				ContactDestinations.Add(new MeetingAttendee { Destination = contactDestination, Name = userSelectedContactName });

			});

			// Deletion happens by setting ContactDestinationToDelete. Resetting it to null lets
			// the same attendee be chosen again, and the null emission that follows is filtered
			// out.
			this.WhenAnyValue(model => model.ContactDestinationToDelete).Where((contact) => contact != null).Subscribe(contactToDelete => {

				ContactDestinations.Remove(contactToDelete);
				ContactDestinationToDelete = null;
			});

			// Typed-in entries get no Name. An empty result is ignored.
			AddNewEmail = ReactiveCommand.CreateFromObservable(() => RequestAdhocDestinationInteraction.Handle(DestinationType.Email));
			AddNewEmail.Where(newEmail => !string.IsNullOrEmpty(newEmail)).Subscribe(newEmail => ContactDestinations.Add(new MeetingAttendee { Destination = newEmail }));

			AddNewSms = ReactiveCommand.CreateFromObservable(() => RequestAdhocDestinationInteraction.Handle(DestinationType.SMS));
			AddNewSms.Where(newPhone => !string.IsNullOrEmpty(newPhone)).Subscribe(newPhone => ContactDestinations.Add(new MeetingAttendee { Destination = newPhone }));

			// Copies the list once more, so the invitation matches it even if no change event has
			// fired since it was assigned.
			PersistMeetingDetails = ReactiveCommand.CreateFromTask(async () =>
			{
				MeetingInvitation.MeetingAttendees = ContactDestinations.ToList();
				return await Task.FromResult(Unit.Default);
			});

			ReactiveCommand.CreateFromTask(async () =>
			{
				await ExplainWhyWeNeedSmsPermissions.Handle(Unit.Default);
			});

			// Uses the app-wide AppStatus flag as a cache, so the contacts permission is requested
			// only while that flag is false. A result without the Contacts key leaves the flag
			// unchanged, and the picker opens only when the flag is true.
			RequestContact = new Command(async () => {
				var appStatus = (Xamarin.Forms.Application.Current as App).AppStatus;
				if (!appStatus.HasRequiredContactBookPermissions)
				{
					// Ask User to accept permissions    
					var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Contacts);

					if (results.ContainsKey(Permission.Contacts))
					{
						appStatus.HasRequiredContactBookPermissions = results[Permission.Contacts] == PermissionStatus.Granted;
					}
				}

				if (appStatus.HasRequiredContactBookPermissions)
				{
					_contactPicker.ShowPicker();
				}
			});
		}

		bool HasAtLeastOnePhoneNumberContactDestination()
		{
			return ContactDestinations.Any(cd => !cd.Destination.Contains("@"));
		}

		public Command RequestContact { get; set; }

		public ReactiveCommand<Unit, Unit> PersistMeetingDetails { get; set; }
		public ReactiveCommand<Unit, string> AddNewSms { get; set; }
		public ReactiveCommand<Unit, string> AddNewEmail { get; set; }
		public ReactiveCommand<ContactBookSelection, string> AskUserToSelectSingleContactDestination { get; set; }

		[Reactive]
		public ContactBookSelection CurrentContactToRequestDestination { get; set; }

		[Reactive]
		public MeetingAttendee ContactDestinationToDelete { get; set; }

		public ELTADEX.Concrete.MeetingInvitation MeetingInvitation { get; set; }

		/// <summary>
		/// Passed to RequestAdhocDestinationInteraction so that its handler knows which kind of
		/// destination to ask for.
		/// </summary>
		public enum DestinationType
		{
			SMS,
			Email
		}
	}
}
