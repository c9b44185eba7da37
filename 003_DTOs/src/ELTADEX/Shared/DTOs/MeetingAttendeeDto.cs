/*
 * Holds an attendee name and a destination string, used inside meeting lists.
 */
namespace ELTADEX.Shared.DTOs
{
    public class MeetingAttendeeDto
    {
        public string Name { get; set; }
        public string Destination { get; set; }
    }
}
