/*
 * Carries a description, date, attendee array, admin PIN and host email as one payload.
 */
using System;

namespace ELTADEX.Shared.DTOs
{
    public class MeetingRequestDetailDto
    {
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public MeetingAttendeeDto[] Attendees { get; set; }
        public string AdminPin { get; set; }
        public string HostEmailAddress { get; set; }

        /// <summary>
        /// Nested type, distinct from the top-level MeetingAttendeeDto; it has ContactName where
        /// that type has Name.
        /// </summary>
        public class MeetingAttendeeDto
        {
            public string Destination { get; set; }
            public string ContactName { get; set; }
        }
    }
}
