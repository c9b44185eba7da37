// Stand-in for the ELTADEX conference server (not served here): every route of IEltadexApi, state kept in memory,
// the emails it would send written to standard output, recordings served from the folder the "Recordings" setting names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ELTADEX.Shared.DTOs;
using ELTADEX.Views;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5000");
var recordings = Path.GetFullPath(builder.Configuration["Recordings"] ?? "recordings");
Directory.CreateDirectory(recordings);
Console.WriteLine($"RECORDINGS folder {recordings}");

var app = builder.Build();
var s = new State();
var api = app.MapGroup("/Conferences").AddEndpointFilter(async (ctx, next) =>
    ctx.Arguments.Any(a => a == null) ? Refuse(400, $"{ctx.HttpContext.Request.Path}: no request body") : await next(ctx));

api.MapPost("/New", (ConferenceCreationRequestDto d) => s.Run(() =>
{
    if (Blank(d.FullName) || Blank(d.EmailAddress)) return Refuse(400, "New: name and email are required");
    var c = new Conference { Id = s.Conferences.Count + 1, Name = d.FullName.Trim(), Email = d.EmailAddress.Trim(),
        AdminPin = s.NewPin(8), UserPin = s.NewPin(6), ReadOnlyPin = s.NewPin(6), Created = Minute(DateTime.Now) };
    s.Conferences[c.AdminPin] = c;
    Log($"NEW CONFERENCE {c.Id} for {c.Name} <{c.Email}>: admin PIN {c.AdminPin}, user PIN {c.UserPin}, read-only PIN {c.ReadOnlyPin}");
    return Results.Ok(new ConferenceCreationDto { ConferenceId = c.Id, AdminPin = c.AdminPin, UserPin = c.UserPin,
        ReadOnlyPin = c.ReadOnlyPin, DaysValid = c.DaysValid, Record = c.Record });
}));

api.MapPost("/UpdateCustomer", (UpdateConferenceNameAndEmailRequestDto d) => s.Run(() =>
{
    if (!s.Conferences.TryGetValue(d.AdminPin ?? "", out var c)) return Refuse(404, $"UpdateCustomer: unknown admin PIN {d.AdminPin}");
    if (Blank(d.FullName) || Blank(d.EmailAddress)) return Refuse(400, "UpdateCustomer: name and email are required");
    (c.Name, c.Email) = (d.FullName.Trim(), d.EmailAddress.Trim());
    Log($"CUSTOMER for admin PIN {c.AdminPin}: {c.Name} <{c.Email}>");
    return Results.Ok();
}));

api.MapPost("/UpdateConferenceRecordingEnabled", (ConferenceUpdateRequestDto d) => s.Run(() =>
{
    if (!s.Conferences.TryGetValue(d.AdminPin ?? "", out var c)) return Refuse(404, $"UpdateConferenceRecordingEnabled: unknown admin PIN {d.AdminPin}");
    c.Record = d.Record;
    Log($"RECORDING {(c.Record ? "on" : "off")} for admin PIN {c.AdminPin}");
    return Results.Ok();
}));

api.MapPost("/Prescreen", (PrescreenRequestDto d) => s.Run(() =>
{
    if (!s.Conferences.TryGetValue(d.AdminPin ?? "", out var c)) return Refuse(404, $"Prescreen: unknown admin PIN {d.AdminPin}");
    c.Prescreen = d.MobileNumber?.Trim();
    Log($"PRESCREEN {(Blank(c.Prescreen) ? "(none)" : c.Prescreen)} for admin PIN {c.AdminPin}");
    return Results.Ok();
}));

api.MapPost("/PushNotificationToken", (PushNotificationTokenDto d) => s.Run(() =>
{
    if (Blank(d.EmailAddress) || !s.Conferences.Values.Any(c => Same(c.Email, d.EmailAddress)))
        return Refuse(404, $"PushNotificationToken: unknown email {d.EmailAddress}");
    s.PushTokens[d.EmailAddress.Trim()] = d.Token;
    Log($"PUSH TOKEN for {d.EmailAddress.Trim()}: {(Blank(d.Token) ? "(none)" : d.Token)}");
    return Results.Ok();
}));

api.MapPost("/CreateMeeting", (MeetingRequestDetailDto d) => s.Run(() =>
{
    if (!s.Conferences.TryGetValue(d.AdminPin ?? "", out var c)) return Refuse(404, $"CreateMeeting: unknown admin PIN {d.AdminPin}");
    var m = new Meeting { Id = ++s.LastMeetingId, Description = d.Description, Date = Minute(d.Date),
        Attendees = (d.Attendees ?? []).Select(a => new MeetingAttendeeDto { Name = a.ContactName, Destination = a.Destination?.Trim() }).ToList() };
    c.Meetings.Add(m);
    Log($"MEETING {m.Id} for admin PIN {c.AdminPin}: '{m.Description}' on {Show(m.Date)}, {m.Attendees.Count} attendee(s)");
    Email(c, m, $"invited to '{m.Description}' on {Show(m.Date)}");
    return Results.Ok();
}));

