/*
 * Holds an email, an admin PIN and a record date as one payload.
 */
using System;
namespace ELTADEX.Shared.DTOs
{
  public class DownloadConferenceRequestDto
  {
    public string Email { get; set; }
    public string AdminPin { get; set; }
    public DateTime RecordDate { get; set; }
  }
}
