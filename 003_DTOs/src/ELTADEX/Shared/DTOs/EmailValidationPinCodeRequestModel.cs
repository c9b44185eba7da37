/*
 * Holds a full name and an email address as one payload.
 */
namespace ELTADEX.Shared.DTOs
{
    public class EmailValidationPinCodeRequestModel
    {
        public string FullName { get; set; }
        public string Email { get; set; }
    }
}