api.MapPost("/CancelConference", (CancelConferenceRequestDto d) => s.Run(() =>
{
    var (c, m, refused) = FindMeeting("CancelConference", d.AdminPin, d.iphone_conf_invites_id);
    if (refused != null) return refused;
    c.Meetings.Remove(m);
    Log($"MEETING {m.Id} cancelled for admin PIN {c.AdminPin} by {d.HostEmailAddress ?? "(no host email)"}");
    Email(c, m, $"cancelled '{m.Description}' on {Show(m.Date)}");
    return Results.Ok();
}));

api.MapPost("/Reschedule", (RescheduleConferenceRequestDto d) => s.Run(() =>
{
    var (c, m, refused) = FindMeeting("Reschedule", d.AdminPin, d.iphone_conf_invites_id);
    if (refused != null) return refused;
    var old = m.Date;
    m.Date = Minute(d.NewDate);
    Log($"MEETING {m.Id} moved to {Show(m.Date)} for admin PIN {c.AdminPin} by {d.HostEmailAddress ?? "(no host email)"}");
    Email(c, m, $"rescheduled '{m.Description}' to {Show(m.Date)} (was {Show(old)})");
    return Results.Ok();
}));

api.MapPost("/GetMeetings", (GetMeetingDetailsRequestDto d) => s.Run(() =>
{
    var list = new List<MeetingDto>();
    foreach (var pin in (d.AdminPins ?? []).Distinct())
    {
        s.Conferences.TryGetValue(pin ?? "", out var c);
        if (c != null)
            list.AddRange(c.Meetings.OrderBy(m => m.Date).Select(m => new MeetingDto { AdminPin = pin, ScheduledDate = m.Date,
                ParticipantPin = c.UserPin, Attendees = m.Attendees, Description = m.Description, iphone_conf_invites_id = m.Id }));
        list.AddRange(Recordings(pin).Select(r => new MeetingDto { AdminPin = pin, RecordDate = r.Date, ParticipantPin = c?.UserPin, RecordPath = r.File }));
    }
    Log($"MEETINGS for admin PINs {Join(d.AdminPins ?? [])}: {list.Count(m => m.RecordDate == null)} scheduled, {list.Count(m => m.RecordDate != null)} recording(s)");
    return Results.Ok(list);
}));

api.MapPost("/Download", (DownloadConferenceRequestDto d) =>
{
    var file = RecordingFile(d.AdminPin, d.RecordDate);
    if (file == null || !File.Exists(file)) return Refuse(404, $"Download: no recording of admin PIN {d.AdminPin} at {Show(d.RecordDate)}");
    Log($"DOWNLOAD {Path.GetFileName(file)} for {d.Email}");
    return Results.File(File.ReadAllBytes(file), "audio/mpeg", Path.GetFileName(file));
});

api.MapPost("/DeleteRecording", (DeleteRecordingRequestDto d) =>
{
    var file = RecordingFile(d.AdminPin, d.RecordDate);
    if (file == null || !File.Exists(file)) return Refuse(404, $"DeleteRecording: no recording of admin PIN {d.AdminPin} at {Show(d.RecordDate)}");
    File.Delete(file);
    Log($"RECORDING DELETED {Path.GetFileName(file)} for {d.EmailAddress}");
    return Results.Ok();
});

api.MapPost("/RequestValidationPinCode", (EmailValidationPinCodeRequestModel d) => s.Run(() =>
{
    if (Blank(d.Email)) return Refuse(400, "RequestValidationPinCode: email is required");
    var code = Random.Shared.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
    s.LinkCodes[d.Email.Trim()] = code;
    Log($"LINK CODE for {d.Email.Trim()}: {code}");
    return Results.Ok();
}));

api.MapPost("/IsValidConferenceLinkCode", (IsValidConferenceLinkCodeRequestDto d) => s.Run(() =>
{
    if (!s.CodeIsRight(d.EmailAddress, d.ValidationPin)) return Refuse(400, $"IsValidConferenceLinkCode: wrong link code for {d.EmailAddress}");
    Log($"LINK CODE accepted for {d.EmailAddress.Trim()}");
    return Results.Ok();
}));

