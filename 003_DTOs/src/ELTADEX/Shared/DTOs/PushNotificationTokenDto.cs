namespace ELTADEX.Shared.DTOs
{
    /// <summary>
    /// Pairs an email address with a push notification token string.
    /// </summary>
    public class PushNotificationTokenDto
    {
        public string EmailAddress { get; set; }
        public string Token { get; set; }
    }
}
