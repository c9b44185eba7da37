/*
 * Holds the user's profile and prompt flags as plain settable properties with no validation. Unset
 * strings stay null and unset flags stay false.
 */
using System.Diagnostics.CodeAnalysis;

namespace ELTADEX.Concrete
{
    public class UserSettings
    {
        public string FullName
        {
            get;
            set;
        }
        public string EmailAddress { get; set; }
        public bool HasSeenAdditionalPinMessage { get; set; }
        public string AuthenticatedPinCode { get;  set; }
        public string PrescreeningMobileNumber { get; set; }
        public bool HasRequestedGrantedCalendarPermission { get; set; }
    }
}
