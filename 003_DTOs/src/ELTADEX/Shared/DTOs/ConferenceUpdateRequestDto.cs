/*
 * Pairs a recording flag with an email address and an admin PIN.
 */
namespace ELTADEX.Shared.DTOs
{
    public class ConferenceUpdateRequestDto
    {
        public bool Record { get; set; }
        public string EmailAddress { get; set; }
        public string AdminPin { get; set; }
    }
}
