/*
 * Walks through the scheduling wizard: the date page's defaults and room switch, the calendar
 * prompt that is asked only once, inviting people from the contact book or by hand, and sending
 * invites by SMS and email with a stored record and a calendar event. Runs on one Phone share its
 * data folder, so an answer given in one run carries into the next. The last test repeats the send
 * against a server that refuses and then against one that is stopped.
 */
using System;
using System.IO;
using Xunit;

namespace ELTADEX.Tests
{
    /// <summary>Scheduling a conference with the wizard.</summary>
    public class WizardTests
    {
        /// <summary>
        /// Each line is a name followed by destinations. Ann has a number and an email, so the
        /// wizard asks which to use, while Bob's single number is taken directly.
        /// </summary>
        static readonly string[] Contacts = { "Ann Smith; +447700900111; ann@example.com", "Bob Jones; +447700900222" };

        static string Last(string screen) => screen.Substring(screen.LastIndexOf("==== screen", StringComparison.Ordinal));

        [Fact]
        public void DateAndTimePageAsksForTheCalendarOnceThenInvitesPeople()
        {
            // The late-evening clock makes two hours ahead fall on tomorrow, so the date picker's
            // default proves the rollover.
            using var phone = new Phone(Contacts) { TimeZone = Phone.LateEvening };
            var screen = phone.Run(phone.SignUp(), "tap Schedule Conference", "wait Choose Date");
            Assert.Contains($"MeetingDatePicker = {phone.Now.AddHours(2):yyyy-MM-dd}", screen);
            // Only the hour of the default time is checked.
            Assert.Matches($"MeetingTimePicker = {phone.Now.AddHours(2):HH}:", screen);
            // With a single room, the date page offers no room switch.
            Assert.DoesNotContain("Switch Conference Room", Last(screen));

            // After a second room is generated, the switch appears, and going back from Select
            // Room keeps the second room. The calendar prompt is answered here for the first time.
            screen = phone.Run(phone.Home, "tap Generate NEW Room?", "wait [>]", "tap Schedule Conference", "wait Choose Date",
                "tap Switch Conference Room", "wait Select Room", "back", "tap Next", "wait Add Conferences to Calendar?", "answer OK",
                "wait Allow ELTADEX to access calendar?", "answer allow", "wait Invite People");
            Assert.Contains($"Your Selected Conference Room is {phone.Rooms[1].User}", screen);
            Assert.Contains("== < Select Room ==", screen);

            // On a third run, the calendar question is not repeated.
            screen = phone.Run(phone.Home, "tap Schedule Conference", "wait Choose Date", "tap Next", "wait Invite People");
            Assert.DoesNotContain("Add Conferences to Calendar?", screen);
        }

        [Fact]
        public void InvitePeopleFromTheContactBookAndByHand()
        {
            using var phone = new Phone(Contacts);
            // The calendar is denied, and Next with no attendees raises No Contacts. Bob is added
            // directly, Ann by choosing her email, and then an email and an SMS are added by hand
            // before Delete.
            var screen = phone.Run(phone.SignUp(), "tap Schedule Conference", "wait Choose Date", "tap Next", "wait Add Conferences",
                "answer OK", "wait Allow", "answer deny", "wait Invite People", "tap Next", "wait No Contacts", "answer OK",
                "tap Select Contact", "wait Allow ELTADEX to access contacts?", "answer allow", "wait pick a contact", "answer Bob Jones",
                "wait Bob Jones", "tap Select Contact", "wait pick a contact", "answer Ann Smith", "wait How would you like to contact Ann Smith?",
                "answer ann@example.com", "wait ann@", "tap Add Email", "wait Email Address", "answer zed@example.com", "wait zed@",
                "tap Add SMS", "wait Phone Number", "answer +447700900333", "wait 333", "tap Delete", Phone.Pause(0.5),
                "tap Next", "wait SMS Permissions", "answer OK", "wait Allow ELTADEX to access SMS?", "answer allow", "wait Conference Summary");
            Assert.Contains("ContactName: Bob Jones  ContactDestinationLabel: +447700900222", screen);
            // Ann's number still appears on screen, though her email is the destination chosen.
            Assert.Contains("[+447700900111]", screen);
            var summary = Last(screen);
            Assert.Contains("ContactName: Ann Smith  ContactDestinationLabel: ann@example.com", summary);
            Assert.Contains("ContactName: New Attendee  ContactDestinationLabel: zed@example.com", summary);
            Assert.Contains("ContactName: New Attendee  ContactDestinationLabel: +447700900333", summary);
            // Bob, added first, is missing from the summary after Delete.
            Assert.DoesNotContain("Bob Jones", summary);
        }

