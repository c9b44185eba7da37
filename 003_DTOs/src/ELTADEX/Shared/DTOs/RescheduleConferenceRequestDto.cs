using System;
namespace ELTADEX.Shared.DTOs
{
  /// <summary>
  /// Holds a new date, admin PIN, integer invite id and host email address as one payload.
  /// </summary>
  public class RescheduleConferenceRequestDto
  {
    public DateTime NewDate { get; set; }
    public string AdminPin { get; set; }
    public int iphone_conf_invites_id { get; set; }
    public string HostEmailAddress { get; set; }
  }
}
