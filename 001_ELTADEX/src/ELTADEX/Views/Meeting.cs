/*
 * One meeting row: its scheduled or recording date, its PINs, attendees and description.
 */
using System;
using System.Collections.Generic;
using ELTADEX.Concrete;

namespace ELTADEX.Views
{
    public class Meeting
    {
        public string ParticipantPin { get; set; }
        public DateTime? ScheduledDate { get; set; }
        public DateTime? RecordingDate { get; set; }
        public string AdminPin { get; set; }
        public List<MeetingAttendee> Attendees { get; set; }
        public string RecordPath { get; set; }
        public string DisplayDate { get; set; }
        public int? iphone_conf_invites_id { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Example: pin "123456" with description "Weekly" gives "123456 (Weekly)", and an empty
        /// description gives just "123456".
        /// </summary>
        public string PinAndDescription => 
            ParticipantPin + (Description.IsNullOrEmpty() ? string.Empty : " (" + Description + ")");
    }
}
