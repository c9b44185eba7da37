/*
 * Pairs an email address with a validation PIN string as one payload.
 */
namespace ELTADEX.Shared.DTOs
{
    public class IsValidConferenceLinkCodeRequestDto
    {
        public string EmailAddress { get; set; }
        public string ValidationPin { get; set; }
    }
}
