/*
 * Exposes the bridge's UI-automation calls for the running WPF app: reading the element tree,
 * values, tabs, logs and screenshots, and acting by click, typing, command invocation, property
 * set, tab closing and real keystrokes. Most handlers forward to UiAutomation and pass its
 * UiResult through Result, which builds the JSON envelope and strips truncation markers. The
 * click, type, invoke and set handlers then await a read of the selected tab, and get, invoke and
 * set add an ambiguity note drawn from a fresh tree read. Work that touches the window, tabs or
 * view models runs on the UI thread through Marshal or RunOnDispatcher. PressKey gets its window
 * handle that way, then sends key events itself with short pauses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Mcp.Bridge;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvtaRia.Automation;
using EvtaRia.Controls.TabsControl;
using EvtaRia.ViewModels;

/// <summary>
/// Each handler is one bridge call; the work is done by
/// EvtaRia.Automation.UiAutomation driving our own process.
/// </summary>
internal static partial class AutomationBridge
{
    /// <summary>
    /// Installs ResolveParameter as the static hook on UiAutomation, so it applies to every later
    /// UiAutomation call in the process rather than to one handler.
    /// </summary>
    public static void ConfigureResolver()
    {
        UiAutomation.ParameterResolver = ResolveParameter;
    }

    /// <summary>
    /// Command parameters travel as text ("3", "Notes", "#26"). A command may expect
    /// the actual record, so look the text up by name among the owner's list-valued
    /// properties. Falls back to the raw string for commands that genuinely take one.
    /// </summary>
    private static object ResolveParameter(object owner, string text)
    {
        // Search order decides the winner: properties in reflection order, items in collection
        // order, and the first item with any public string property equal to the text, ignoring
        // case, is returned. For example, "notes" picks a record whose Name is "Notes".
        var hit = CollectListValuedProperties(owner)
            .Where(list => list.Count > 0)
            .SelectMany(list => list)
            .FirstOrDefault(item => HasMatchingName(item, text));
        if (hit != null) return hit;

        // No match, including an owner with no list-valued properties, leaves the parameter as the
        // original text.
        return text;
    }

    /// <summary>Cap on the items read from any one collection when resolving a parameter.</summary>
    private const int MaxItems = 2000;

    /// <summary>
    /// Builds one snapshot list per readable, non-indexed public property whose type is enumerable,
    /// with null elements dropped and at most MaxItems kept from each.
    /// </summary>
    private static List<List<object>> CollectListValuedProperties(object owner)
    {
        var collections = new List<List<object>>();
        foreach (var property in owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                     .Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
        {
            // String is skipped because it is enumerable as characters, and commands are skipped
            // as they are not record collections.
            if (property.PropertyType == typeof(string) ||
                typeof(ICommand).IsAssignableFrom(property.PropertyType) ||
                !typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                continue;

            // A getter that throws only drops that property; the remaining properties are still
            // collected.
            try
            {
                if (property.GetValue(owner) is IEnumerable items)
                    collections.Add(items.Cast<object>().Where(e => e != null).Take(MaxItems).ToList());
            }
            catch (Exception)
            {
            }
        }

        return collections;
    }

    /// <summary>
    /// True when any readable, non-indexed public string property of the item equals the text,
    /// ignoring case; a null property value never matches non-null text.
    /// </summary>
    private static bool HasMatchingName(object item, string text)
    {
        foreach (var property in item.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                     .Where(p => p.CanRead && p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0))
        {
            // Exceptions from individual getters are swallowed so one faulty property cannot stop
            // the match test.
            try
            {
                if (string.Equals(property.GetValue(item) as string, text, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            catch (Exception)
            {
            }
        }

        return false;
    }

    // =====================================================================
    //  Reading
    // =====================================================================

    public static async Task<JObject> GetTree(bool includeProperties) => Result(await UiAutomation.Tree(includeProperties));

    public static async Task<JObject> GetClickables(string scope, bool includeHidden) =>
        Result(await UiAutomation.Clickables(scope, includeHidden));

    /// <summary>
    /// The result is annotated when several tree nodes share the target's type name, since the get
    /// may have read a different one than intended.
    /// </summary>
    public static async Task<JObject> GetValue(string target, string path)
    {
        return await AnnotateAmbiguity(Result(await UiAutomation.Get(target, path)), target);
    }

    /// <summary>
    /// Reads the last lines from the application's configured logs directory; no UI-thread hop is
    /// needed, so the result is wrapped in a completed task.
    /// </summary>
    public static Task<JObject> GetTailLog(int lines) =>
        Task.FromResult(Result(UiAutomation.TailLog(AppDirectoriesConfigurationProvider.GetLogsDirectory(), lines)));

    public static Task<JObject> FindTab(string title)
    {
        // Exact title match, ignoring case, wins first; only then is the first tab whose title
        // contains the text used. "Note" finds a tab titled "Notes" only when no tab is titled
        // exactly "Note".
        return Marshal(() =>
        {
            var dialogs = AllOpenDialogs();
            var match = dialogs.FirstOrDefault(vm => string.Equals(vm.DisplayName, title, StringComparison.OrdinalIgnoreCase))
                ?? dialogs.FirstOrDefault(vm => vm.DisplayName != null && title != null &&
                                                vm.DisplayName.IndexOf(title, StringComparison.OrdinalIgnoreCase) >= 0);
            if (match == null)
                return Fail("NOT_FOUND", "No open tab is called '" + title + "'.");

            // The index is a position in AllOpenDialogs, which counts only tabs holding a dialog
            // view model, so it matches the order ListTabs reports.
            return new JObject
            {
                ["ok"] = true,
                ["index"] = dialogs.IndexOf(match),
                ["title"] = match.DisplayName,
                ["selected"] = ReferenceEquals(match, SelectedDialog())
            };
        });
    }

    /// <summary>Closes the tab named by view model type, '#index' or title; the selected tab when no target is given.</summary>
    public static Task<JObject> CloseTab(string target)
    {
        return McpBridge.RunOnDispatcher(async () =>
        {
            var dialogs = AllOpenDialogs();
            // Target forms are tried in this order: blank means the selected tab, "#n" means
            // position n (out of range gives null), and anything else is compared exactly with the
            // view model's type name.
            var match = string.IsNullOrWhiteSpace(target)
                ? SelectedDialog()
                : target.StartsWith("#") && int.TryParse(target.Substring(1), out int index)
                    ? dialogs.ElementAtOrDefault(index)
                    : dialogs.FirstOrDefault(vm => vm.GetType().Name == target);
            // When none of those forms match, the target is retried as a tab title through
            // FindTab; a failed lookup carries no index, so the match stays null.
            if (match == null && !string.IsNullOrWhiteSpace(target) && (await FindTab(target))["index"] is JToken found)
                match = dialogs[found.Value<int>()];
            if (match == null)
                return Fail("NOT_FOUND", "No open tab matches '" + target + "'.");

            // Close is awaited, and "closed" is then computed from a fresh tab list rather than
            // assumed, so a close that did not remove the tab reports false.
            await match.Close();
            return new JObject { ["ok"] = true, ["title"] = match.DisplayName, ["closed"] = !AllOpenDialogs().Contains(match) };
        });
    }

    public static Task<JObject> ListTabs()
    {
        return Marshal(() =>
        {
            // The selected dialog is read once so every entry is compared by reference against the
            // same object.
            var active = SelectedDialog();
            var tabs = new JArray(AllOpenDialogs().Select((vm, i) => new JObject
            {
                ["index"] = i,
                ["title"] = vm.DisplayName,
                ["selected"] = ReferenceEquals(vm, active)
            }));
            return new JObject { ["ok"] = true, ["tabs"] = tabs };
        });
    }

    public static async Task<JObject> WaitFor(string target, string path, JToken value, int timeoutSeconds)
    {
        // The expected value is turned into text for the wait: JSON null or a missing value stays
        // null, a string keeps its raw contents, and anything else becomes compact JSON, so true
        // gives "true" and 5 gives "5".
        string expected = value == null || value.Type == JTokenType.Null
            ? null
            : value.Type == JTokenType.String ? value.Value<string>() : value.ToString(Formatting.None);
        return Result(await UiAutomation.Wait(target, path, expected, timeoutSeconds));
    }

    public static async Task<JObject> Screenshot(string mode, int scale)
    {
        // Only the word "desktop", in any case, selects the window listing; every other mode is
        // passed through to UiAutomation as an image capture into a temp subfolder.
        bool desktop = string.Equals(mode, "desktop", StringComparison.OrdinalIgnoreCase);
        JObject result = desktop
            ? await DesktopSnapshot()
            : Result(await UiAutomation.Screenshot(Path.Combine(Path.GetTempPath(), "qualafen-shots"), "qualafen", mode, scale));
        result["mode"] = desktop ? "desktop" : "window";
        // The desktop result gets no activeTab.
        return await AddContext(result, desktop);
    }

    // =====================================================================
    //  Acting
    // =====================================================================

    public static async Task<JObject> ClickElement(string name)
    {
        // The active-tab read is discarded; awaiting it means one pass through the UI thread
        // finishes before the click result is returned.
        var result = Result(await UiAutomation.Click(name));
        await ReadActiveTab();
        return result;
    }

    public static async Task<JObject> TypeInto(string target, string text, bool replace)
    {
        var result = Result(await UiAutomation.TypeInto(target, text, replace));
        await ReadActiveTab();
        return result;
    }

    public static async Task<JObject> InvokeAction(string target, string command, JToken parameter)
    {
        // The JSON parameter is first reduced to a plain value by Resolve; the text form can then
        // be matched to a record by the installed resolver hook.
        var result = Result(await UiAutomation.Invoke(target, command, Resolve(parameter)));
        await ReadActiveTab();
        return await AnnotateAmbiguity(result, target);
    }

    public static async Task<JObject> SetValue(string target, string path, JToken value)
    {
        var result = Result(await UiAutomation.Set(target, path, Resolve(value)));
        await ReadActiveTab();
        return await AnnotateAmbiguity(result, target);
    }

    public static async Task<JObject> PressKey(string key, string elementName)
    {
        // Key presses go through the operating system rather than WPF, so the key is parsed first
        // and nothing is sent when it is missing or unreadable.
        if (string.IsNullOrWhiteSpace(key))
            return Fail("BAD_ARGS", "'key' is required, e.g. 'F5', 'Enter', 'Ctrl+F'.");

        var chord = ParseChord(key);
        if (chord == null)
            return Fail("BAD_KEY", "Cannot parse '" + key + "'. Use names like F5, Enter, Escape, Delete, Tab, A, or a chord like Ctrl+Shift+M.");

        // The window lookup and the optional focus change must happen on the UI thread; only the
        // numeric window handle leaves this block.
        var target = await Marshal(() =>
        {
            var window = Application.Current?.MainWindow;
            if (window == null)
                return Fail("NO_WINDOW", "The main window is not available.");

            if (!string.IsNullOrWhiteSpace(elementName))
            {
                var element = FindByName(window, elementName);
                if (element == null)
                    return Fail("NOT_FOUND", "No element named '" + elementName + "'.");
                element.Focus();
            }

            return new JObject { ["ok"] = true, ["hwnd"] = new WindowInteropHelper(window).Handle.ToInt64() };
        });
        // A failure from the UI-thread block, or a result without "ok", is returned unchanged and
        // no keys are sent.
        if (target["ok"] == null || !target["ok"].Value<bool>())
            return target;

        // The window is brought to the front and given a short pause before any key event, since
        // the events go to whichever window has focus.
        WindowsTimeSync.SetForegroundWindow(new IntPtr(target["hwnd"].Value<long>()));
        await Task.Delay(120);

        // Modifiers go down in the order written, so "Ctrl+Shift+M" presses 17 then 16 before the
        // main key 77.
        foreach (var modifier in chord.Modifiers)
        {
            WindowsTimeSync.keybd_event(modifier, 0, 0u, UIntPtr.Zero);
            await Task.Delay(40);
        }

        // Page, arrow, insert and delete keys need the extended-key flag.
        uint flags = chord.KeyCode < 33 || chord.KeyCode > 46 ? 0u : 1u;
        WindowsTimeSync.keybd_event(chord.KeyCode, 0, flags, UIntPtr.Zero);
        await Task.Delay(60);
        // The same call with 2u added releases the main key after a short hold.
        WindowsTimeSync.keybd_event(chord.KeyCode, 0, flags | 2u, UIntPtr.Zero);
        await Task.Delay(40);

        // Modifiers are released in reverse order, so for "Ctrl+Shift+M" Shift (16) comes up
        // before Ctrl (17).
        for (int i = chord.Modifiers.Count - 1; i >= 0; i--)
        {
            WindowsTimeSync.keybd_event(chord.Modifiers[i], 0, 2u, UIntPtr.Zero);
            await Task.Delay(30);
        }

        // The final pause gives the application time to react before the caller reads any state,
        // and the handle is removed from the reply.
        await Task.Delay(200);
        target.Remove("hwnd");
        target["key"] = key;
        target["note"] = "A real keystroke to the focused control. Confirm the effect - it went wherever focus actually was.";
        return target;
    }

    // -----------------------------------------------------------------
    //  Dialog state
    // -----------------------------------------------------------------

    /// <summary>Every dialog view model open in a tab.</summary>
    private static List<DialogViewModel> AllOpenDialogs()
    {
        // Tabs whose content is not a FrameworkElement, or whose data context is not a
        // DialogViewModel, are skipped, so positions here can differ from raw tab positions; with
        // no tabbed main window the list is empty.
        var tabControl = (Application.Current?.MainWindow?.DataContext as TabbedWindowViewModel)?.TabControl;
        return tabControl == null
            ? new List<DialogViewModel>()
            : tabControl.Items.OfType<ChromeTabItem>().Select(t => (t.Content as FrameworkElement)?.DataContext).OfType<DialogViewModel>().ToList();
    }

    /// <summary>The dialog in the selected tab.</summary>
    private static DialogViewModel SelectedDialog()
    {
        var selected = (Application.Current?.MainWindow?.DataContext as TabbedWindowViewModel)
            ?.TabControl?.SelectedItem as ChromeTabItem;
        // The tab's content is a FrameworkElement here, and its DataContext is the dialog.
        return (selected?.Content as FrameworkElement)?.DataContext as DialogViewModel;
    }

    /// <summary>
    /// The desktop mode captures no image; it lists every window of this application with its
    /// title, active flag and handle.
    /// </summary>
    private static Task<JObject> DesktopSnapshot()
    {
        return Marshal(() =>
        {
            var windows = new JArray();
            if (Application.Current != null)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    windows.Add(new JObject
                    {
                        ["title"] = window.Title,
                        ["active"] = window.IsActive,
                        ["hwnd"] = new WindowInteropHelper(window).Handle.ToInt64()
                    });
                }
            }

            return new JObject { ["ok"] = true, ["windows"] = windows };
        });
    }

    private static Task<JObject> ReadActiveTab()
    {
        return Marshal(() => new JObject
        {
            ["ok"] = true,
            ["activeTab"] = SelectedDialog()?.DisplayName
        });
    }

    private static Task<JObject> AddContext(JObject result, bool isDesktop)
    {
        return Marshal(() =>
        {
            // Desktop results get no activeTab because they describe every window rather than the
            // tabbed one.
            if (!isDesktop)
                result["activeTab"] = SelectedDialog()?.DisplayName;
            return result;
        });
    }

    private static async Task<JObject> AnnotateAmbiguity(JObject node, string name)
    {
        // Targets starting with '#' or '@', and blank ones, are skipped because they are not plain
        // type names that could match several nodes.
        if (string.IsNullOrWhiteSpace(name) || name.StartsWith("#") || name.StartsWith("@"))
            return node;

        // A fresh tree without properties is read after the action, so the count reflects the view
        // models open now.
        var nodes = Result(await UiAutomation.Tree(false))["nodes"] as JArray;
        if (nodes == null)
            return node;

        var matches = new JArray();
        for (int i = 0; i < nodes.Count; i++)
        {
            if (string.Equals(nodes[i]?["type"]?.ToString(), name, StringComparison.OrdinalIgnoreCase))
            {
                // The node's own index is used when present, otherwise its position in the array;
                // two nodes of type "NotesViewModel" might give ["#2", "#5"].
                JToken index = nodes[i]?["index"] ?? i;
                matches.Add("#" + index);
            }
        }

        if (matches.Count > 1)
        {
            node["ambiguousTarget"] = matches;
            node["note"] = matches.Count + " open view models are called '" + name +
                           "'; this used the first. Address one with its #index from qualafen_ui_tree if you meant a different tab.";
        }

        return node;
    }

    // -----------------------------------------------------------------
    //  Keys
    // -----------------------------------------------------------------

    private static FrameworkElement FindByName(DependencyObject root, string name)
    {
        // Depth-first, pre-order search of the visual tree; the first element whose Name matches
        // exactly is returned, so the root wins over its children.
        if (root is FrameworkElement element && element.Name == name)
            return element;

        for (int count = VisualTreeHelper.GetChildrenCount(root), i = 0; i < count; i++)
        {
            var found = FindByName(VisualTreeHelper.GetChild(root, i), name);
            if (found != null)
                return found;
        }

        return null;
    }

    /// <summary>
    /// Every part before the last must be Ctrl, Shift or Alt, and the last must be a key, so
    /// "Ctrl+Shift+M" parses while "M+Ctrl" and "Win+R" give null.
    /// </summary>
    private static KeyChord ParseChord(string text)
    {
        var chord = new KeyChord();
        // Empty pieces are dropped, so "Ctrl++" leaves only "Ctrl" as the last part, which is not
        // a key name, and the chord is rejected.
        string[] parts = text.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i].Trim();
            if (i < parts.Length - 1)
            {
                if (string.Equals(part, "Ctrl", StringComparison.OrdinalIgnoreCase))
                    chord.Modifiers.Add(17);
                else if (string.Equals(part, "Shift", StringComparison.OrdinalIgnoreCase))
                    chord.Modifiers.Add(16);
                else if (string.Equals(part, "Alt", StringComparison.OrdinalIgnoreCase))
                    chord.Modifiers.Add(18);
                else
                    return null;
            }
            else
            {
                if (!TryGetKeyCode(part, out byte code))
                    return null;
                chord.KeyCode = code;
            }
        }

        // A key code of zero means no key part was read, as with a string made only of '+', and
        // the chord is rejected.
        return chord.KeyCode != 0 ? chord : null;
    }

    private static bool TryGetKeyCode(string name, out byte code)
    {
        code = 0;
        if (string.IsNullOrEmpty(name))
            return false;

        // Single letters and digits use their upper-case character code: "a" gives 65 and "7"
        // gives 55. A lone "F" is caught here as the letter F.
        if (name.Length == 1)
        {
            char c = char.ToUpperInvariant(name[0]);
            if (c >= 'A' && c <= 'Z')
            {
                code = (byte)c;
                return true;
            }
            if (c >= '0' && c <= '9')
            {
                code = (byte)c;
                return true;
            }
        }

        // Function keys F1 to F24 map to 112 to 135; "F5" gives 112 + 5 - 1 = 116, while "F25"
        // fails the range check and falls to the named keys, where it is rejected.
        if (name.Length >= 2 && char.ToUpperInvariant(name[0]) == 'F' &&
            int.TryParse(name.Substring(1), out int number) && number >= 1 && number <= 24)
        {
            code = (byte)(112 + number - 1);
            return true;
        }

        // Names are compared in upper case, so "enter", "Return" and "ENTER" all give 13; unknown
        // names return false with the code left at zero.
        switch (name.ToUpperInvariant())
        {
            case "ENTER":
            case "RETURN":
                code = 13;
                return true;
            case "ESCAPE":
            case "ESC":
                code = 27;
                return true;
            case "TAB":
                code = 9;
                return true;
            case "SPACE":
                code = 32;
                return true;
            case "BACKSPACE":
                code = 8;
                return true;
            case "DELETE":
            case "DEL":
                code = 46;
                return true;
            case "INSERT":
                code = 45;
                return true;
            case "HOME":
                code = 36;
                return true;
            case "END":
                code = 35;
                return true;
            case "PAGEUP":
                code = 33;
                return true;
            case "PAGEDOWN":
                code = 34;
                return true;
            case "UP":
                code = 38;
                return true;
            case "DOWN":
                code = 40;
                return true;
            case "LEFT":
                code = 37;
                return true;
            case "RIGHT":
                code = 39;
                return true;
            case "APPS":
            case "MENU":
            case "CONTEXTMENU":
                code = 93;
                return true;
            case ",":
                code = 188;
                return true;
            case ".":
                code = 190;
                return true;
            case "-":
                code = 189;
                return true;
            case "=":
                code = 187;
                return true;
            case ";":
                code = 186;
                return true;
            case "/":
                code = 191;
                return true;
            case "`":
                code = 192;
                return true;
            case "[":
                code = 219;
                return true;
            case "]":
                code = 221;
                return true;
            case "\\":
                code = 220;
                return true;
            case "'":
                code = 222;
                return true;
            default:
                return false;
        }
    }

    // -----------------------------------------------------------------
    //  Results
    // -----------------------------------------------------------------

    private static void StripTruncationMarkers(JToken token, ref bool truncated)
    {
        // Only the final element of an array is checked for the marker, and it is removed before
        // the children are visited, so the loop sees the shortened array.
        if (token is JArray array)
        {
            if (array.Count > 0 && array[array.Count - 1].Type == JTokenType.String &&
                (string)array[array.Count - 1] == "...(truncated)")
            {
                array.RemoveAt(array.Count - 1);
                truncated = true;
            }

            foreach (var item in array)
                StripTruncationMarkers(item, ref truncated);
            return;
        }

        if (token is JObject obj)
        {
            // Properties are copied to a list before recursing so the walk runs over a fixed set
            // while nested values are edited.
            foreach (var property in obj.Properties().ToList())
                StripTruncationMarkers(property.Value, ref truncated);
        }
    }

    private static JObject Fail(string code, string message)
    {
        return McpEnvelope.Fail(code, message);
    }

    /// <summary>Runs the work on the UI thread, where the window and its view models live.</summary>
    private static Task<JObject> Marshal(Func<JObject> work) => McpBridge.RunOnDispatcher(() => Task.FromResult(work()));

    /// <summary>
    /// Builds the reply envelope: "ok" always, "error" only on failure, "message" only when
    /// non-empty, then every data pair, with null values written as explicit JSON nulls.
    /// </summary>
    private static JObject Result(UiResult result)
    {
        var json = new JObject { ["ok"] = result.Ok };
        if (!result.Ok)
            json["error"] = result.Error;
        if (!string.IsNullOrEmpty(result.Message))
            json["message"] = result.Message;

        foreach (var pair in result.Data)
            json[pair.Key] = pair.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value);

        // Markers are stripped from the whole reply, including nested arrays, and a single flag
        // and note are added when any were found.
        bool truncated = false;
        StripTruncationMarkers(json, ref truncated);
        if (truncated)
        {
            json["truncated"] = true;
            json["truncationNote"] = "At least one collection was cut off at 25 items. The marker element EvtaRia appends has been removed, so a count here is the number of items actually returned, not the number that exist.";
        }

        return json;
    }

    /// <summary>
    /// Turns a JSON argument into a plain value: JSON null gives null, objects and arrays give
    /// compact JSON text, and primitives give their underlying value, so 3 gives a long 3 and
    /// "Notes" stays a string.
    /// </summary>
    private static object Resolve(JToken token)
    {
        if (token == null || token.Type == JTokenType.Null)
            return null;
        if (!(token is JValue value))
            return token.ToString(Formatting.None);
        return value.Value ?? value.ToString();
    }

    /// <summary>
    /// A parsed key chord: the virtual key code of the main key, zero until set, plus the modifier
    /// codes in the order they were written.
    /// </summary>
    private sealed class KeyChord
    {
        public byte KeyCode;
        public readonly List<byte> Modifiers = new List<byte>();
    }
}
