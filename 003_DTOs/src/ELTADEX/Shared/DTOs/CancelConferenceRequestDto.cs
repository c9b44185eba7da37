/*
 * Carries an admin PIN, host email address and integer invite id together.
 */
namespace ELTADEX.Shared.DTOs
{
  public class CancelConferenceRequestDto
  {
    public string AdminPin { get; set; }
    public string HostEmailAddress { get; set; }
    public int iphone_conf_invites_id { get; set; }
  }
}
