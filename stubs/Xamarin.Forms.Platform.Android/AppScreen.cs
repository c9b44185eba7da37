// Stand-in for Xamarin.Forms.Platform.Android (not served here): draws the page on top as text on the phone's screen,
// attaches platform effects to what is shown, and routes the screen's commands (tap, type, ...) to the elements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    static class AppScreen
    {
        static Application _app;
        static readonly Dictionary<RoutingEffect, Effect> Attached = new Dictionary<RoutingEffect, Effect>();

        internal static void Start(Application app)
        {
            _app = app;
            Screen.RenderApp = Render;
            Screen.AppCommand = Command;
            app.Start();
        }

        static Page Top(out TabbedPage tabs, out NavigationPage nav)
        {
            Page page = _app.MainPage;
            tabs = page as TabbedPage;
            if (tabs != null) page = tabs.CurrentPage;
            nav = page as NavigationPage;
            return nav != null ? nav.CurrentPage : page;
        }

        static string Render()
        {
            if (_app.MainPage == null) return "(no page)";
            _app.MainPage.Arrange(0, 0, Page.ScreenWidth);
            var page = Top(out var tabs, out var nav);
            var text = new StringBuilder();
            if (tabs != null)
                text.Append("tabs: ").AppendLine(string.Join("  ", tabs.Children.Select(p => p == tabs.CurrentPage ? $"[{p.Title}]" : p.Title)));
            text.Append("== ").Append(nav?.NavigationStack.Count > 1 ? "< " : "").Append(page?.Title).AppendLine(" ==");
            var lines = new List<string>();
            var shown = new List<Element>();
            if (page is ContentPage content && content.Content != null) Draw(content.Content, lines, shown);
            foreach (var line in lines) text.AppendLine(line);
            AttachEffects(shown);
            return text.ToString();
        }

        // Lines for a view (and what is shown); horizontal layouts and list rows on one line.
        static void Draw(View v, List<string> lines, List<Element> shown)
        {
            if (v == null || !v.IsVisible) return;
            shown.Add(v);
            var name = v.StyleId;
            string Named(string s) => name == null ? s : name + ": " + s;
            switch (v)
            {
                case Label l when name != null || !string.IsNullOrEmpty(l.Text): lines.Add(Named(l.Text)); break;
                case Button b: lines.Add((name == null ? "" : name + " ") + $"[{b.Text}]" + (b.IsEnabledByCommand ? "" : " (disabled)")); break;
                case Entry e: lines.Add((name ?? "entry") + " = \"" + e.Text + "\"" + (string.IsNullOrEmpty(e.Text) && e.Placeholder != null ? $" ({e.Placeholder})" : "")); break;
                case DatePicker d: lines.Add((name ?? "date") + " = " + d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
                case TimePicker t: lines.Add((name ?? "time") + " = " + t.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture)); break;
                case CheckBox c: lines.Add((name == null ? "" : name + " ") + (c.IsChecked ? "[x]" : "[ ]")); break;
                case ActivityIndicator a when a.IsRunning: lines.Add(Named("(busy...)")); break;
                case Image i when name != null || i.GestureRecognizers.Count > 0: lines.Add(Named($"<{i.Source}>")); break;
                case ListView list:
                    lines.Add(Named(list.Rows.Count == 0 ? "(empty)" : "").TrimEnd());
                    var n = 0;
                    foreach (var row in list.Rows)
                        lines.Add(row.IsHeader ? "  -- " + RowText(row, shown) + " --"
                            : $"  {++n}.{(Equals(row.Item, list.SelectedItem) ? "*" : "")} " + RowText(row, shown));
                    break;
                case StackLayout s when s.Orientation == StackOrientation.Horizontal: Inline(s.Children, lines, shown, "  "); break;
                case RelativeLayout r: Inline(r.Children, lines, shown, "  "); break;
                case Grid g: foreach (var c in g.InRowOrder) Draw(c, lines, shown); break;
                case Layout<View> layout: foreach (var c in layout.Children.ToList()) Draw(c, lines, shown); break;
                case ContentView cv: Draw(cv.Content, lines, shown); break;
            }
        }

        static void Inline(IEnumerable<View> views, List<string> lines, List<Element> shown, string separator)
        {
            var parts = new List<string>();
            foreach (var c in views.ToList()) Draw(c, parts, shown);
            if (parts.Count > 0) lines.Add(string.Join(separator, parts));
        }

        static string RowText(ListView.Row row, List<Element> shown)
        {
            if (!(row.Cell is ViewCell cell)) return row.Item is null ? "" : row.Item.ToString();
            var parts = new List<string>();
            Draw(cell.View, parts, shown);
            return string.Join(" | ", parts);
        }

        // Effects of the shown elements are attached (once), those no longer shown are detached.
        static void AttachEffects(List<Element> shown)
        {
            var now = new HashSet<RoutingEffect>();
            foreach (var element in shown)
                foreach (var routing in element.Effects.OfType<RoutingEffect>())
                {
                    now.Add(routing);
                    if (Attached.ContainsKey(routing)) continue;
                    var type = Effect.Resolve(routing.ResolveId);
                    if (type == null) continue;
                    var effect = (PlatformEffect)Activator.CreateInstance(type);
                    effect.Control = element is Entry entry ? new global::Android.Widget.EditText { Text = entry.Text } : new global::Android.Views.View();
                    Attached[routing] = effect;
                    effect.Attach(element);
                }
            foreach (var gone in Attached.Keys.Where(r => !now.Contains(r)).ToList())
            {
                Attached[gone].Detach();
                Attached.Remove(gone);
            }
        }

        // The shown elements of the page on top, each with the list row (if any) it is in.
        static IEnumerable<(View view, ListView list, ListView.Row row)> Shown(View v, ListView list = null, ListView.Row row = null)
        {
            if (v == null || !v.IsVisible) yield break;
            yield return (v, list, row);
            IEnumerable<View> children = v switch
            {
                Layout<View> l => l.Children.ToList(),
                ContentView cv => new[] { cv.Content },
                _ => Enumerable.Empty<View>(),
            };
            foreach (var c in children)
                foreach (var x in Shown(c, list, row)) yield return x;
            if (v is ListView lv)
                foreach (var r in lv.Rows)
                    foreach (var x in Shown((r.Cell as ViewCell)?.View, lv, r)) yield return x;
        }

        static bool Matches(View v, string key) =>
            v.StyleId == key || (v as Button)?.Text == key || (v as Label)?.Text == key || (v as Entry)?.Placeholder == key;

        static string RowText(ListView.Row row) => RowText(row, new List<Element>());

        // NAME|TEXT, optionally inside the list row whose text contains ROW ("tap X [ROW]" or "tap X ROW").
        static (View view, ListView list, ListView.Row row) Find(Page page, string rest)
        {
            var all = (page as ContentPage)?.Content is View root ? Shown(root).ToList() : new List<(View, ListView, ListView.Row)>();
            var open = rest.LastIndexOf(" [", StringComparison.Ordinal);
            if (rest.EndsWith("]") && open > 0)
                return InRow(all, rest.Substring(0, open).Trim(), rest.Substring(open + 2, rest.Length - open - 3));
            var whole = all.FirstOrDefault(x => Matches(x.Item1, rest));
            if (whole.Item1 != null) return whole;
            var words = rest.Split(' ');
            for (var i = words.Length - 1; i > 0; i--)
            {
                var found = InRow(all, string.Join(" ", words.Take(i)), string.Join(" ", words.Skip(i)));
                if (found.view != null) return found;
            }
            return default;
        }

        static (View view, ListView list, ListView.Row row) InRow(List<(View view, ListView list, ListView.Row row)> all, string key, string rowText) =>
            all.FirstOrDefault(x => x.row != null && !x.row.IsHeader && Matches(x.view, key) && RowText(x.row).Contains(rowText));

        static ListView.Row FindRow(ListView list, string text)
        {
            var items = list.Rows.Where(r => !r.IsHeader).ToList();
            return items.FirstOrDefault(r => RowText(r).Contains(text))
                   ?? (int.TryParse(text, out var n) && n >= 1 && n <= items.Count ? items[n - 1] : null);
        }

        static T Named<T>(Page page, string name) where T : View =>
            (page as ContentPage)?.Content is View root ? Shown(root).Select(x => x.view).OfType<T>().FirstOrDefault(v => v.StyleId == name || Matches(v, name)) : null;

        static (string first, string rest) Split(string s)
        {
            var space = s.IndexOf(' ');
            return space < 0 ? (s, "") : (s.Substring(0, space), s.Substring(space + 1).Trim());
        }

        static bool Command(string verb, string rest)
        {
            var page = Top(out var tabs, out var nav);
            var (name, value) = Split(rest);
            switch (verb)
            {
                case "tap": return Tap(Find(page, rest));
                case "type":
                    var entry = Named<Entry>(page, name);
                    if (entry == null) return false;
                    entry.IsFocused = true;
                    entry.Text = value;
                    return true;
                case "date":
                    var date = Named<DatePicker>(page, name);
                    if (date == null) return false;
                    date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return true;
                case "time":
                    var time = Named<TimePicker>(page, name);
                    if (time == null) return false;
                    time.Time = TimeSpan.ParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture);
                    return true;
                case "check":
                    var check = Named<CheckBox>(page, name);
                    if (check == null || (value != "on" && value != "off")) return false;
                    check.IsChecked = value == "on";
                    return true;
                case "tab":
                    var tab = tabs?.Children.FirstOrDefault(p => p.Title == rest);
                    if (tab == null) return false;
                    tabs.CurrentPage = tab;
                    return true;
                case "select":
                    var list = Named<ListView>(page, name);
                    var row = list == null ? null : FindRow(list, value);
                    if (row == null) return false;
                    list.SelectedItem = row.Item;
                    return true;
                case "menu":
                    var menuList = Named<ListView>(page, name);
                    var words = value.Split(' ');
                    for (var i = words.Length - 1; menuList != null && i > 0; i--)
                    {
                        var menuRow = FindRow(menuList, string.Join(" ", words.Take(i)));
                        var item = menuRow?.Cell?.ContextActions.FirstOrDefault(m => m.Text == string.Join(" ", words.Skip(i)));
                        if (item == null) continue;
                        item.Activate();
                        return true;
                    }
                    return false;
                case "back":
                    if (nav == null || nav.NavigationStack.Count < 2) return false;
                    nav.PopAsync();
                    return true;
            }
            return false;
        }

        // A button clicks; a view with tap gestures runs their commands; a check box toggles; anything else in a row selects it.
        static bool Tap((View view, ListView list, ListView.Row row) target)
        {
            switch (target.view)
            {
                case null: return false;
                case Button b:
                    if (!b.SendClicked()) Screen.Print($"{b.StyleId ?? b.Text} is disabled");
                    return true;
                case CheckBox c:
                    c.IsChecked = !c.IsChecked;
                    return true;
            }
            var taps = target.view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            foreach (var t in taps)
                if (t.Command?.CanExecute(null) == true) t.Command.Execute(null);
            if (taps.Count > 0) return true;
            if (target.row == null) return false;
            target.list.SelectedItem = target.row.Item;
            return true;
        }
    }
}
