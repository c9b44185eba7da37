/*
 * Checks the shared app's helpers directly, without the harness: how a contact picks its
 * destination, which attendees get texted, how recording file names are sanitised, minute-level
 * time matching, and finding the CON-FLAB calendar.
 */
using System;
using System.Collections.Generic;
using ELTADEX.Concrete;
using Plugin.Calendars.Abstractions;
using Xunit;

namespace ELTADEX.Tests
{
    /// <summary>The shared app's rules that the jobs rest on.</summary>
    public class RulesTests
    {
        [Fact]
        public void AContactWithOneDestinationIsChosenByItselfAndOneWithSeveralWaitsForTheUser()
        {
            // A single destination is selected automatically.
            Assert.Equal("+447700900111", new ContactBookSelection { PhoneNumbers = new List<string> { "+447700900111" } }.SelectedContactDestination);
            var several = new ContactBookSelection { PhoneNumbers = new List<string> { "+447700900111" }, EmailAddresses = new List<string> { "a@b.com" } };
            // With both a number and an email, nothing is selected and the value stays empty until
            // it is set.
            Assert.Equal("", several.SelectedContactDestination);
            several.SelectedContactDestination = "a@b.com";
            Assert.Equal("a@b.com", several.SelectedContactDestination);
        }

        [Fact]
        public void InvitesTextOnlyThePhoneNumbersAndRecordingsGetPlainFileNames()
        {
            var attendees = new[] { new MeetingAttendee { Destination = "a@b.com" }, new MeetingAttendee { Destination = "+447700900111" } };
            Assert.Equal(new[] { "+447700900111" }, Utils.GetDestinationPhoneNumbersFromAttendees(attendees));
            // The underscore, slashes, spaces and colons are dropped, while the digits and the
            // extension's dot are kept.
            Assert.Equal("1234501122026093000.mp3", "12345_01/12/2026 09:30:00.mp3".SanitiseFileName());
            // Times 59 seconds apart within one minute match, and the next whole minute does not.
            Assert.True(new DateTime(2026, 12, 1, 9, 30, 59).IsCloseMatch(new DateTime(2026, 12, 1, 9, 30, 0)));
            Assert.False(new DateTime(2026, 12, 1, 9, 31, 0).IsCloseMatch(new DateTime(2026, 12, 1, 9, 30, 0)));
        }

        [Fact]
        public void TheConFlabCalendarIsFoundOrReportedMissing()
        {
            var calendars = new List<Calendar> { new Calendar { Name = "Personal" } };
            Assert.Throws<KeyNotFoundException>(() => calendars.GetEltadexCalendar());
            calendars.Add(new Calendar { Name = "CON-FLAB" });
            // Same proves that the list's own calendar object is returned.
            Assert.Same(calendars[1], calendars.GetEltadexCalendar());
        }
    }
}
