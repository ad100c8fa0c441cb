// Stand-in for the phone's renderer and touch screen: the main loop (UI thread), the console screen and its commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
    public static partial class Screen
    {
        // ---- main loop: one thread whose SynchronizationContext runs posted work in order ----
        static readonly object _lock = new object();
        static readonly Queue<Action> _queue = new Queue<Action>();
        static Thread _thread;
        static bool _executing;
        static DateTime _lastActivity = DateTime.UtcNow;
        static int _httpInFlight;

        sealed class LoopContext : SynchronizationContext
        {
            /// <summary>
            /// Queues the callback on the main loop thread in arrival order, where the base
            /// SynchronizationContext.Post hands it to the thread pool.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
            /// <summary>
            /// The base Send runs the callback at once on the caller's thread. This one does that
            /// only when already on the main loop; otherwise it queues the callback there, blocks
            /// until it finishes and rethrows on the caller any exception it raised.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state)
            {
                if (OnMainThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    Enqueue(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
                    done.Wait();
                    if (error != null) throw error;
                }
            }
            /// <summary>
            /// Returns this same instance, where the base CreateCopy makes a new
            /// SynchronizationContext, so copies still post to this loop.
            /// </summary>
            public override SynchronizationContext CreateCopy() => this;
        }

        internal static bool OnMainThread => Thread.CurrentThread == _thread;

        static void EnsureLoop()
        {
            lock (_lock)
            {
                if (_thread != null) return;
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
                _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                _thread.Start();
            }
        }

        static void Enqueue(Action a)
        {
            EnsureLoop();
            lock (_lock) { _queue.Enqueue(a); _lastActivity = DateTime.UtcNow; Monitor.PulseAll(_lock); }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            while (true)
            {
                Action a;
                lock (_lock)
                {
                    while (_queue.Count == 0) Monitor.Wait(_lock);
                    a = _queue.Dequeue();
                    _executing = true;
                }
                try { a(); }
                catch (Exception e) { Print($"ERROR {e.GetType().Name}: {e.Message}"); Console.Error.WriteLine(e); }
                finally { lock (_lock) { _executing = false; _lastActivity = DateTime.UtcNow; } }
            }
        }

        public static void Post(Action action) => Enqueue(action);

        // Counts HttpClient requests in flight (the runtime's "HttpHandlerDiagnosticListener" start/stop events).
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener l)
            {
                if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this, (Func<string, object, object, bool>)((n, a, b) => true));
            }
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref _httpInFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") { Interlocked.Decrement(ref _httpInFlight); lock (_lock) _lastActivity = DateTime.UtcNow; }
            }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300), Cap = TimeSpan.FromSeconds(30);

        static int BusyPoolThreads()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int available, out _);
            return max - available;
        }

        // Idle: nothing queued or running on the main loop, no HTTP request in flight, no more thread-pool work than
        // before the command, and all that for 300 ms (at most 30 s).
        static void WaitIdle(int poolBaseline)
        {
            if (OnMainThread) return;
            var start = DateTime.UtcNow;
            while (DateTime.UtcNow - start < Cap)
            {
                Thread.Sleep(20);
                lock (_lock)
                {
                    if (_queue.Count > 0 || _executing || Volatile.Read(ref _httpInFlight) > 0
                        || ThreadPool.PendingWorkItemCount > 0 || BusyPoolThreads() > poolBaseline) { _lastActivity = DateTime.UtcNow; continue; }
                    if (DateTime.UtcNow - _lastActivity >= Quiet) return;
                }
            }
        }

        // ---- output ----
        static readonly List<string> _printed = new List<string>();

        public static void Print(string line)
        {
            lock (_printed)
            {
                _printed.Add(line);
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        public static string DeviceFolder
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("HELPDESK_DEVICE");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".helpdesk-device");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        // ---- alerts and prompts ----
        sealed class Alert
        {
            public string[] Buttons;
            public string Line;
            public TaskCompletionSource<string> Done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
        static readonly List<Alert> _alerts = new List<Alert>();
        static TaskCompletionSource<string> _prompt;

        public static Task<string> AlertAsync(string title, string message, params string[] buttons)
        {
            var a = new Alert { Buttons = (buttons ?? new string[0]).Where(b => b != null).ToArray() };
            if (a.Buttons.Length == 0) a.Buttons = new[] { "OK" };
            a.Line = AlertLine(title, message, a.Buttons);
            lock (_alerts) _alerts.Add(a);
            Print(a.Line);
            return a.Done.Task;
        }

        static string AlertLine(string title, string message, string[] buttons) =>
            $"ALERT {title}{(message == null ? "" : ": " + message)} [{string.Join("|", buttons)}]";

        public static Task<string> PromptAsync(string question)
        {
            var p = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_alerts) _prompt = p;
            Print("PROMPT " + question);
            return p.Task;
        }

        public static event Action<IDictionary<string, object>> Push;

        static volatile bool _closed;
        public static void Close()
        {
            if (_closed) return;
            _closed = true;
            Print("(the app closed)");
        }

        internal static VisualElement FocusOwner;

        // ---- running ----
        public static bool Interactive { get; set; } = true;

        public static void Load(Application app)
        {
            _closed = false;
            Application.Current = app;
            int pool = BusyPoolThreads();
            Post(() => { app.SendStart(); app.Show(); });
            WaitIdle(pool);
            if (!Interactive) return;
            while (!_closed)
            {
                var line = Console.In.ReadLine();
                if (line == null) break;
                bool prompting;
                lock (_alerts) prompting = _prompt != null;
                if (!prompting && line.Trim() == "quit") break;
                Execute(line);
            }
        }

        public static string Execute(string command)
        {
            int mark;
            lock (_printed) mark = _printed.Count;
            int pool = BusyPoolThreads();
            TaskCompletionSource<string> prompt;
            lock (_alerts) { prompt = _prompt; _prompt = null; }
            if (prompt != null) Post(() => prompt.TrySetResult(string.IsNullOrWhiteSpace(command) ? null : command.Trim()));
            else Post(() => Run(command ?? ""));
            WaitIdle(pool);
            lock (_printed) return string.Join("\n", _printed.Skip(mark));
        }

        public static void Reset()
        {
            lock (_lock) _queue.Clear();
            lock (_alerts) { _alerts.Clear(); _prompt = null; }
            lock (_printed) _printed.Clear();
            Application.Current = null;
            FocusOwner = null;
            Push = null;
            _closed = false;
        }

        static void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return;
            int sp = line.IndexOf(' ');
            string verb = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant(), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            var page = Application.Current?.TopPage;
            switch (verb)
            {
                case "show": Show(page); return;
                case "tap": TapCommand(page, rest); return;
                case "type":
                    {
                        var (r, text) = SplitRef(rest);
                        var e = Find(page, r);
                        if (e == null || Disabled(e, r)) return;
                        if (e is IScreenView sv && sv.ScreenType(text)) return;
                        if (!(e is InputView iv)) { Print($"?? \"{r}\" is not a text field"); return; }
                        iv.Focus(); iv.Text = text; iv.Unfocus();
                        return;
                    }
                case "pick":
                    {
                        var (r, text) = SplitRef(rest);
                        var e = Find(page, r);
                        if (e == null || Disabled(e, r)) return;
                        if (e is IScreenView sv && sv.ScreenPick(text)) return;
                        if (e is DatePicker dp)
                        {
                            if (DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) { dp.Focus(); dp.Date = d; dp.Unfocus(); }
                            else Print($"?? not a date (yyyy-MM-dd): {text}");
                            return;
                        }
                        if (e is Picker p)
                        {
                            var items = p.Choices.Cast<object>().ToList();
                            int i = items.FindIndex(o => string.Equals(p.DisplayOf(o), text, StringComparison.OrdinalIgnoreCase));
                            if (i < 0) Print($"?? no choice \"{text}\" in \"{r}\": {string.Join(", ", items.Select(p.DisplayOf))}");
                            else p.SelectedIndex = i;
                            return;
                        }
                        Print($"?? nothing to pick at \"{r}\"");
                        return;
                    }
                case "toggle":
                    {
                        var e = Find(page, Unquote(rest));
                        if (e == null || Disabled(e, Unquote(rest))) return;
                        if (e is IScreenView sv && sv.ScreenToggle()) return;
                        if (e is Switch s) { s.IsToggled = !s.IsToggled; return; }
                        Print($"?? \"{rest}\" is not a switch");
                        return;
                    }
                case "refresh":
                case "more":
                    {
                        var e = Find(page, Unquote(rest));
                        if (e == null) return;
                        if (!(e is IScreenView sv) || !(verb == "refresh" ? sv.ScreenRefresh() : sv.ScreenMore())) Print($"?? cannot {verb} \"{rest}\"");
                        return;
                    }
                case "back": Back(); return;
                case "answer":
                    {
                        Alert a;
                        lock (_alerts) a = _alerts.LastOrDefault();
                        if (a == null) { Print("?? no alert to answer"); return; }
                        var b = a.Buttons.FirstOrDefault(x => string.Equals(x.Trim(), Unquote(rest), StringComparison.OrdinalIgnoreCase));
                        if (b == null) { Print($"?? the alert has no button \"{rest}\": [{string.Join("|", a.Buttons)}]"); return; }
                        lock (_alerts) _alerts.Remove(a);
                        a.Done.TrySetResult(b);
                        return;
                    }
                case "push":
                    {
                        var data = new Dictionary<string, object>();
                        foreach (var kv in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        {
                            int eq = kv.IndexOf('=');
                            if (eq > 0) data[kv.Substring(0, eq)] = kv.Substring(eq + 1);
                        }
                        Push?.Invoke(data);
                        return;
                    }
                case "quit": Close(); return;
                default: Print($"?? unknown command \"{verb}\" (show, tap, type, pick, toggle, refresh, more, back, answer, push, quit)"); return;
            }
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }

        // REF TEXT: REF is "quoted words" or the first word.
        static (string, string) SplitRef(string rest)
        {
            if (rest.StartsWith("\""))
            {
                int end = rest.IndexOf('"', 1);
                if (end > 0) return (rest.Substring(1, end - 1), rest.Substring(end + 1).Trim());
            }
            int sp = rest.IndexOf(' ');
            return sp < 0 ? (rest, "") : (rest.Substring(0, sp), rest.Substring(sp + 1).Trim());
        }

        static void Back()
        {
            Alert a;
            lock (_alerts) a = _alerts.LastOrDefault();
            if (a != null) { lock (_alerts) _alerts.Remove(a); a.Done.TrySetResult(a.Buttons.Last()); return; }
            var app = Application.Current;
            if (app == null) return;
            var top = app.Modals.LastOrDefault();
            if (top != null) { if (!top.SendBackButtonPressed()) app.PopModal(); return; }
            if (app.MainPage == null || !app.MainPage.SendBackButtonPressed()) Close();
        }

        static void TapCommand(Page page, string rest)
        {
            var r = Unquote(rest);
            int sp = rest.LastIndexOf(' ');
            if (sp > 0 && int.TryParse(rest.Substring(sp + 1), out int n))
            {
                var name = Unquote(rest.Substring(0, sp));
                var list = FindQuiet(page, name);
                if (list is IScreenView lv)
                {
                    if (!lv.ScreenTapItem(n)) Print($"?? no item {n} in \"{rest.Substring(0, sp)}\"");
                    return;
                }
                // REF N, REF not a list: the Nth element of that name (the icon of row N)
                if (list != null && FindQuiet(page, name, n) is Element nth) { Tap(nth, rest); return; }
            }
            var e = Find(page, r);
            if (e != null) Tap(e, r);
        }

        // A person cannot touch a disabled element (or one inside a disabled layout): the screen says so.
        static bool Disabled(Element target, string r)
        {
            for (var e = target; e != null; e = e.Parent)
                if (e is VisualElement ve && !ve.IsEnabled) { Print($"?? \"{r}\" is disabled"); return true; }
            return false;
        }

        static void Tap(Element target, string r)
        {
            if (Disabled(target, r)) return;
            for (var e = target; e != null && !(e is Page); e = e.Parent)
            {
                if (e is IScreenView sv && sv.ScreenTap()) return;
                if (e is Button b) { b.SendClicked(); return; }
                if (e is ImageButton ib) { ib.SendClicked(); return; }
                if (e is InputView iv && e == target) { iv.Focus(); return; }
                if (e is View v && v.GesturesIfAny is IList<GestureRecognizer> gs && gs.OfType<TapGestureRecognizer>().Any())
                {
                    foreach (var t in gs.OfType<TapGestureRecognizer>().ToList()) t.SendTapped(v);
                    return;
                }
            }
            if (_itemOf.TryGetValue(target, out var item) && item.list.ScreenTapItem(item.n)) return;
            Print($"?? nothing to tap at \"{r}\"");
        }

        static bool Tappable(Element e) =>
            e is Button || e is ImageButton || (e is View v && v.GesturesIfAny?.OfType<TapGestureRecognizer>().Any() == true);

        // ---- the visible tree ----
        static IEnumerable<Element> Children(Element e)
        {
            if (e is IScreenView sv && sv.ScreenChildren is IEnumerable<Element> kids) return kids;
            return e.LogicalChildren.OfType<VisualElement>();
        }

        static bool Visible(Element e) => !(e is VisualElement ve) || ve.IsVisible;

        static readonly Dictionary<Element, (IScreenView list, int n)> _itemOf = new Dictionary<Element, (IScreenView, int)>();

        // Every visible element (with list items' views) in order, depth-first.
        static IEnumerable<Element> Walk(Element e)
        {
            if (e == null || !Visible(e)) yield break;
            yield return e;
            if (e is IScreenView sv && sv.ScreenItems is IList<View> items)
                for (int i = 0; i < items.Count; i++)
                    foreach (var x in Walk(items[i])) { _itemOf[x] = (sv, i + 1); yield return x; }
            foreach (var c in Children(e).ToList()) foreach (var x in Walk(c)) yield return x;
        }

        internal static string TextOf(Element e)
        {
            if (e is IScreenView sv && sv.ScreenText is string st) return st;
            switch (e)
            {
                case Label l: return l.FormattedText != null ? l.FormattedText.ToString() : l.Text;
                case Button b: return string.IsNullOrEmpty(b.Text) ? b.ImageSource?.ToString() : b.Text;
                case Entry en when en.IsPassword: return string.IsNullOrEmpty(en.Text) ? "" : new string('*', 4);
                case InputView iv: return iv.Text ?? "";
                case Switch s: return s.IsToggled ? "on" : "off";
                case DatePicker dp: return dp.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case Picker p: return p.SelectedIndex >= 0 ? p.DisplayOf(p.SelectedItem) : "";
                case Image i: return i.Source?.ToString();
                case ImageButton ib: return ib.Source?.ToString();
                default: return null;
            }
        }

        static string HintOf(Element e) =>
            e is InputView iv && !string.IsNullOrEmpty(iv.Placeholder) ? iv.Placeholder : e is Picker p && !string.IsNullOrEmpty(p.Title) ? p.Title : null;

        static Element FindQuiet(Element root, string r, int nth = 1)
        {
            if (root == null || string.IsNullOrEmpty(r)) return null;
            _itemOf.Clear();
            var all = Walk(root).ToList();
            var name = r.TrimStart('#');
            if (nth > 1) return all.Where(e => e.StyleId == name).ElementAtOrDefault(nth - 1);
            return all.FirstOrDefault(e => e.StyleId == name)
                ?? all.FirstOrDefault(e => string.Equals(TextOf(e)?.Trim(), r, StringComparison.OrdinalIgnoreCase) && !(e is Image))
                ?? all.FirstOrDefault(e => string.Equals(HintOf(e)?.Trim(), r, StringComparison.OrdinalIgnoreCase));
        }

        static Element Find(Element root, string r)
        {
            var e = FindQuiet(root, r);
            if (e == null) Print(string.IsNullOrEmpty(r) ? "?? which element?" : $"?? no \"{r}\" on the screen");
            return e;
        }

        static void Show(Page page)
        {
            if (page == null) { Print("(no page)"); return; }
            var nav = page.Parent as NavigationPage;
            Print($"{page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"")}{(nav != null && nav.StackDepth > 1 ? " (back: " + (nav.StackDepth - 1) + ")" : "")}");
            foreach (var c in Children(page).ToList()) ShowTree(c, 1);
            lock (_alerts) foreach (var a in _alerts) Print(a.Line);
        }

        static void ShowTree(Element e, int depth)
        {
            if (!Visible(e)) return;
            var sv = e as IScreenView;
            var items = sv?.ScreenItems;
            var text = TextOf(e);
            bool show = !string.IsNullOrEmpty(e.StyleId) || !string.IsNullOrEmpty(text) || Tappable(e) || sv != null
                || e is InputView || e is Switch || e is DatePicker || e is Picker;
            if (show)
            {
                var line = new string(' ', depth * 2) + e.GetType().Name;
                if (!string.IsNullOrEmpty(e.StyleId)) line += " #" + e.StyleId;
                if (text != null && (text.Length > 0 || e is InputView)) line += e is Label || e is Button || e is InputView || e is Picker ? " \"" + text.Replace("\n", "\\n") + "\"" : " " + text;
                if (HintOf(e) is string h) line += " (" + h + ")";
                if (Tappable(e)) line += " [tap]";
                if (e is VisualElement ve && !ve.IsEnabled) line += " [disabled]";
                Print(line);
                depth++;
            }
            if (items != null)
            {
                int n = 0;
                foreach (var it in items)
                {
                    n++;
                    var texts = Walk(it).Where(x => !(x is Image || x is ImageButton)).Select(TextOf).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                    Print(new string(' ', depth * 2) + $"[{n}] " + string.Join(" | ", texts.Select(t => t.Replace("\n", "\\n"))));
                }
            }
            foreach (var c in Children(e).ToList()) ShowTree(c, depth);
        }
    }
}
