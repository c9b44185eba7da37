/*
 * Builds the wizard's final confirmation page from a MeetingInvitation. The constructor writes a
 * summary sentence, adds one contact control per attendee, and wires the BackHome button to push a
 * PinDetailView. When the page appears, every page below it is removed from the navigation stack,
 * leaving this page as the root.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ELTADEX.Concrete;
using ELTADEX.Shared.DTOs;
using Humanizer;
using Plugin.DeviceInfo;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCLStorage;

namespace ELTADEX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MeetingWizardInviteConfirmationFinishedView : ContentPage
	{
		public MeetingWizardInviteConfirmationFinishedView(MeetingInvitation meetingInvitation)
		{
			InitializeComponent();
			var conferenceDate = meetingInvitation.MeetingDate.Add(meetingInvitation.MeetingTime);
			// For a 5 March date with 14:30 time this yields "5th of March" and "14:30".
			var day = string.Concat(conferenceDate.Day.Ordinalize()," of ",conferenceDate.ToString("MMMM"));
			var time = conferenceDate.ToString("HH:mm");
			// The "called '...'" fragment is only included when a description is present.
			var description = Utils.IsNotNullOrEmpty(meetingInvitation.MeetingDescription) ? "called '" + meetingInvitation.MeetingDescription + "' " : string.Empty;
			var msgToConfirm = $"You have successfully arranged a Conference {description}scheduled for the {day} at {time}. All the below participants have received your Conference invitation";

			ConferenceDescriptionLabel.Text = msgToConfirm;
			for(var i=0;i<meetingInvitation.MeetingAttendees.Count;i++)
			{
				var meetingAttendee = meetingInvitation.MeetingAttendees[i];
				var customerContactControl = new Controls.CustomerContactControl(true);
				customerContactControl.SetContactDestinationText(meetingAttendee);

				CustomerContacts.Children.Add(customerContactControl);
			}

			Observable.FromEventPattern(h => BackHome.Clicked += h, h => BackHome.Clicked -= h)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
				{
					var nav = Navigation;
					var pinDetailView = await Task.Run(() => new PinDetailView());
					await nav.PushAsync(pinDetailView);
				});

			// On iPad models the summary label is hidden.
			if (CrossDeviceInfo.Current.Model.ToLower() == "ipad")
			{
				ConferenceDescriptionLabel.IsVisible = false;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			var nav = Navigation;

			// Taking all but the last entry skips this page at the top of the stack, so [A, B,
			// this] removes A and B.
			var pages = nav.NavigationStack.Take(nav.NavigationStack.Count - 1).ToList();
			for (var j = 0; j <= pages.Count() - 1; j++)
			{
				var page = pages[j];
				nav.RemovePage(page);
			}
		}
	}
}
