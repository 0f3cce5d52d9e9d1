/*
 * Lets a caller inspect and operate the running WPF application's own UI, and reports every
 * outcome as a UiResult with an error code in place of an exception. Each UI operation passes its
 * work to OnUi, which runs it on the application dispatcher and turns any exception into a FAILED
 * result. View models are found through OpenViewModels and FindViewModel, then read through
 * ReadPath and written through ConvertTo using reflection. Controls are numbered by walking the
 * visual tree in Addressed and reached again by FindElement. Wait polls Get until a value matches,
 * and TailLog reads log files without touching the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EvtaRia.Controls.TabsControl;
using EvtaRia.ViewModels;

namespace EvtaRia.Automation
{
    /// <summary>Outcome of an automation call: Ok or an error code, a message and named data.</summary>
    public sealed class UiResult
    {
        /// <summary>
        /// Only Success sets this, so every result built by Fail reports false.
        /// </summary>
        public bool Ok { get; private set; }
        public string Error { get; private set; }
        public string Message { get; private set; }
        /// <summary>
        /// Starts empty on each result; With writes through the indexer, so a repeated key
        /// overwrites the earlier value.
        /// </summary>
        public Dictionary<string, object> Data { get; } = new Dictionary<string, object>();

        public static UiResult Success(string message = null) => new UiResult { Ok = true, Message = message };
        public static UiResult Fail(string error, string message) => new UiResult { Error = error, Message = message };

        /// <summary>
        /// Returns the same instance so calls can chain, as in Success().With("path",
        /// file).With("dpiScale", dpi).
        /// </summary>
        public UiResult With(string key, object value)
        {
            Data[key] = value;
            return this;
        }
    }

    /// <summary>
    /// Drives this process's own UI for testing: the open dialog view models (their properties and
    /// commands, addressed by type name or #index; the last one is the topmost) and the clickable
    /// controls of the main window (addressed as @Name or @Type:n). Every UI access runs on the
    /// dispatcher. Collections are cut off at 25 items, ending with "...(truncated)".
    /// </summary>
    public static class UiAutomation
    {
        /// <summary>
        /// Cap keeps this many entries and replaces the next one with the truncation marker, so a
        /// capped list holds at most 26 entries.
        /// </summary>
        private const int MaxItems = 25;

        /// <summary>Turns a text parameter into the object a command or property expects (owner, text).</summary>
        public static Func<object, string, object> ParameterResolver { get; set; }

        public static Task<UiResult> Tree(bool includeProperties) => OnUi(() =>
        {
            // Indexes follow OpenViewModels order, so the index reported here is the one "#n"
            // addressing in FindViewModel accepts.
            var nodes = OpenViewModels().Select((vm, i) => (object)Describe(vm, i, includeProperties)).ToList();
            return UiResult.Success().With("nodes", nodes);
        });

        public static Task<UiResult> Clickables(string scope, bool includeHidden) => OnUi(() =>
        {
            // With no scope the whole main window is searched; otherwise only the view of the view
            // model that FindViewModel picks.
            var root = scope == null ? Application.Current?.MainWindow : FindViewModel(scope)?.Control;
            if (root == null) return UiResult.Fail("NOT_FOUND", "No view model called '" + scope + "'.");
            // Addresses are assigned over the whole subtree before hidden elements are filtered
            // out, so hidden controls still advance the @Type:n counters.
            var items = Addressed(root).Where(e => includeHidden || e.element.IsVisible).Select(e => (object)new Dictionary<string, object>
            {
                ["address"] = e.address, ["type"] = e.element.GetType().Name, ["enabled"] = e.element.IsEnabled,
                ["visible"] = e.element.IsVisible, ["hitTestable"] = IsHitTestable(e.element), ["text"] = TextOf(e.element)
            });
            return UiResult.Success().With("elements", Cap(items));
        });

        public static Task<UiResult> Click(string address) => OnUi(() =>
        {
            var element = FindElement(address);
            if (element == null) return UiResult.Fail("NOT_FOUND", "No element '" + address + "'.");
            // Hidden or disabled elements are refused before any automation pattern is tried.
            if (!element.IsVisible || !element.IsEnabled) return UiResult.Fail("NOT_CLICKABLE", address + " is hidden or disabled.");
            // Clicking goes through automation patterns instead of mouse input: Invoke is tried
            // first, then Toggle, then SelectionItem, and the first one the peer supports is used.
            var peer = UIElementAutomationPeer.CreatePeerForElement(element);
            if (peer?.GetPattern(PatternInterface.Invoke) is IInvokeProvider invoke) invoke.Invoke();
            else if (peer?.GetPattern(PatternInterface.Toggle) is IToggleProvider toggle) toggle.Toggle();
            else if (peer?.GetPattern(PatternInterface.SelectionItem) is ISelectionItemProvider select) select.Select();
            else return UiResult.Fail("NOT_CLICKABLE", address + " has no click action.");
            return UiResult.Success("Clicked " + address + ".");
        });

        public static Task<UiResult> TypeInto(string address, string text, bool replace) => OnUi(() =>
        {
            // A null result matches none of the type patterns, so the separate null case is what
            // reports NOT_FOUND.
            switch (FindElement(address))
            {
                // Without replace the text is appended to what the box already holds.
                case TextBox box: box.Text = replace ? text : box.Text + text; break;
                case PasswordBox box: box.Password = replace ? text : box.Password + text; break;
                case null: return UiResult.Fail("NOT_FOUND", "No element '" + address + "'.");
                default: return UiResult.Fail("NOT_TEXT", address + " is not a text or password box.");
            }
            return UiResult.Success();
        });

        public static Task<UiResult> Get(string target, string path) => OnUi(() =>
        {
            var vm = FindViewModel(target);
            if (vm == null) return UiResult.Fail("NOT_FOUND", "No view model '" + target + "'.");
            // The value goes through Plain, so a collection comes back as a capped list of
            // invariant-culture strings.
            return ReadPath(vm, path, out var value, out var error) ? UiResult.Success().With("value", Plain(value)).With("target", vm.GetType().Name)
                : UiResult.Fail("BAD_PATH", error);
        });

        public static Task<UiResult> Set(string target, string path, object value) => OnUi(() =>
        {
            var vm = FindViewModel(target);
            if (vm == null) return UiResult.Fail("NOT_FOUND", "No view model '" + target + "'.");
            // The path is split at its last dot: for "Order.Lines[0].Qty" the owner is read
            // through ReadPath("Order.Lines[0]") and "Qty" is set on it; a path with no dot sets a
            // property of the view model itself.
            int dot = path?.LastIndexOf('.') ?? -1;
            object owner = vm;
            if (dot > 0 && !ReadPath(vm, path.Substring(0, dot), out owner, out var error)) return UiResult.Fail("BAD_PATH", error);
            // Only the last segment is looked up as a public instance property, so that segment
            // cannot carry an [index].
            var property = owner?.GetType().GetProperty(path.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public);
            if (property == null || !property.CanWrite) return UiResult.Fail("BAD_PATH", "No writable property '" + path + "'.");
            try
            {
                // ConvertTo is passed the view model rather than the owner, so ParameterResolver
                // always sees the view model.
                property.SetValue(owner, ConvertTo(value, property.PropertyType, vm));
            }
            catch (Exception e)
            {
                // Errors from conversion or from the setter, including those reflection wraps, are
                // reported by their innermost message.
                return UiResult.Fail("BAD_VALUE", e.GetBaseException().Message);
            }
            // The property is read back after setting, so the reply shows what the setter actually
            // stored.
            return UiResult.Success().With("value", Plain(property.GetValue(owner)));
        });

        public static Task<UiResult> Invoke(string target, string commandName, object parameter) => OnUi(() =>
        {
            var vm = FindViewModel(target);
            if (vm == null) return UiResult.Fail("NOT_FOUND", "No view model '" + target + "'.");
            // Unlike Get and Set, this lookup also finds non-public properties; a null name
            // becomes "", which matches no property and leads to NOT_FOUND.
            var property = vm.GetType().GetProperty(commandName ?? "", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (!(property?.GetValue(vm) is ICommand command)) return UiResult.Fail("NOT_FOUND", vm.GetType().Name + " has no command '" + commandName + "'.");
            // Only string parameters go through ParameterResolver, and its result is used even
            // when it is null; other values pass unchanged.
            var argument = parameter is string text && ParameterResolver != null ? ParameterResolver(vm, text) : parameter;
            // CanExecute is checked with the same argument that Execute will receive.
            if (!command.CanExecute(argument)) return UiResult.Fail("CANNOT_EXECUTE", commandName + " cannot execute now.");
            command.Execute(argument);
            return UiResult.Success("Invoked " + commandName + " on " + vm.GetType().Name + ".");
        });

        public static async Task<UiResult> Wait(string target, string path, string expected, int timeoutSeconds)
        {
            // The timeout is clamped: zero or less means 10 seconds, and anything above 60 becomes
            // 60, so 90 waits at most 60.
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds <= 0 ? 10 : Math.Min(timeoutSeconds, 60));
            UiResult last;
            do
            {
                // Each poll is a separate dispatcher call, so the UI can update between polls.
                last = await Get(target, path);
                // The match is ordinal on the invariant text form, so a bool true must be expected
                // as "True".
                if (last.Ok && string.Equals(Text(last.Data["value"]), expected, StringComparison.Ordinal)) return last;
                // Each pass reads before it checks the clock, so at least one read happens even
                // when the deadline has already passed.
                await Task.Delay(200);
            } while (DateTime.UtcNow < end);
            // "last" carries the last value read, or the failure message when the last read
            // failed.
            return UiResult.Fail("TIMEOUT", "'" + path + "' did not become '" + expected + "'.").With("last", last.Ok ? last.Data["value"] : last.Message);
        }

        public static Task<UiResult> Screenshot(string folder, string prefix, string mode, int scale) => OnUi(() =>
        {
            var window = Application.Current?.MainWindow;
            if (window == null || !(window.Content is FrameworkElement content)) return UiResult.Fail("NO_WINDOW", "The main window is not available.");
            // Scale is clamped to 1 through 4.
            scale = Math.Max(1, Math.Min(4, scale));
            // The horizontal DPI scale is used for both axes. At 150% (1.5) and scale 2, 800×600
            // content gives a 2400×1800 bitmap at 288 DPI.
            double dpi = VisualTreeHelper.GetDpi(window).DpiScaleX;
            var bitmap = new RenderTargetBitmap((int)(content.ActualWidth * dpi * scale), (int)(content.ActualHeight * dpi * scale), 96 * dpi * scale, 96 * dpi * scale, PixelFormats.Pbgra32);
            // The window's Content is rendered, not the window itself, so the window frame is not
            // in the image.
            bitmap.Render(content);
            Directory.CreateDirectory(folder);
            // Local time down to milliseconds with invariant formatting, so names sort by capture
            // time.
            string file = Path.Combine(folder, prefix + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture) + ".png");
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(file)) encoder.Save(stream);
            // windowRect is in device-independent units while the image is in pixels; dpiScale
            // relates the two.
            return UiResult.Success().With("path", file).With("dpiScale", dpi)
                .With("windowRect", new Dictionary<string, object> { ["left"] = window.Left, ["top"] = window.Top, ["width"] = window.ActualWidth, ["height"] = window.ActualHeight });
        });

        /// <summary>The last lines of the newest log file, and how many of them look like errors.</summary>
        public static UiResult TailLog(string logsDirectory, int lines)
        {
            // Defaults to 50 lines when zero or negative, with at most 500.
            lines = lines <= 0 ? 50 : Math.Min(lines, 500);
            // The newest file by last write time is taken, whatever its extension.
            var file = Directory.Exists(logsDirectory)
                ? new DirectoryInfo(logsDirectory).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
            if (file == null) return UiResult.Fail("NO_LOG", "No log file in " + logsDirectory + ".");
            string[] all;
            // FileShare.ReadWrite lets this read a file that a logger still holds open for
            // writing.
            using (var reader = new StreamReader(new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                all = reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            var tail = all.Skip(Math.Max(0, all.Length - lines)).ToList();
            // A line counts once if it contains "error" in any case, or "Exception" or "[ERR]"
            // exactly as written.
            int errors = tail.Count(l => l.IndexOf("error", StringComparison.OrdinalIgnoreCase) >= 0 || l.Contains("Exception") || l.Contains("[ERR]"));
            return UiResult.Success().With("file", file.FullName).With("lines", tail).With("errorCount", errors);
        }

        private static Task<UiResult> OnUi(Func<UiResult> action)
        {
            // Without an Application there is no dispatcher, and a NO_WINDOW result is returned as
            // an already completed task.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null) return Task.FromResult(UiResult.Fail("NO_WINDOW", "There is no UI in this process."));
            return dispatcher.InvokeAsync(() =>
            {
                // Any exception inside the action becomes a FAILED result, so callers awaiting the
                // task get a UiResult rather than an exception.
                try { return action(); }
                catch (Exception e) { return UiResult.Fail("FAILED", e.GetBaseException().Message); }
            }).Task;
        }

        /// <summary>Tabs not on screen first, then every view model met walking the window (overlays come last, so the last is on top).</summary>
        private static List<DialogViewModel> OpenViewModels()
        {
            var found = new List<DialogViewModel>();
            var window = Application.Current?.MainWindow;
            if (window == null) return found;
            var shown = new List<DialogViewModel>();
            // The walk starts at the window and goes parent before child; many elements inherit
            // the same DataContext, so each view model is added once, on first sight.
            Walk(window, d => { if (d is FrameworkElement f && f.DataContext is DialogViewModel vm && !shown.Contains(vm)) shown.Add(vm); });
            // Tabs whose view is not in the visual tree are listed first, and the selected tab's
            // view model is already in shown, so it is not listed twice.
            if ((window.DataContext as TabbedWindowViewModel)?.TabControl is TabControl tabs)
                found.AddRange(tabs.Items.OfType<ChromeTabItem>().Select(t => t.ViewModel).Where(vm => !shown.Contains(vm)));
            found.AddRange(shown);
            return found;
        }

        private static DialogViewModel FindViewModel(string target)
        {
            var all = OpenViewModels();
            // An empty target means the last view model, which is the topmost one.
            if (string.IsNullOrEmpty(target)) return all.LastOrDefault();
            // "#2" is the third entry of OpenViewModels; a non-number or an index out of range
            // gives null.
            if (target.StartsWith("#")) return int.TryParse(target.Substring(1), out int i) && i >= 0 && i < all.Count ? all[i] : null;
            // Matched on the short type name in any case; when several view models share a type,
            // the first wins, so a hidden tab beats one on screen.
            return all.FirstOrDefault(vm => string.Equals(vm.GetType().Name, target, StringComparison.OrdinalIgnoreCase));
        }

        private static Dictionary<string, object> Describe(DialogViewModel vm, int index, bool includeProperties)
        {
            var node = new Dictionary<string, object> { ["index"] = index, ["type"] = vm.GetType().Name, ["title"] = vm.Title };
            var properties = new Dictionary<string, object>();
            var commands = new List<object>();
            // Only readable properties without index parameters are considered.
            foreach (var p in vm.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                object value;
                // A property whose getter throws is skipped.
                try { value = p.GetValue(vm); } catch (Exception) { continue; }
                // Commands are always listed, but other values only when asked for;
                // DependencyObject values such as controls are left out.
                if (value is ICommand command) commands.Add(new Dictionary<string, object> { ["name"] = p.Name, ["canExecute"] = SafeCanExecute(command) });
                else if (includeProperties && !(value is DependencyObject)) properties[p.Name] = Plain(value);
            }
            node["commands"] = commands;
            if (includeProperties) node["properties"] = properties;
            return node;
        }

        private static bool SafeCanExecute(ICommand command)
        {
            // canExecute is evaluated with a null parameter, and a CanExecute that throws counts
            // as false.
            try { return command.CanExecute(null); } catch (Exception) { return false; }
        }

        /// <summary>A value as JSON-friendly data: text for scalars, a capped list for collections.</summary>
        private static object Plain(object value) =>
            value == null || value is string || value is bool || value.GetType().IsPrimitive || value is decimal ? value
            : value is IEnumerable list ? Cap(list.Cast<object>().Select(Text)) : Text(value);

        private static string Text(object value) => value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);

        private static List<object> Cap(IEnumerable<object> items)
        {
            // Taking one more than MaxItems detects overflow without enumerating everything: 30
            // items give 26, the 26th becomes the marker; exactly 25 stay as they are.
            var list = items.Take(MaxItems + 1).ToList();
            if (list.Count > MaxItems) list[MaxItems] = "...(truncated)";
            return list;
        }

        private static bool ReadPath(object root, string path, out object value, out string error)
        {
            value = root;
            error = null;
            // "Items[2].Name" reads Items, takes its element 2, then reads Name; empty segments
            // are skipped, so a null or empty path returns the root itself.
            foreach (var part in (path ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int bracket = part.IndexOf('[');
                string name = bracket < 0 ? part : part.Substring(0, bracket);
                // A null value in the middle of the path leaves property null, so the error names
                // the segment that could not be read.
                var property = value?.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                if (property == null) { error = "No property '" + name + "' in '" + path + "'."; return false; }
                // A getter that throws is not caught here; the exception surfaces as FAILED
                // through OnUi.
                value = property.GetValue(value);
                if (bracket < 0) continue;
                // TrimEnd turns "2]" into "2"; a negative or too large index yields null from
                // ElementAtOrDefault rather than an error.
                if (!int.TryParse(part.Substring(bracket + 1).TrimEnd(']'), out int index) || !(value is IEnumerable items))
                { error = "Bad index in '" + part + "'."; return false; }
                value = items.Cast<object>().ElementAtOrDefault(index);
            }
            return true;
        }

        private static object ConvertTo(object value, Type type, object owner)
        {
            // Null and values already assignable to the property type are returned unchanged.
            if (value == null || type.IsInstanceOfType(value)) return value;
            // Nullable types are converted through their underlying type, so "5" becomes an int
            // for an int? property.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string text)
            {
                // For text, ParameterResolver is tried first, and its result is used only if it
                // fits the property type.
                var resolved = ParameterResolver?.Invoke(owner, text);
                if (resolved != null && type.IsInstanceOfType(resolved)) return resolved;
                // Enum names are parsed in any case.
                if (target.IsEnum) return Enum.Parse(target, text, true);
                // Invariant culture means "1.5" converts to 1.5 regardless of the user's locale.
                return TypeDescriptor.GetConverter(target).ConvertFromString(null, CultureInfo.InvariantCulture, text);
            }
            // Non-text values go through Enum.ToObject for enums and ChangeType otherwise, so a
            // long 3 becomes an int 3.
            return target.IsEnum ? Enum.ToObject(target, value) : System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        private static void Walk(DependencyObject node, Action<DependencyObject> visit)
        {
            visit(node);
            // Depth-first pre-order: each node is visited before its children, which gives
            // Addressed its tree-order numbering.
            for (int i = 0, n = VisualTreeHelper.GetChildrenCount(node); i < n; i++) Walk(VisualTreeHelper.GetChild(node, i), visit);
        }

        private static bool IsClickable(DependencyObject d) =>
            d is ButtonBase || d is System.Windows.Controls.MenuItem || d is Selector || d is TextBox || d is PasswordBox || d is ListBoxItem;

        /// <summary>Clickable elements with their addresses: @Name when named, else @Type:n (n counts that type from 1, in tree order).</summary>
        private static List<(string address, FrameworkElement element)> Addressed(DependencyObject root)
        {
            var result = new List<(string, FrameworkElement)>();
            var counts = new Dictionary<string, int>();
            Walk(root, d =>
            {
                if (!(d is FrameworkElement e) || !IsClickable(d)) return;
                string type = e.GetType().Name;
                // Every clickable element of the type advances the counter, named or not: a named
                // Button followed by an unnamed one gives @Name, then @Button:2.
                counts[type] = counts.TryGetValue(type, out int n) ? n + 1 : 1;
                // Two elements with the same Name get the same address, and FindElement returns
                // the first.
                result.Add((string.IsNullOrEmpty(e.Name) ? "@" + type + ":" + counts[type] : "@" + e.Name, e));
            });
            return result;
        }

        private static FrameworkElement FindElement(string address)
        {
            var window = Application.Current?.MainWindow;
            if (window == null || string.IsNullOrEmpty(address)) return null;
            // The "@" is optional, and addresses are matched in any case.
            if (!address.StartsWith("@")) address = "@" + address;
            // When nothing matches, the default tuple yields a null element.
            return Addressed(window).FirstOrDefault(e => string.Equals(e.address, address, StringComparison.OrdinalIgnoreCase)).element;
        }

        private static bool IsHitTestable(FrameworkElement element)
        {
            if (!element.IsVisible || !(Window.GetWindow(element) is Window window)) return false;
            // The element's centre is moved into window coordinates so the window's own hit test
            // can be used.
            var center = element.TranslatePoint(new Point(element.ActualWidth / 2, element.ActualHeight / 2), window);
            // Walking up from the hit element succeeds when the hit lands on the element or inside
            // it; an overlay covering the centre makes this false.
            for (var hit = window.InputHitTest(center) as DependencyObject; hit != null; hit = VisualTreeHelper.GetParent(hit))
                if (hit == element) return true;
            return false;
        }

        /// <summary>
        /// Text is the header for headered items controls, the content only when it is a string or
        /// a TextBlock, the text of a TextBox, and otherwise null.
        /// </summary>
        private static string TextOf(FrameworkElement element) => element switch
        {
            HeaderedItemsControl h => Text(h.Header),
            ContentControl c => c.Content as string ?? (c.Content as TextBlock)?.Text,
            TextBox t => t.Text,
            _ => null
        };
    }
}
