using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace ELTADEX.Tests
{
    /// <summary>
    /// Starts the conference server stand-in on a free loopback port and, for each Run, the phone (the Device program)
    /// on one data folder, with a list of screen commands; hands back what the screen showed.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        static readonly string Root = FindRoot();
        /// <summary>
        /// Uses the same build configuration as the tests' own output, so the tests start matching
        /// builds of the other projects.
        /// </summary>
        static readonly string Configuration = AppContext.BaseDirectory.Contains("Release") ? "Release" : "Debug";
        readonly Process _server;
        readonly StringBuilder _log = new StringBuilder();
        int _logMark;
        public string Url { get; }
        public string DataDir { get; } = Directory.CreateTempSubdirectory("eltadex-phone").FullName;
        public string RecordingsDir { get; } = Directory.CreateTempSubdirectory("eltadex-recordings").FullName;
        public string Contacts => Path.Combine(DataDir, "contacts.txt");

        /// <summary>The phone clock's time zone (TZ); null keeps this machine's.</summary>
        public string TimeZone { get; set; }

        /// <summary>Now on the phone's clock.</summary>
        public DateTime Now => TimeZone == null ? DateTime.Now
            : TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById(TimeZone));

        /// <summary>A time zone where it is now between 22:00 and 23:00, so that two hours on is tomorrow.</summary>
        public static string LateEvening
        {
            get
            {
                // Etc/GMT signs are inverted: Etc/GMT-2 is two hours ahead of UTC. At 20:00 UTC
                // the offset is 2, giving Etc/GMT-2 and 22:00 local.
                int offset = 22 - DateTime.UtcNow.Hour;
                // Keeps the zone within Etc's range. At 03:00 UTC, 19 becomes -5, so Etc/GMT+5
                // shows 22:00 on the previous day; results run from -9 to +14.
                if (offset > 14) offset -= 24;
                return "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset);
            }
        }

        public Phone(params string[] contacts)
        {
            File.WriteAllLines(Contacts, contacts);
            // Port 0 lets the OS pick a free port. The listener is stopped at once so the server
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var started = new ManualResetEventSlim();
            _server = Start("EltadexApi", $"--urls {Url} --recordings {RecordingsDir}", null, line =>
            {
                lock (_log) _log.AppendLine(line);
                // Requests only work once the server prints this line, so the constructor blocks
                // until it appears.
                if (line.Contains("Now listening on")) started.Set();
            });
            if (!started.Wait(TimeSpan.FromSeconds(60))) throw new Exception("server did not start: " + Log);
        }

        public string Log { get { lock (_log) return _log.ToString(); } }

        /// <summary>The conferences the server made, in order, from its log.</summary>
        public (string Admin, string User)[] Rooms => Regex.Matches(Log, @"admin PIN (\d+), user PIN (\d+)")
            .Select(match => (match.Groups[1].Value, match.Groups[2].Value)).ToArray();

        /// <summary>
        /// Boots the app on the phone, runs the commands, then quits; returns all the phone printed. A command may be a
        /// Func: it is asked for its command once the phone has done all before it, and may wait (for the server's log).
        /// </summary>
        public string Run(params object[] commands)
        {
            var output = new StringBuilder();
            // Marks where this run's part of the server log begins, so AfterLog only matches lines
            // logged since.
            _logMark = Log.Length;
            var device = Start("Device", $"--data {DataDir} --contacts {Contacts}", Url, line => { lock (output) output.AppendLine(line); }, TimeZone);
            int screens = 0;
            // One level of nested arrays, such as SignUp() or Home, is flattened into the command
            // list.
            foreach (var command in commands.SelectMany(c => c as object[] ?? new[] { c }))
            {
                if (command is Func<string> next)
                {
                    // Asks for a screen dump and waits for its echoed "> screen" line, so the Func
                    // runs only after the device has handled every earlier command.
                    device.StandardInput.WriteLine("screen");
                    screens++;
                    Until(() => { lock (output) return Regex.Matches(output.ToString(), "^> screen$", RegexOptions.Multiline).Count >= screens; });
                    var line = next();
                    // A Func that answers "screen" adds one more echo, which the next Func must
                    // wait past.
                    if (line == "screen") screens++;
                    device.StandardInput.WriteLine(line);
                }
                else device.StandardInput.WriteLine(command);
            }
            device.StandardInput.WriteLine("quit");
            device.StandardInput.Close();
            // After three minutes the whole process tree is killed. The second wait lets the
            // redirected output finish being read before it is returned.
            if (!device.WaitForExit(180_000)) device.Kill(true);
            device.WaitForExit();
            lock (output) return output.ToString();
        }

        /// <summary>Waits until the server's log of this run matches (the count-th time), then gives the command ({1}: that match's first group).</summary>
        public Func<string> AfterLog(string pattern, string command = "screen", int count = 1) => () =>
        {
            Until(() => Regex.Matches(Log.Substring(_logMark), pattern).Count >= count);
            // string.Format gets every group: {0} is the whole match and {1} the first capture.
            return string.Format(command, Regex.Matches(Log.Substring(_logMark), pattern)[count - 1].Groups.Cast<Group>().Select(group => group.Value).ToArray());
        };

        /// <summary>Lets the app run for a while before the next command.</summary>
        public static Func<string> Pause(double seconds) => () => { Thread.Sleep(TimeSpan.FromSeconds(seconds)); return "screen"; };

        static void Until(Func<bool> condition)
        {
            // Gives up after 60 seconds without throwing; the run then goes on and the test's
            // asserts decide.
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!condition() && DateTime.UtcNow < deadline) Thread.Sleep(100);
        }

        /// <summary>Signs up on a first start, then waits for Home to have refreshed the rooms from the server.</summary>
        public object[] SignUp(string name = "Jane Doe", string email = "jane@example.com") => new object[]
        {
            "wait Welcome", $"type NameEntry {name}", $"type EmailEntry {email}", "tap Next", Home[0], Home[1], Home[2],
        };

        /// <summary>A later start: Home, once it has refreshed the stored rooms from the server.</summary>
        public object[] Home => new object[] { "wait Record Conferences", AfterLog("REFRESH for"), Pause(0.5) };

        /// <summary>Stops the server, as when the phone can't reach it.</summary>
        public void StopServer()
        {
            _server.Kill(true);
            _server.WaitForExit();
        }

        /// <summary>Posts to the server as another client would (the website, for one).</summary>
        public JsonElement Post(string route, object body)
        {
            using var http = new HttpClient();
            var response = http.PostAsync(Url + route, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result;
            var text = response.Content.ReadAsStringAsync().Result;
            // An empty response body is read as JSON null instead of failing to parse.
            return JsonDocument.Parse(text.Length == 0 ? "null" : text).RootElement;
        }

        static Process Start(string project, string arguments, string apiUrl, Action<string> onLine, string timeZone = null)
        {
            var dll = Path.Combine(Root, "stubs", project, "bin", Configuration, "net10.0", project + ".dll");
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            // Only the device gets the API address; the server is told its own address through
            // --urls.
            if (apiUrl != null) info.Environment["ELTADEX_API_URL"] = apiUrl;
            if (timeZone != null) info.Environment["TZ"] = timeZone;
            var process = new Process { StartInfo = info };
            // Standard output and standard error feed the same handler. Null Data marks the end of
            // a stream and is skipped.
            process.OutputDataReceived += (_, e) => { if (e.Data != null) onLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) onLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "ELTADEX.sln"))) dir = dir.Parent;
            return dir.FullName;
        }

        public void Dispose()
        {
            try { _server.Kill(true); } catch (InvalidOperationException) { }
            Directory.Delete(DataDir, true);
            Directory.Delete(RecordingsDir, true);
        }
    }
}
