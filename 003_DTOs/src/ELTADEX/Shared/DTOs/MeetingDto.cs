/*
 * Describes one meeting: PINs, dates, attendee list, record path, description and an optional
 * invite id.
 */
using System;
using System.Collections.Generic;
namespace ELTADEX.Shared.DTOs
{
    public class MeetingDto
    {
        public string AdminPin { get; set; } 
        /// <summary>
        /// Nullable, so a missing date stays null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? RecordDate { get; set; }
        public DateTime? ScheduledDate { get; set; }
        public List<MeetingAttendeeDto> Attendees { get; set; }
        public string RecordPath { get; set; }
        public string ParticipantPin { get; set; }
        /// <summary>
        /// Nullable, unlike the non-nullable id in the cancel and reschedule payloads.
        /// </summary>
        public int? iphone_conf_invites_id { get; set; }
        public string Description { get; set; }
    }
}