api.MapPost("/GetPins", (RefreshPinRequestDto d) => s.Run(() =>
{
    if (!s.CodeIsRight(d.EmailAddress, d.ValidationCode)) return Refuse(400, $"GetPins: wrong link code for {d.EmailAddress}");
    var pins = s.Conferences.Values.Where(c => Same(c.Email, d.EmailAddress)).Select(PinDto).ToList();
    Log($"PINS for {d.EmailAddress.Trim()}: {Join(pins.Select(p => p.adminPIN))}");
    return Results.Ok(pins);
}));

api.MapPost("/RefreshStoredPins", (RefreshStoredPinsRequestDto d) => s.Run(() =>
{
    var pins = (d.AdminPins ?? []).Distinct().Where(p => p != null && s.Conferences.ContainsKey(p)).Select(p => PinDto(s.Conferences[p])).ToList();
    Log($"REFRESH for {d.EmailAddress}: {Join(pins.Select(p => $"{p.adminPIN} record {(p.Record ? "on" : "off")}"))}");
    return Results.Ok(pins);
}));

app.Run();

void Log(string line) => Console.WriteLine(line);
IResult Refuse(int status, string why) { Log("REFUSED " + why); return Results.Text(why, statusCode: status); }
bool Blank(string v) => string.IsNullOrWhiteSpace(v);
bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
DateTime Minute(DateTime d) => new(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0, DateTimeKind.Unspecified);
string Show(DateTime d) => d.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
string Join(IEnumerable<string> items) => items.Any() ? string.Join(", ", items) : "(none)";
bool IsPin(string p) => !Blank(p) && p.All(char.IsAsciiDigit);

void Email(Conference c, Meeting m, string what)
{
    foreach (var a in m.Attendees.Where(a => a.Destination?.Contains('@') == true))
        Log($"EMAIL to {a.Destination}: {what} PIN {c.UserPin} by {c.Name}");
}

(Conference, Meeting, IResult) FindMeeting(string route, string adminPin, int id)
{
    if (!s.Conferences.TryGetValue(adminPin ?? "", out var c)) return (null, null, Refuse(404, $"{route}: unknown admin PIN {adminPin}"));
    var m = c.Meetings.FirstOrDefault(x => x.Id == id);
    return m == null ? (c, null, Refuse(404, $"{route}: no meeting {id} for admin PIN {adminPin}")) : (c, m, null);
}

ConferencePinDto PinDto(Conference c) => new()
{
    adminPIN = c.AdminPin, userPIN = c.UserPin, readonlyPIN = c.ReadOnlyPin, Record = c.Record, daysValid = c.DaysValid,
    creationDATE = c.Created, LastUsed = c.Meetings.Count > 0 ? c.Meetings.Max(m => m.Date) : DateTime.MinValue
};

string RecordingFile(string adminPin, DateTime date) =>
    IsPin(adminPin) ? Path.Combine(recordings, $"{adminPin}_{date.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture)}.mp3") : null;

IEnumerable<(DateTime Date, string File)> Recordings(string adminPin) =>
    !IsPin(adminPin) ? [] : Directory.GetFiles(recordings, adminPin + "_*.mp3").Select(Path.GetFileName)
        .Select(f => (ok: DateTime.TryParseExact(f[(adminPin.Length + 1)..^4], "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var t), t, f))
        .Where(x => x.ok).OrderBy(x => x.t).Select(x => (x.t, x.f));

class Conference
{
    public int Id, DaysValid = 365;
    public string AdminPin, UserPin, ReadOnlyPin, Name, Email, Prescreen;
    public bool Record = true;
    public DateTime Created;
    public List<Meeting> Meetings = new();
}

class Meeting
{
    public int Id;
    public string Description;
    public DateTime Date;
    public List<MeetingAttendeeDto> Attendees;
}

class State
{
    public Dictionary<string, Conference> Conferences = new();
    public Dictionary<string, string> LinkCodes = new(StringComparer.OrdinalIgnoreCase), PushTokens = new(StringComparer.OrdinalIgnoreCase);
    public int LastMeetingId;
    readonly HashSet<string> used = new();

    public IResult Run(Func<IResult> work) { lock (this) return work(); }

    public string NewPin(int digits)
    {
        string pin;
        do pin = Random.Shared.Next(1, 10) + string.Concat(Enumerable.Range(1, digits - 1).Select(_ => Random.Shared.Next(10)));
        while (!used.Add(pin));
        return pin;
    }

    public bool CodeIsRight(string email, string code) =>
        !string.IsNullOrWhiteSpace(email) && LinkCodes.TryGetValue(email.Trim(), out var right) && right == code?.Trim();
}
