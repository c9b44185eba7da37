/*
 * Drives the Calls tab end to end through the Phone harness. A shared wizard script schedules
 * "Standup", and the tests then check the scheduled and recordings lists, the cancel and
 * reschedule flows, and recording download, play and delete. Each test starts with a fresh server
 * and data folder, and later runs on the same Phone boot from the folder the earlier runs left
 * behind. Assertions read both the device's printed screens and the server's log. Stopping the
 * server partway through checks that an unreachable server leaves the tab listed with no FATAL
 * output.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace ELTADEX.Tests
{
    /// <summary>The Calls tab.</summary>
    public class CallsTests
    {
        /// <summary>
        /// Two days ahead at 10:00 keeps the meeting in the future, and it matches the 10:00
        /// time-picker command and the times expected in the list rows.
        /// </summary>
        static readonly DateTime When = DateTime.Today.AddDays(2).AddHours(10);

        /// <summary>Schedules "Standup" with an SMS and an email attendee through the wizard, then opens Calls.</summary>
        static readonly string[] Schedule =
        {
            "tap Schedule Conference", "wait Choose Date", $"date MeetingDatePicker {When:yyyy-MM-dd}", "time MeetingTimePicker 10:00",
            "type MeetingDescriptionEntry Standup", "tap Next", "wait Add Conferences", "answer OK", "wait Allow", "answer allow",
            "wait Invite People", "tap Add SMS", "wait Phone Number", "answer +447700900333", "wait 333", "tap Add Email", "wait Email Address",
            "answer zed@example.com", "wait zed@", "tap Next", "wait SMS Permissions", "answer OK", "wait Allow", "answer allow",
            "wait Conference Summary", "tap Send Invites", "wait [SMS app]", "back", "wait Success!", "answer OK", "wait Conference Created",
            "tab Calls", "wait (Standup)",
        };

        /// <summary>
        /// Slices from the last "==== screen" marker, so an assertion sees only the final screen
        /// dump and can't be satisfied by an earlier screen.
        /// </summary>
        static string Last(string screen) => screen.Substring(screen.LastIndexOf("==== screen", StringComparison.Ordinal));

        [Fact]
        public void CallsListsScheduledConferencesAndRecordingsOrThePlaceholders()
        {
            using var phone = new Phone();
            // With no meetings and no recordings, each section shows a placeholder row, and "wait
            // no Recordings" holds the run until the second placeholder is printed.
            var screen = phone.Run(phone.SignUp(), "tab Calls", "wait no Recordings");
            Assert.Contains("-- Scheduled Conferences --\n  1. No scheduled Conference Calls  You can arrange a Conference Call from the Home Tab", screen);
            Assert.Contains("-- Recordings --\n  2. You have no Recordings.  Conference recordings will be made available here", screen);

            // A file named by admin PIN and a yyyyMMddHHmm stamp becomes a server recording:
            // 202611050930 is expected below as "05 November 2026 09:30".
            File.WriteAllBytes(Path.Combine(phone.RecordingsDir, $"{phone.Rooms[0].Admin}_202611050930.mp3"), new byte[1234]);
            // This is a second boot, so Home waits for the stored rooms' refresh before the wizard
            // schedules Standup.
            screen = phone.Run(phone.Home, Schedule);
            // List rows show the room's user PIN, not the admin PIN the recording file is named
            // by.
            var pin = phone.Rooms[0].User;
            Assert.Contains($"-- Scheduled Conferences --\n  1. {pin} (Standup)  {When:dd MMMM yyyy} 10:00", Last(screen));
            Assert.Contains($"-- Recordings --\n  2. {pin}  05 November 2026 09:30", Last(screen));

            // another conference of the room at the same minute is listed too
            phone.Post("/Conferences/CreateMeeting", new { description = "Retro", date = When, adminPin = phone.Rooms[0].Admin, attendees = new object[0] });
            // A fresh Home refresh is needed before the tab shows a meeting that another client
            // created.
            screen = phone.Run(phone.Home, "tab Calls", "wait (Retro)");
            Assert.Contains($"{pin} (Retro)  {When:dd MMMM yyyy} 10:00", Last(screen));
            Assert.Contains($"{pin} (Standup)  {When:dd MMMM yyyy} 10:00", Last(screen));

            // After the kill, the run starts with "wait Record Conferences" rather than Home,
            // because Home waits for a REFRESH log line that a dead server never writes.
            phone.StopServer();
            // The one-second pause gives the failing request time to settle before the final
            // screen is taken.
            screen = phone.Run("wait Record Conferences", "tab Calls", Phone.Pause(1));
            Assert.DoesNotContain("FATAL", screen);
            Assert.Contains("-- Scheduled Conferences --", Last(screen));
        }

        [Fact]
        public void CancelTextsTheAttendeesCancelsOnTheServerAndRemovesTheCalendarEntry()
        {
            using var phone = new Phone();
            // The first selection answers Leave Unchanged, and only the second one cancels.
            var screen = phone.Run(phone.SignUp(), Schedule, "select ConferenceListView Standup", "wait Scheduled Conference",
                "answer Leave Unchanged", Phone.Pause(0.5), "select ConferenceListView Standup", "wait Scheduled Conference", "answer Cancel Conference",
                "wait has been cancelled", "back", "wait No scheduled Conference Calls");
            // Exactly one cancel in the log proves that the Leave Unchanged pass sent nothing.
            Assert.Single(Regex.Matches(phone.Log, "MEETING \\d+ cancelled"));
            Assert.Contains($"[SMS app] to +447700900333: The Conference call arranged by Jane Doe at 10:00 on the {When.Day}", screen);
            Assert.Contains($"MEETING 1 cancelled for admin PIN {phone.Rooms[0].Admin}", phone.Log);
            Assert.Contains("EMAIL to zed@example.com: cancelled 'Standup'", phone.Log);
            // The calendar deletion names the meeting's description, date and time.
            Assert.Contains($"[Calendar] CON-FLAB: deleted event \"Standup\" {When:yyyy-MM-dd} 10:00", screen);
            Assert.DoesNotContain("(Standup)", Last(screen));

            // a cancel that can't reach the server leaves the conference listed
            phone.Post("/Conferences/CreateMeeting", new { description = "Retro", date = When, adminPin = phone.Rooms[0].Admin,
                attendees = new[] { new { contactName = "Ann", destination = "+447700900111" } } });
            // The Func runs only once the device has printed a screen for every earlier command.
            // The server therefore dies after Retro is listed and before it is selected, so Ann's
            // SMS-bound cancel can't reach it.
            screen = phone.Run(phone.Home, "tab Calls", "wait (Retro)", new Func<string>(() => { phone.StopServer(); return "select ConferenceListView Retro"; }),
                "wait Scheduled Conference", "answer Cancel Conference", "wait has been cancelled", "back", Phone.Pause(1));
            Assert.DoesNotContain("FATAL", screen);
            // The failed cancel leaves Retro listed.
            Assert.Contains("(Retro)", Last(screen));
        }

        [Fact]
        public void RescheduleTextsMovesTheMeetingAndTheCalendarEntry()
        {
            using var phone = new Phone { TimeZone = Phone.LateEvening };
            var moved = When.AddDays(5);
            var screen = phone.Run(phone.SignUp(), Schedule, "select ConferenceListView Standup", "wait Scheduled Conference",
                "answer Reschedule Conference", "wait Reschedule your conference", $"date MeetingDatePicker {moved:yyyy-MM-dd}",
                "time MeetingTimePicker 14:15", "tap Send Updated Invites", "wait has been rescheduled", "back", "wait Conference Rescheduled",
                "answer OK", $"wait {moved:dd MMMM yyyy} 14:15");
            // Cutting the output at the date command makes Last see the reschedule page as first
            // shown, before the picker was changed.
            Assert.Contains($"MeetingDatePicker = {phone.Now.AddHours(2):yyyy-MM-dd}", Last(screen.Substring(0, screen.IndexOf("> date MeetingDatePicker " + moved.ToString("yyyy-MM-dd")))));
            Assert.Contains($"has been rescheduled for 14:15 on the {moved.Day}", screen);
            // The reschedule text repeats the dial-in number and the room's user PIN.
            Assert.Contains($"To access this conference dial +447700900335 and use PIN code {phone.Rooms[0].User}.", screen);
            Assert.Contains($"MEETING 1 moved to {moved:yyyy-MM-dd} 14:15", phone.Log);
            Assert.Contains($"[Calendar] CON-FLAB: updated event \"Standup\" {moved:yyyy-MM-dd} 14:15", screen);
            Assert.Contains($"1. {phone.Rooms[0].User} (Standup)  {moved:dd MMMM yyyy} 14:15", Last(screen));
        }

        [Fact]
        public void ARecordingIsDownloadedAndPlayedOrDeleted()
        {
            using var phone = new Phone();
            phone.Run(phone.SignUp());
            var recording = Path.Combine(phone.RecordingsDir, $"{phone.Rooms[0].Admin}_202611050930.mp3");
            File.WriteAllBytes(recording, new byte[4321]);
            // A plain file at the path of the app's Recordings folder makes saving the first
            // download fail.
            var blocker = Path.Combine(phone.DataDir, "files", "Recordings");
            File.WriteAllText(blocker, "a file where the Recordings folder goes: saving the download fails");
            // After the failed attempt and its pause, the Func deletes the blocking file only once
            // the device is idle, so the second Download and Play succeeds.
            var screen = phone.Run(phone.Home, "tab Calls", "wait 05 November", "select ConferenceListView 05 November",
                "wait Conference Recording", "answer Download and Play", Phone.Pause(1),
                new Func<string>(() => { File.Delete(blocker); return "select ConferenceListView 05 November"; }),
                "wait Conference Recording", "answer Download and Play", "wait [Audio player]", "back",
                "menu ConferenceListView 05 November Delete", "wait no Recordings");
            Assert.DoesNotContain("FATAL", screen);
            // The played copy is a digits-named file under files/Recordings, and it has the same
            // 4321 bytes as the server's file.
            Assert.Matches(@"\[Audio player\] playing .*/files/Recordings/\d+\.mp3 \(4321 bytes\)", screen);
            Assert.Contains("RECORDING DELETED", phone.Log);
            // Deleting from the context menu removes the file on the server as well.
            Assert.False(File.Exists(recording));
            Assert.DoesNotContain("05 November", Last(screen));
        }
    }
}
