/*
 * One invitee: a name and a destination such as an email address or phone number.
 */
namespace ELTADEX.Concrete
{
    public class MeetingAttendee
    {
        public string Destination { get; set; }
        public string Name { get; set; }
    }
}
