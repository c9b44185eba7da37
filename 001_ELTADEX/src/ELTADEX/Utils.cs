/*
 * Static helpers and extension methods that keep no state: null-safe sequence and string checks,
 * splitting names on spaces, picking phone destinations from attendees, local-clock day tests,
 * file-name stripping and a progress-dialog shortcut. The day tests read DateTime.Now on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Akavache;
using ELTADEX.Concrete;

namespace ELTADEX
{
    public static class Utils
    {
        public static bool IsAny<T>(this IEnumerable<T> data)
        {
            // A null sequence makes the null-conditional yield null, which == true turns into
            // false, so null and empty both give false.
            return data?.Any() == true;
        }

        /// <summary>
        /// Reads the stored UserSettings from Akavache's user-account cache under the shared key;
        /// the value arrives through the observable.
        /// </summary>
        public static IObservable<UserSettings> GetUserSettings() =>
            BlobCache.UserAccount.GetObject<UserSettings>(Constants.UserSettingsKey);

        public static string GetFirstNameFromFullName(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return string.Empty;

            return fullName.Split(' ')[0];
        }

        public static string GetLastNameFromFullName(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return string.Empty;

            var split = fullName.Split(' ');

            // Only the second space-separated token is returned: "Mary Ann Smith" gives "Ann", and
            // a one-word name gives an empty string.
            if (split.Length > 1)
                return split[1];

            return string.Empty;
        }

        /// <summary>
        /// A destination without "@" is taken as a phone number, so email destinations are dropped.
        /// </summary>
        public static string[] GetDestinationPhoneNumbersFromAttendees(IEnumerable<MeetingAttendee> attendees) =>
            attendees.Where(attendee => !attendee.Destination.Contains("@")).Select(attendee => attendee.Destination).ToArray();

        public static bool IsNotNullOrEmpty(this string stringToCheck) =>
            !string.IsNullOrEmpty(stringToCheck);

        public static bool IsNullOrEmpty(this string stringToCheck) =>
            string.IsNullOrEmpty(stringToCheck);

        public static bool IsToday(this DateTime date)
        {
            var today = DateTime.Now;
            return today.Year == date.Year && today.DayOfYear == date.DayOfYear;
        }

        public static bool IsTomorrow(this DateTime date)
        {
            var tomorrow = DateTime.Now.AddDays(1);

            // Year is checked because DayOfYear repeats yearly; on 31 December tomorrow is 1
            // January of the next year.
            if (tomorrow.Year == date.Year)
                return tomorrow.DayOfYear == date.DayOfYear;

            return false;
        }

        public static bool IsYesterday(this DateTime date)
        {
            var yesterday = DateTime.Now.AddDays(-1);

            if (yesterday.Year == date.Year)
                return yesterday.DayOfYear == date.DayOfYear;

            return false;
        }

        /// <summary>
        /// Characters are removed, not replaced: "10/05 12:30_a" becomes "10051230a".
        /// </summary>
        public static string SanitiseFileName(this string fileName) => fileName
            .Replace("_", "")
            .Replace("/", "")
            .Replace(" ", "")
            .Replace(":", "");

        /// <summary>
        /// Should be used instead of .Equals(). This method will only look at the year, month, day, hour and minute
        /// to determine if the dates are close matches.
        /// </summary>
        /// <param name="thisDateTime">The date to compare</param>
        /// <param name="dateTimeToCompare">The date to compare to</param>
        public static bool IsCloseMatch(this DateTime thisDateTime, DateTime dateTimeToCompare) =>
            thisDateTime.Year == dateTimeToCompare.Year &&
            thisDateTime.Month == dateTimeToCompare.Month &&
            thisDateTime.DayOfYear == dateTimeToCompare.DayOfYear &&
            thisDateTime.Hour == dateTimeToCompare.Hour &&
            thisDateTime.Minute == dateTimeToCompare.Minute;

        public static IProgressDialog ShowWithTitle(this IProgressDialog dialog, string title)
        {
            // The title is set before Show so the dialog appears with it, and the dialog is
            // returned for chaining.
            dialog.Title = title;
            dialog.Show();
            return dialog;
        }
    }
}
