/*
 * Carries a list of admin PINs, which stays null unless a caller assigns one.
 */
using System.Collections.Generic;
namespace ELTADEX.Shared.DTOs
{
    public class GetMeetingDetailsRequestDto
    {
        public List<string> AdminPins { get; set; }
    }
}
