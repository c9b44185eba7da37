// Stand-in for the Android device itself (not served here): the phone's screen, main-thread loop and settings.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Android.App
{
    public class Overlay
    {
        public string Text { get; set; }
        public Action<string> Answer { get; set; }
        public Action Back { get; set; }
    }

    public static class Screen
    {
        static readonly object gate = new object();
        static readonly Queue<Action> work = new Queue<Action>();
        static readonly Queue<string> commands = new Queue<string>();
        static readonly List<Overlay> overlays = new List<Overlay>();
        static readonly List<string> events = new List<string>();
        static bool endOfInput;
        static int mainThreadId = -1;
        static string lastPrinted;
        static int eventMark;
        static bool networkOn = true;

        public static Func<string> RenderApp { get; set; }
        public static Func<string, string, bool> AppCommand { get; set; }
        public static event Action<bool> NetworkChanged;
        public static bool Crashed { get; private set; }

        public static bool IsMainThread => Environment.CurrentManagedThreadId == mainThreadId;
        public static bool NetworkOn => networkOn;

        public static string DataFolder
        {
            get
            {
                var dir = Path.GetFullPath(Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") ?? "device-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Post(Action action)
        {
            lock (gate) { work.Enqueue(action); Monitor.PulseAll(gate); }
        }

        public static void Show(Overlay overlay)
        {
            lock (gate) overlays.Add(overlay);
        }

        public static void Close(Overlay overlay)
        {
            lock (gate) overlays.Remove(overlay);
        }

        public static void Print(string line)
        {
            lock (gate) { events.Add(line); Console.WriteLine(line); Monitor.PulseAll(gate); }
        }

        class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Screen.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Exception error = null;
                Screen.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
                if (error != null) throw error;
            }
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>
        /// Unlike a real device's main loop, this one ends when command input runs out, on quit, or
        /// after the first uncaught exception from boot, posted work or a command. That exception
        /// is printed as FATAL EXCEPTION and sets Crashed.
        /// </summary>
        public static void Run(Action boot, TextReader commandInput)
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            var reader = new Thread(() =>
            {
                string line;
                while ((line = commandInput.ReadLine()) != null)
                    lock (gate) { commands.Enqueue(line); Monitor.PulseAll(gate); }
                lock (gate) { endOfInput = true; Monitor.PulseAll(gate); }
            }) { IsBackground = true };
            reader.Start();
            if (!Guard(boot)) return;
            if (!Settle()) return;
            PrintIfChanged();
            while (true)
            {
                string command = null;
                while (command == null)
                {
                    Action next = null;
                    lock (gate)
                    {
                        if (work.Count > 0) next = work.Dequeue();
                        else if (commands.Count > 0) command = commands.Dequeue();
                        else if (endOfInput) return;
                        else Monitor.Wait(gate);
                    }
                    if (next != null && !Guard(next)) return;
                }
                command = command.Trim();
                if (command.Length == 0) continue;
                lock (gate) Console.WriteLine("> " + command);
                if (command == "quit") return;
                if (!Guard(() => Execute(command))) return;
                if (command.StartsWith("wait ") || command == "screen") continue;
                if (!Settle()) return;
                // Unlike a live display, the screen is printed only after a command and the settle
                // that follows it, and only when its text has changed. Work that runs while the
                // loop waits for input shows up only with the next print.
                PrintIfChanged();
            }
        }

        static bool Guard(Action action)
        {
            try { action(); return true; }
            catch (Exception e)
            {
                lock (gate) Console.WriteLine("FATAL EXCEPTION: " + e);
                Crashed = true;
                return false;
            }
        }

        // runs posted work until the queue has been idle for ~300 ms
        static bool Settle()
        {
            var idle = Stopwatch.StartNew();
            while (idle.ElapsedMilliseconds < 300)
            {
                Action next = null;
                lock (gate)
                {
                    if (work.Count > 0) next = work.Dequeue();
                    else Monitor.Wait(gate, (int)Math.Max(1, 300 - idle.ElapsedMilliseconds));
                }
                if (next == null) continue;
                if (!Guard(next)) return false;
                idle.Restart();
            }
            return true;
        }

        static void Execute(string command)
        {
            int space = command.IndexOf(' ');
            string verb = space < 0 ? command : command.Substring(0, space);
            string rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            Overlay top;
            switch (verb)
            {
                case "screen":
                    PrintScreen(Render());
                    return;
                case "wait":
                    Wait(rest);
                    return;
                case "network":
                    networkOn = rest == "on";
                    NetworkChanged?.Invoke(networkOn);
                    return;
                case "answer":
                    lock (gate) top = overlays.LastOrDefault(o => o.Answer != null);
                    if (top != null) top.Answer(rest);
                    else Print("nothing to answer: " + rest);
                    return;
                case "back":
                    lock (gate) top = overlays.LastOrDefault();
                    if (top?.Back != null) { top.Back(); return; }
                    break;
            }
            if (AppCommand == null || !AppCommand(verb, rest)) Print("not understood: " + command);
        }

        static void Wait(string text)
        {
            var clock = Stopwatch.StartNew();
            var sinceRender = Stopwatch.StartNew();
            while (true)
            {
                bool seen;
                lock (gate) seen = events.Skip(eventMark).Any(e => e.Contains(text));
                string screen = null;
                if (!seen && sinceRender.ElapsedMilliseconds >= 50)
                {
                    screen = Render();
                    seen = screen.Contains(text);
                    sinceRender.Restart();
                }
                if (seen)
                {
                    lock (gate) eventMark = events.Count;
                    PrintScreen(screen ?? Render());
                    return;
                }
                if (clock.ElapsedMilliseconds > 30000)
                {
                    Print("wait timed out: " + text);
                    PrintScreen(Render());
                    return;
                }
                Action next = null;
                lock (gate)
                {
                    if (work.Count > 0) next = work.Dequeue();
                    else Monitor.Wait(gate, 50);
                }
                next?.Invoke();
            }
        }

        static string Render()
        {
            var text = new StringBuilder("==== screen ====\n");
            text.Append((RenderApp?.Invoke() ?? "").TrimEnd('\n')).Append('\n');
            lock (gate)
                foreach (var o in overlays) text.Append("---- ").Append(o.Text).Append('\n');
            return text.ToString();
        }

        static void PrintScreen(string screen)
        {
            lock (gate) { lastPrinted = screen; Console.Write(screen); Console.Out.Flush(); }
        }

        static void PrintIfChanged()
        {
            var screen = Render();
            if (screen != lastPrinted) PrintScreen(screen);
        }
    }
}
