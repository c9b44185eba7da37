/*
 * Carries an admin PIN together with a full name and an email address.
 */
namespace ELTADEX.Shared.DTOs
{
    public class UpdateConferenceNameAndEmailRequestDto
    {
        public string AdminPin { get; set; }
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
    }
}
