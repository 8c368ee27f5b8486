// Stand-in for Xamarin.Forms.Platform.Android (not the real library): the activity that is the phone: it loads the
// Application, pumps the main loop, prints the current page as numbered text lines and runs the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Unlike the real activity, which Android creates and which renders native views, this class
    /// is driven from a console. Start and Run route Console output through a Tee so that it is
    /// also returned as text. They launch the app once, run one command and pump MainLoop until
    /// posted work settles. Show then prints the top page as numbered lines, and commands find
    /// elements on those lines by number or text. Alerts and action sheets go to the most recently
    /// begun activity and stay listed until answered.
    /// </summary>
    public class FormsAppCompatActivity
    {
        sealed class Line
        {
            public Element Element;
            public string Own;
            public string Inner;
            public string Text;
            public bool Tappable;
        }

        sealed class Tee : TextWriter
        {
            public readonly TextWriter Target;
            public readonly StringBuilder Capture = new StringBuilder();

            public Tee(TextWriter target)
            {
                Target = target;
            }

            public override Encoding Encoding => Target.Encoding;

            public override void Write(char value)
            {
                lock (Capture)
                {
                    Target.Write(value);
                    Capture.Append(value);
                }
            }

            public override void Write(string value)
            {
                lock (Capture)
                {
                    Target.Write(value);
                    Capture.Append(value);
                }
            }

            public override void Flush() => Target.Flush();
        }

        static FormsAppCompatActivity current;
        static bool hooked;
        internal readonly MainLoop Loop = new MainLoop();
        readonly List<object> pending = new List<object>();
        List<Line> lines = new List<Line>();
        bool launched;
        bool started;
        string shown;
        Element scrolledTo;
        Tee tee;
        TextWriter console;

        public TextReader Input { get; set; } = Console.In;
        public TextWriter Output { get; set; } = Console.Out;
        public int IdleMilliseconds { get; set; } = 250;
        public int SettleSeconds { get; set; } = 10;

        // An Android Dialog over the activity (platform services show pages there): drawn on top, without Forms navigation.
        public static Page Dialog { get; set; }

        public FormsAppCompatActivity()
        {
            Loop.Error = Report;
            Loop.Install();
            current = this;
            if (!hooked)
            {
                hooked = true;
                Page.AlertRequested += (p, a) => current.Enqueue(a);
                Page.ActionSheetRequested += (p, a) => current.Enqueue(a);
            }
        }

        /// <summary>
        /// Empty here, and called only by Launch with null when LoadApplication was not called
        /// first; the real OnCreate takes a Bundle and is called by Android.
        /// </summary>
        protected virtual void OnCreate(object savedInstanceState)
        {
        }

        public void LoadApplication(Application application)
        {
            Application.Current = application;
            launched = true;
        }

        public string Start()
        {
            Begin();
            Launch();
            return End();
        }

        public string Run(string command)
        {
            Begin();
            Launch();
            Execute(command);
            return End();
        }

        public void Run()
        {
            Start();
            string line;
            while ((line = Input.ReadLine()) != null)
            {
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    Run("quit");
                    break;
                }
                Run(line);
            }
        }

        void Begin()
        {
            if (tee == null || tee.Target != Output)
            {
                tee = new Tee(Output);
            }
            tee.Capture.Clear();
            console = Console.Out;
            Console.SetOut(tee);
            Loop.Install();
            current = this;
        }

        string End()
        {
            tee.Flush();
            Console.SetOut(console);
            lock (tee.Capture)
            {
                return tee.Capture.ToString();
            }
        }

        void Launch()
        {
            if (!started)
            {
                started = true;
                if (!launched)
                {
                    Guard(() => OnCreate(null));
                }
                Pump(null);
            }
        }

        void Enqueue(object alert)
        {
            lock (pending)
            {
                pending.Add(alert);
            }
        }

        void Print(string text) => (tee ?? Output).WriteLine(text);

        void Report(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Print("! exception: " + e.GetType().Name + ": " + e.Message);
        }

        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        async void Observe(Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>
        /// With no seconds, it stops once the loop has been quiet for IdleMilliseconds after the
        /// later of start and the last post, capped at SettleSeconds: with the default 250 ms, a
        /// last post 100 ms in gives a stop near 350 ms. With seconds, as from "wait 2", it runs
        /// the full time and redraws after each item.
        /// </summary>
        void Pump(double? seconds)
        {
            var start = DateTime.UtcNow;
            var end = start.AddSeconds(seconds ?? SettleSeconds);
            while (true)
            {
                if (DateTime.UtcNow < end && Loop.RunNext())
                {
                    if (seconds != null)
                    {
                        Show();
                    }
                    continue;
                }
                var now = DateTime.UtcNow;
                var until = end;
                if (seconds == null)
                {
                    var last = Loop.LastPost > start ? Loop.LastPost : start;
                    var quiet = last.AddMilliseconds(IdleMilliseconds);
                    until = quiet < end ? quiet : end;
                }
                if (now >= until)
                {
                    break;
                }
                Loop.WaitUntil(until);
            }
            Show();
        }

        void Execute(string command)
        {
            command = command.Trim();
            if (command.Length == 0)
            {
                return;
            }
            Print("> " + command);
            var (verb, rest) = Split(command);
            double? wait = null;
            Guard(() =>
            {
                switch (verb.ToLowerInvariant())
                {
                    case "tap": Tap(rest); break;
                    case "type": Type(rest); break;
                    case "focus": Find<VisualElement>(rest, (v, _) => v.Focus()); break;
                    case "pick": Pick(rest); break;
                    case "answer": Answer(rest); break;
                    case "back": Back(); break;
                    case "tab": Tab(rest); break;
                    case "wait": wait = double.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "screen": shown = null; break;
                    case "location": SetLocation(rest); break;
                    case "quit": break;
                    default: Print("? unknown command"); break;
                }
            });
            Pump(wait);
        }

        static (string, string) Split(string text)
        {
            text = text.Trim();
            if (text.StartsWith("\""))
            {
                var close = text.IndexOf('"', 1);
                if (close > 0)
                {
                    return (text.Substring(1, close - 1), text.Substring(close + 1).Trim());
                }
            }
            var space = text.IndexOf(' ');
            return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        static bool Has(string text, string part) => text != null && part.Length > 0 && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        static string Match(IEnumerable<string> options, string text)
        {
            var list = options.Where(o => o != null).ToList();
            return list.FirstOrDefault(o => string.Equals(o.Trim(), text, StringComparison.OrdinalIgnoreCase)) ?? list.FirstOrDefault(o => Has(o, text));
        }

        Line ByNumber(string text) => int.TryParse(text, out var n) && n >= 1 && n <= lines.Count ? lines[n - 1] : null;

        void Tap(string target)
        {
            var tappable = lines.Where(l => l.Tappable).ToList();
            // A valid number wins; otherwise it takes the first tappable line whose own text
            // contains the target, then the first whose inner texts do, then the first whose full
            // line does. A numbered line that is not tappable is walked up to its nearest tappable
            // ancestor.
            var e = ByNumber(target)?.Element ?? (tappable.FirstOrDefault(l => Has(l.Own, target)) ?? tappable.FirstOrDefault(l => Has(l.Inner, target)) ?? tappable.FirstOrDefault(l => Has(l.Text, target)))?.Element;
            while (e != null && !Tappable(e))
            {
                e = e.Parent;
            }
            if (e == null)
            {
                Print("? no such element");
                return;
            }
            if (e is VisualElement ve && !ve.IsEnabled)
            {
                Print("? disabled");
                return;
            }
            switch (e)
            {
                case Button b: b.SendClicked(); break;
                case ImageButton ib: ib.SendClicked(); break;
                case MenuItem m: m.Activate(); break;
                case Switch s: s.IsToggled = !s.IsToggled; break;
                case CheckBox c: c.IsChecked = !c.IsChecked; break;
            }
            if (e is View v)
            {
                foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                {
                    g.SendTapped(v);
                }
                var command = TouchEffect.GetCommand(v);
                var parameter = TouchEffect.GetCommandParameter(v);
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
        }

        void Find<T>(string text, Action<T, string> action) where T : class
        {
            var (target, rest) = Split(text);
            // Lookup order: line number, then exact StyleId among shown lines, then the page's
            // name scope (which can reach elements not on screen), then placeholder or picker
            // title.
            var found = ByNumber(target)?.Element as T
                ?? lines.Select(l => l.Element as T).FirstOrDefault(e => e != null && string.Equals((e as Element)?.StyleId, target, StringComparison.OrdinalIgnoreCase))
                ?? (CurrentPage(out _) is Page page ? NameScope.GetNameScope(page)?.FindByName(target) as T : null)
                ?? lines.Select(l => l.Element as T).FirstOrDefault(e => e != null && Has(Placeholder(e as Element), target));
            if (found == null)
            {
                Print("? no such element");
                return;
            }
            action(found, rest);
        }

        static string Placeholder(Element e)
        {
            switch (e)
            {
                case Entry en: return en.Placeholder;
                case Editor ed: return ed.Placeholder;
                case SearchBar sb: return sb.Placeholder;
                case Picker p: return p.Title;
                default: return null;
            }
        }

        void Type(string text)
        {
            Find<View>(text, (v, value) =>
            {
                switch (v)
                {
                    case Entry en: en.Text = value; break;
                    case Editor ed: ed.Text = value; break;
                    case SearchBar sb: sb.Text = value; break;
                    case DatePicker dp: dp.Date = DateTime.Parse(value, CultureInfo.GetCultureInfo("de-AT")); break;
                    case TimePicker tp: tp.Time = TimeSpan.Parse(value, CultureInfo.InvariantCulture); break;
                    default: Print("? no such element"); break;
                }
            });
        }

        void Pick(string text)
        {
            Find<Picker>(text, (p, value) =>
            {
                var items = PickerItems(p);
                var item = Match(items, value);
                if (item == null)
                {
                    Print("? no such item");
                    return;
                }
                p.SelectedIndex = items.IndexOf(item);
            });
        }

        static List<string> PickerItems(Picker p)
        {
            if (p.ItemsSource == null)
            {
                return p.Items.ToList();
            }
            var path = (p.ItemDisplayBinding as Binding)?.Path;
            return p.ItemsSource.Cast<object>().Select(o => Display(o, path)).ToList();
        }

        static string Display(object item, string path)
        {
            if (!string.IsNullOrEmpty(path) && path != ".")
            {
                foreach (var part in path.Split('.'))
                {
                    item = item?.GetType().GetProperty(part)?.GetValue(item);
                }
            }
            return item?.ToString() ?? "";
        }

        /// <summary>
        /// Only the newest queued alert can be answered; accepting an alert yields true and any
        /// other matched button false, and the alert leaves the queue only after a match.
        /// </summary>
        void Answer(string button)
        {
            object alert;
            lock (pending)
            {
                alert = pending.LastOrDefault();
            }
            string chosen = null;
            if (alert is AlertArguments a && (chosen = Match(new[] { a.Accept, a.Cancel }, button)) != null)
            {
                a.SetResult(chosen == a.Accept);
            }
            else if (alert is ActionSheetArguments s && (chosen = Match((s.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { s.Destruction, s.Cancel }), button)) != null)
            {
                s.SetResult(chosen);
            }
            if (chosen == null)
            {
                Print(alert == null ? "? no alert" : "? no such button");
                return;
            }
            lock (pending)
            {
                pending.Remove(alert);
            }
        }

        void Back()
        {
            if (Dialog != null)
            {
                Dialog = null;
                return;
            }
            var main = Application.Current?.MainPage;
            var top = main?.Navigation.ModalStack.LastOrDefault();
            if ((top ?? main)?.SendBackButtonPressed() == true)
            {
                return;
            }
            if (top != null)
            {
                Observe(main.Navigation.PopModalAsync());
            }
            else
            {
                Print("? nothing to go back to");
            }
        }

        void Tab(string title)
        {
            if (Application.Current?.MainPage is Shell shell)
            {
                foreach (var item in shell.Items)
                {
                    var section = item.Items.FirstOrDefault(s => string.Equals(s.Title, title, StringComparison.OrdinalIgnoreCase)) ?? item.Items.FirstOrDefault(s => Has(s.Title, title));
                    if (section != null)
                    {
                        item.CurrentItem = section;
                        shell.CurrentItem = item;
                        return;
                    }
                }
            }
            Print("? no such tab");
        }

        /// <summary>
        /// Needs five or more words: latitude and longitude in invariant format, postal code,
        /// street words, city. For example, "1.5 2.5 1234 A B C" gives street "A B" and city "C",
        /// which fills Locality and SubAdminArea, with the country fixed.
        /// </summary>
        void SetLocation(string text)
        {
            var words = new List<string>();
            for (var rest = text; rest.Length > 0;)
            {
                string word;
                (word, rest) = Split(rest);
                words.Add(word);
            }
            if (words.Count < 5)
            {
                Print("? location <lat> <lon> <postal code> <street> <city>");
                return;
            }
            var city = words[words.Count - 1];
            Geolocation.LastKnown = new Location(double.Parse(words[0], CultureInfo.InvariantCulture), double.Parse(words[1], CultureInfo.InvariantCulture));
            Geocoding.CurrentPlacemark = new Placemark
            {
                PostalCode = words[2],
                Thoroughfare = string.Join(" ", words.Skip(3).Take(words.Count - 4)),
                Locality = city,
                SubAdminArea = city,
                CountryCode = "AT",
                CountryName = "Österreich"
            };
        }

        Page CurrentPage(out bool modal)
        {
            var main = Application.Current?.MainPage;
            var top = Dialog ?? main?.Navigation.ModalStack.LastOrDefault();
            modal = top != null;
            return Leaf(top ?? main);
        }

        static Page Leaf(Page page) => page is Shell s ? Leaf(s.CurrentPage) : page is NavigationPage n ? Leaf(n.CurrentPage) : page;

        static IEnumerable<Element> Children(Element e) => (e.LogicalChildrenInternal ?? Enumerable.Empty<Element>()).Where(c => c != null && !(c is VisualElement v && !v.IsVisible));

        static IEnumerable<string> Texts(Element e)
        {
            foreach (var c in Children(e))
            {
                var text = c is Label l ? l.DisplayText : c is Button b ? b.Text : null;
                if (!string.IsNullOrWhiteSpace(text))
                {
                    yield return Flat(text);
                }
                foreach (var t in Texts(c))
                {
                    yield return t;
                }
            }
        }

        static string Flat(string text) => string.Join(" ", (text ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));

        static bool Tappable(Element e) => e is Button || e is ImageButton || e is MenuItem || e is Switch || e is CheckBox
            || (e is View v && (v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || TouchEffect.GetCommand(v) != null));

        static string Named(string kind, Element e) => "[" + kind + (string.IsNullOrEmpty(e.StyleId) ? "" : " " + e.StyleId) + "]";

        static string Field(Element e, string text) => ((Placeholder(e) is string p && p.Length > 0 ? p + ": " : "") + text).Trim() + (e is VisualElement v && v.IsFocused ? " (focused)" : "");

        string Describe(Element e, Line line)
        {
            string kind = null, own = null;
            switch (e)
            {
                case Label l: own = l.DisplayText; break;
                case Button b: kind = "[button]"; own = b.Text; break;
                case ImageButton ib: kind = Named("button", ib); break;
                case Entry en: kind = Named("entry", en); own = Field(en, en.Text); break;
                case Editor ed: kind = Named("entry", ed); own = Field(ed, ed.Text); break;
                case SearchBar sb: kind = Named("entry", sb); own = Field(sb, sb.Text); break;
                case Picker p:
                    var items = PickerItems(p);
                    kind = Named("picker", p);
                    own = Field(p, "items " + string.Join(" | ", items) + ", selected: " + (p.SelectedIndex >= 0 && p.SelectedIndex < items.Count ? items[p.SelectedIndex] : ""));
                    break;
                case Switch s: kind = "[switch]"; own = s.IsToggled ? "on" : "off"; break;
                case CheckBox c: kind = "[switch]"; own = c.IsChecked ? "on" : "off"; break;
                case WebView w: kind = "[web]"; own = (w.Source as UrlWebViewSource)?.Url; break;
                case ActivityIndicator a: kind = a.IsRunning ? "[busy]" : null; break;
                case ToolbarItem t: kind = "[toolbar]"; own = t.Text; break;
                case SwipeItem si: kind = "[swipe]"; own = si.Text; break;
                case MenuItem m: kind = "[menu]"; own = m.Text; break;
                case Image _: kind = "[image]"; break;
                case DatePicker dp: kind = "[date]"; own = dp.Date.ToString(dp.Format, CultureInfo.GetCultureInfo("de-AT")); break;
                case TimePicker tp: kind = "[time]"; own = DateTime.Today.Add(tp.Time).ToString(tp.Format, CultureInfo.InvariantCulture); break;
                case Mapsui.UI.Forms.MapView map: kind = "[map]"; own = string.Join(", ", map.Pins.Select(p => FormattableString.Invariant($"pin {p.Label} {p.Position.Latitude},{p.Position.Longitude}"))); break;
            }
            line.Own = Flat(own);
            line.Tappable = Tappable(e);
            if (line.Tappable && string.IsNullOrWhiteSpace(line.Own))
            {
                line.Inner = string.Join(" | ", Texts(e));
            }
            if (!line.Tappable && (string.IsNullOrWhiteSpace(line.Own) && kind == null || e is Image))
            {
                return null;
            }
            var display = line.Own.Length > 0 ? line.Own : line.Inner ?? "";
            if (line.Own.Length == 0 && display.Length > 60)
            {
                display = display.Substring(0, 57) + "...";
            }
            return ((kind ?? "") + " " + display).Trim() + (line.Tappable ? " (tap)" : "") + (e is VisualElement v && !v.IsEnabled ? " (disabled)" : "");
        }

        static bool Holds(Element outer, Element inner)
        {
            for (; inner != null && inner != outer; inner = inner.Parent)
            {
            }
            return inner != null;
        }

        // What a phone shows of a vertical ScrollView scrolled to an element: that element and what follows it.
        static bool Shown(Element e, ScrollView scroll)
        {
            for (; e != null && e != scroll; e = e.Parent)
            {
                if (e is VisualElement v && !v.IsVisible)
                {
                    return false;
                }
            }
            return e != null;
        }

        /// <summary>
        /// While a visible ScrolledTo target is pending, elements not containing it are skipped
        /// until it is reached, so a scrolled view lists only it and what follows; children of a
        /// printed tappable line are indented one level.
        /// </summary>
        void Walk(Element e, int depth, StringBuilder screen, List<Line> list)
        {
            foreach (var c in Children(e))
            {
                if (scrolledTo != null && !Holds(c, scrolledTo))
                {
                    continue;
                }
                if (scrolledTo == c)
                {
                    scrolledTo = null;
                }
                if (c is ScrollView sv && sv.Orientation == ScrollOrientation.Vertical && Shown(sv.ScrolledTo, sv))
                {
                    scrolledTo = sv.ScrolledTo;
                }
                var line = new Line { Element = c };
                var text = Describe(c, line);
                if (text != null)
                {
                    line.Text = text;
                    list.Add(line);
                    screen.Append(list.Count.ToString().PadLeft(2)).Append(' ').Append(new string(' ', 2 * depth)).AppendLine(text);
                }
                Walk(c, text != null && line.Tappable ? depth + 1 : depth, screen, list);
            }
        }

        string Render(List<Line> list)
        {
            var screen = new StringBuilder();
            var page = CurrentPage(out var modal);
            if (page == null)
            {
                screen.AppendLine("== (no page) ==");
            }
            else
            {
                screen.AppendLine("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) + (modal ? " (modal)" : "") + " ==");
                if (!modal && Application.Current.MainPage is Shell shell && shell.CurrentItem != null && shell.CurrentItem.Items.Count > 1 && Shell.GetTabBarIsVisible(page))
                {
                    screen.AppendLine("tabs: " + string.Join(" | ", shell.CurrentItem.Items.Select(s => s.Title + (s == shell.CurrentItem.CurrentItem ? "*" : ""))));
                }
                scrolledTo = null;
                Walk(page, 0, screen, list);
            }
            lock (pending)
            {
                foreach (var alert in pending)
                {
                    if (alert is AlertArguments a)
                    {
                        screen.AppendLine("ALERT " + a.Title + ": " + a.Message + Buttons(a.Accept, a.Cancel));
                    }
                    else if (alert is ActionSheetArguments s)
                    {
                        screen.AppendLine("ACTION SHEET " + s.Title + ":" + Buttons((s.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { s.Destruction, s.Cancel }).ToArray()));
                    }
                }
            }
            return screen.ToString();
        }

        static string Buttons(params string[] buttons) => string.Concat(buttons.Where(b => b != null).Select(b => " [" + b + "]"));

        /// <summary>
        /// If rendering throws, the error is reported and the old numbered lines stay in use;
        /// output happens only when the screen changed, which the "screen" command forces by
        /// clearing shown.
        /// </summary>
        void Show()
        {
            var list = new List<Line>();
            string screen = null;
            Guard(() => screen = Render(list));
            if (screen == null)
            {
                return;
            }
            lines = list;
            if (screen != shown)
            {
                shown = screen;
                tee.Write(screen);
            }
        }
    }
}
