/*
 * Request payload that carries an email address and a list of admin pins.
 */
using System.Collections.Generic;

namespace ELTADEX.Views
{
    public class RefreshStoredPinsRequestDto
    {
        public string EmailAddress { get; set; }
        public List<string> AdminPins { get; set; }
    }
}
