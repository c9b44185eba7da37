namespace ELTADEX.Shared.DTOs
{
    /// <summary>
    /// Pairs an email address with a validation code string.
    /// </summary>
    public class RefreshPinRequestDto
    {
        public string EmailAddress { get; set; }
        public string ValidationCode { get; set; }
    }
}
