namespace ELTADEX.Shared.DTOs
{
  /// <summary>
  /// Holds a mobile number, an admin PIN and an email address together.
  /// </summary>
  public class PrescreenRequestDto
  {
    public string MobileNumber { get; set; }
    public string AdminPin { get; set; }
    public string EmailAddress { get; set; }
  }
}
