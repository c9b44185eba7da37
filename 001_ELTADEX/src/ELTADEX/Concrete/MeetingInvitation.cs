/*
 * Meeting details collected for sending invitations. Only InvitesSent raises change notifications;
 * the other properties are plain and notify no one.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace ELTADEX.Concrete
{
    public class MeetingInvitation : ReactiveObject
    {

        public string MeetingDescription { get; set; }
        public DateTime MeetingDate { get; set; }
        public TimeSpan MeetingTime { get; set; }
        public List<MeetingAttendee> MeetingAttendees { get; set; }
        [Reactive]
        public bool InvitesSent { get; set; }
        public string SelectedConferenceRoomNumber { get; set; }
    }
}
