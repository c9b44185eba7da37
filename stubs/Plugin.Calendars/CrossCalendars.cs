// Stand-in for Plugin.Calendars (not served here): the phone's calendars and events, kept in
// calendars.json in its data folder, refused without the calendar permission as Android refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Plugin.Calendars.Abstractions;
using Plugin.CurrentActivity;

namespace Plugin.Calendars.Abstractions
{
    /// <summary>
    /// Calendar and CalendarEvent carry only these fields, while the plugin's classes also hold
    /// others, such as a calendar's colour and an event's description and location.
    /// </summary>
    public class Calendar
    {
        public string Name { get; set; }
        public string ExternalID { get; set; }
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string ExternalID { get; set; }
    }

    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();
        Task AddOrUpdateCalendarAsync(Calendar calendar);
        Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end);
        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
        Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent);
    }
}

namespace Plugin.Calendars
{
    public static class CrossCalendars
    {
        public static ICalendars Current { get; } = new CalendarsImplementation();
    }

    class CalendarsImplementation : ICalendars
    {
        static readonly object gate = new object();
        static string FilePath => Path.Combine(Screen.DataFolder, "calendars.json");

        class Stored
        {
            public string Name { get; set; }
            public string ExternalID { get; set; }
            public List<CalendarEvent> Events { get; set; } = new List<CalendarEvent>();
        }

        // runs on the device's calendars as stored (write: then stores what it leaves)
        static T Use<T>(bool write, Func<List<Stored>, T> use)
        {
            var permission = write ? "android.permission.WRITE_CALENDAR" : "android.permission.READ_CALENDAR";
            var activity = CrossCurrentActivity.Current.Activity;
            if (activity == null || activity.CheckSelfPermission(permission) != Android.Content.PM.Permission.Granted)
                throw new UnauthorizedAccessException($"Calendar access requires {permission}");
            lock (gate)
            {
                // Calendars are kept in calendars.json, not in Android's calendar provider as with
                // the plugin; the file is reread and rewritten whole on each call under a lock,
                // and a phone with no file has no calendars.
                var calendars = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<List<Stored>>(File.ReadAllText(FilePath)) : new List<Stored>();
                var result = use(calendars);
                if (write) File.WriteAllText(FilePath, JsonSerializer.Serialize(calendars));
                return result;
            }
        }

        static T Read<T>(Func<List<Stored>, T> query) => Use(false, query);
        static void Write(Action<List<Stored>> change) => Use(true, c => { change(c); return 0; });

        static Stored Find(List<Stored> calendars, Calendar calendar) =>
            calendars.FirstOrDefault(c => c.ExternalID == calendar.ExternalID && calendar.ExternalID != null)
            ?? throw new ArgumentException("Specified calendar does not exist on the device");

        static string Describe(CalendarEvent e) => $"\"{e.Name}\" {e.Start:yyyy-MM-dd HH:mm} - {e.End:yyyy-MM-dd HH:mm}";

        public Task<IList<Calendar>> GetCalendarsAsync() => Task.FromResult<IList<Calendar>>(Read(calendars =>
            calendars.Select(c => new Calendar { Name = c.Name, ExternalID = c.ExternalID }).ToList()));

        public Task AddOrUpdateCalendarAsync(Calendar calendar)
        {
            Write(calendars =>
            {
                if (calendar.ExternalID == null)
                {
                    calendar.ExternalID = Guid.NewGuid().ToString("N");
                    calendars.Add(new Stored { Name = calendar.Name, ExternalID = calendar.ExternalID });
                    // Each change is also printed on the phone's screen, which the plugin does not
                    // do.
                    Screen.Print($"[Calendar] added calendar \"{calendar.Name}\"");
                }
                else
                {
                    Find(calendars, calendar).Name = calendar.Name;
                    Screen.Print($"[Calendar] renamed calendar to \"{calendar.Name}\"");
                }
            });
            return Task.CompletedTask;
        }

        public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end) =>
            Task.FromResult<IList<CalendarEvent>>(Read(calendars =>
                Find(calendars, calendar).Events.Where(e => e.Start < end && e.End > start).OrderBy(e => e.Start).ToList()));

        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            if (calendarEvent.End < calendarEvent.Start) throw new ArgumentException("Event end cannot be before its start");
            Write(calendars =>
            {
                var events = Find(calendars, calendar).Events;
                var stored = new CalendarEvent { Name = calendarEvent.Name, Start = calendarEvent.Start, End = calendarEvent.End };
                if (calendarEvent.ExternalID == null)
                {
                    calendarEvent.ExternalID = stored.ExternalID = Guid.NewGuid().ToString("N");
                    events.Add(stored);
                    Screen.Print($"[Calendar] {calendar.Name}: added event {Describe(stored)}");
                }
                else
                {
                    int at = events.FindIndex(e => e.ExternalID == calendarEvent.ExternalID);
                    if (at < 0) throw new ArgumentException("Specified event does not exist on the device");
                    stored.ExternalID = calendarEvent.ExternalID;
                    events[at] = stored;
                    Screen.Print($"[Calendar] {calendar.Name}: updated event {Describe(stored)}");
                }
            });
            return Task.CompletedTask;
        }

        public Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            bool deleted = false;
            Write(calendars =>
            {
                deleted = Find(calendars, calendar).Events.RemoveAll(e => e.ExternalID == calendarEvent.ExternalID) > 0;
                if (deleted) Screen.Print($"[Calendar] {calendar.Name}: deleted event {Describe(calendarEvent)}");
            });
            return Task.FromResult(deleted);
        }
    }
}
