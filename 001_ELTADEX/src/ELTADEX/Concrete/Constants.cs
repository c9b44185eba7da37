/*
 * Shared static values: cache keys, dial-in phone numbers, a calendar name and a contact-picker
 * request code.
 */
namespace ELTADEX.Concrete
{
    public class Constants
    {
        /// <summary>
        /// This is a writable public static field, so any code can change the request code at
        /// runtime.
        /// </summary>
        public static int ContactPickerRequestCode = 101;

        public static string UserSettingsKey { get; } = "userSettings";
        public static string ActiveConferenceKey { get; } = "conf";
        public static string MeetingDetailsKey { get; } = "meeting";
        /// <summary>
        /// Unlike the other keys, PinsKey has a public setter and can be reassigned at runtime.
        /// </summary>
        public static string PinsKey { get; set; } = "pins";
        public static string ConferenceMobilePhoneNumber { get; } = "+447700900335";
        public static string CallFromAbroadPhoneNumber { get; } = "+442079460600";
        public static string CallFromLandlinePhoneNumber { get; } = "08081570000";
        public static string EltadexCalendarName { get; } = "CON-FLAB";
        
        public Constants()
        {
        }
    }

}