        [Fact]
        public void SendInvitesTextsEmailsStoresAndAddsTheCalendarEvent()
        {
            using var phone = new Phone(Contacts);
            // Only the date comes from here; the time is set to 09:45 by command.
            var when = DateTime.Today.AddDays(3);
            var screen = phone.Run(phone.SignUp(), "tap Schedule Conference", "wait Choose Date", $"date MeetingDatePicker {when:yyyy-MM-dd}",
                "time MeetingTimePicker 09:45", "tap Next", "wait Add Conferences", "answer OK", "wait Allow", "answer allow", "wait Invite People",
                "tap Add SMS", "wait Phone Number", "answer +447700900333", "wait 333", "tap Add Email", "wait Email Address",
                "answer zed@example.com", "wait zed@", "tap Next", "wait SMS Permissions", "answer OK", "wait Allow", "answer allow",
                "wait Conference Summary", "tap Send Invites", "wait [SMS app]", "back", "wait Success!", "answer OK", "wait Conference Created",
                "tap Go Back to Home", "wait Record Conferences");
            // With no description typed, the meeting is shown as "No Name", and its calendar event
            // falls back to the title "CON-FLAB Conference".
            Assert.Contains("ConferenceNameLabel: No Name", screen);
            var pin = phone.Rooms[0].User;
            Assert.Contains($"[SMS app] to +447700900333: Hi, you have been invited to a Conference call by Jane Doe to be held on {when.Day}", screen);
            Assert.Contains($"at 09:45. At the scheduled time please join by calling +447700900335 and using the PIN code {pin}", screen);
            Assert.Matches($"EMAIL to zed@example.com: invited to .* on {when:yyyy-MM-dd} 09:45 PIN {pin}", phone.Log);
            Assert.Contains($"[Calendar] CON-FLAB: added event \"CON-FLAB Conference\" {when:yyyy-MM-dd} 09:45", screen);
            Assert.Contains("ContactName: New Attendee  ContactDestinationLabel: zed@example.com", screen.Substring(screen.IndexOf("Conference Created")));
            // The meeting is stored in useraccount.json with the room's participant PIN.
            Assert.Matches($"\"ParticipantPin\": \"{pin}\"", File.ReadAllText(Path.Combine(phone.DataDir, "useraccount.json")));
            Assert.Contains("== Your Room ==", Last(screen));

            // a server that refuses the meeting, then one that can't be reached: no success, no calendar entry, no crash
            using var otherServer = new Phone(Contacts);
            // The copied files carry over the account, the rooms and the calendar answer, which
            // the new server has never seen.
            foreach (var file in Directory.GetFiles(phone.DataDir)) File.Copy(file, Path.Combine(otherServer.DataDir, Path.GetFileName(file)), true);
            // This walk skips the calendar prompt that the copied data already answered and adds
            // only an email attendee.
            string[] invite = { "tap Schedule Conference", "wait Choose Date", "tap Next", "wait Invite People", "tap Add Email",
                "wait Email Address", "answer zed@example.com", "wait zed@", "tap Next", "wait Conference Summary", "tap Send Invites" };
            // The run waits for the server's refusal, then pauses so the app can react.
            screen = otherServer.Run(otherServer.Home, invite, otherServer.AfterLog("REFUSED CreateMeeting"), Phone.Pause(1));
            Assert.DoesNotContain("Success!", screen);
            Assert.DoesNotContain("added event", screen);
            // The progress page is gone after the refusal.
            Assert.DoesNotContain("Completing Invites", Last(screen));
            otherServer.StopServer();
            // After the server is stopped, the wizard stays on Conference Summary instead of
            // moving on.
            screen = otherServer.Run("wait Record Conferences", invite, Phone.Pause(1));
            Assert.DoesNotContain("FATAL", screen);
            Assert.Contains("Conference Summary", Last(screen));
        }
    }
}
