/*
 * Body of a new-conference request, filled by CreateConferencePin.
 */
namespace ELTADEX.Shared.DTOs
{
    public class ConferenceCreationRequestDto
    {
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
    }
}
