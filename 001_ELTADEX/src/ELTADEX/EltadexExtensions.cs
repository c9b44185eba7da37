using System.Collections.Generic;
using System.Linq;
using ELTADEX.Concrete;
using Plugin.Calendars.Abstractions;

namespace ELTADEX
{
    /// <summary>
    /// Matches on exact, case-sensitive equality of Name. If several calendars share the name, the
    /// first one wins.
    /// </summary>
    public static class EltadexExtensions
    {
        /// <summary>
        /// The CON-FLAB calendar; KeyNotFoundException when the device has none yet.
        /// </summary>
        public static Calendar GetEltadexCalendar(this IList<Calendar> calendars) =>
            calendars.FirstOrDefault(calendar => calendar.Name == Constants.EltadexCalendarName)
            ?? throw new KeyNotFoundException(Constants.EltadexCalendarName);
    }
}
