/*
 * A row that shows one attendee's name and destination, with a delete button. Clicks on the button
 * are exposed as a stream of the attendee last passed to SetContactDestinationText.
 */
using System;
using System.Reactive.Linq;
using ELTADEX.Concrete;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace ELTADEX.Views.Controls
{
    public partial class CustomerContactControl : StackLayout
    {
        private MeetingAttendee _meetingAttendee;
        public int RowHeight => 100;

        public CustomerContactControl (bool isReadOnly = false)
		{
			InitializeComponent ();

            // On iOS only, a read-only row is shrunk to a height of 20.
            if (CrossDeviceInfo.Current.Platform.ToString().ToLower() == "ios")
			{
                if (isReadOnly)
				{
                    CustomerContactRowWrapper.HeightRequest = 20;
				}
			}
			
            // The attendee is read when the click happens, not when the stream is built, so the
            // stream emits null if SetContactDestinationText was never called. Each subscription
            // attaches its own Clicked handler and removes it on dispose.
            DeleteContactRequestObservable = Observable
                .FromEventPattern(h => DeleteContact.Clicked += h,
                                  h => DeleteContact.Clicked -= h)
                .Select(_ => _meetingAttendee);

            DeleteContact.IsVisible = !isReadOnly;

        }

        public System.IObservable<MeetingAttendee> DeleteContactRequestObservable { get; set; }

        public void SetContactDestinationText(MeetingAttendee meetingAttendee)
        {
            _meetingAttendee = meetingAttendee;
            // A null or empty name is shown as "New Attendee".
            ContactName.Text = string.IsNullOrEmpty(meetingAttendee.Name) ? "New Attendee" : meetingAttendee.Name;
            ContactDestinationLabel.Text = meetingAttendee.Destination;
        }
	}
}
