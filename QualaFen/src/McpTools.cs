/*
 * Describes the assistant-facing tools QualaFen offers and routes each call to the code that
 * serves it. Catalogue builds one definition per tool: a name, the description a client reads, and
 * a JSON input schema. The debug set is added only while McpBridge.AutomationEnabled is true.
 * DispatchToolAsync applies gates in a fixed order: the bridge must be enabled, write tools also
 * need WriteEnabled, the ordinary tools are matched next, and only then is the automation gate
 * checked before the debug tools. The helpers turn alerts, markets and tickers into response JSON,
 * parse loose arguments, and clamp numbers into range.
 */
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.Chart;
using Mcp.Bridge;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// The tools QualaFen exposes. Two sets: read-write views and risky reads, always available,
/// and an automation set that stays off unless the app was started or configured to allow it.
/// </summary>
internal static partial class McpTools
{
    // ================================================================== catalogue

    public static JArray Catalogue()
    {
        // Definitions are appended in the order written, so this array's order is the order a
        // client receives the tools in.
        var tools = new JArray();

        // ----- always available -----

        tools.Add(Def("qualafen_status",
            "Check whether QualaFen is running and ready, and what it is set up with: app version, the exchanges " +
            "configured, how many workspaces, charts and alerts exist, and whether write tools are enabled. Call this first.",
            Params()));

        // The dispatcher defaults resolutions to true, so leaving the argument out gives the same
        // result as passing true.
        tools.Add(Def("qualafen_exchanges",
            "The exchanges the user has connected, with the id every other tool needs and the chart resolutions each one supports. " +
            "Resolutions are per-exchange and are the exact strings to pass elsewhere ('1', '15', '60', '240', '1D' and so on) - do not guess them.",
            Params(Prop("resolutions", "boolean", "Include each exchange's supported resolutions. Default true."))));

        // Only exchangeId is required. MarketsAsync turns a limit of zero or below into 50 and
        // clamps anything else into 1-500, so the range in the text is enforced, not just advised.
        tools.Add(Def("qualafen_markets",
            "Turn a symbol into a market id. Every chart, alert and watchlist tool takes a marketId, and ids are per-exchange, " +
            "so this is the lookup step. Search with query ('BTC' matches BTCUSDT, BTCUSDC, ...) or filter by quote currency. " +
            "Returns id, base and quote symbol.",
            Params(
                Prop("exchangeId", "string", "Exchange id, from qualafen_exchanges."),
                Prop("query", "string", "Match against the symbol. Case-insensitive substring."),
                Prop("quote", "string", "Only markets with this quote currency, e.g. 'USDT'."),
                Prop("limit", "integer", "Cap on rows returned, 1-500. Default 50.")),
            new[] { "exchangeId" }));

        // ----- market data and filtering -----

        tools.Add(Def("qualafen_tickers",
            "A live snapshot of the exchange's markets - price, 24h change percent, volume, 24h high and low - ranked and trimmed server-side. " +
            "THIS IS THE INPUT TO YOUR OWN JUDGEMENT: rank it however the user's question means, then open charts for what you picked. " +
            "'Most volatile', 'down 10% but volume rising', 'near its 24h high on thin volume' are all this call plus reasoning - they are not presets, and they do not need to be. " +
            "Prefer a quote filter and a modest limit; a big exchange lists thousands of markets.",
            Params(
                Prop("exchangeId", "string", "Exchange id, from qualafen_exchanges."),
                Prop("quote", "string", "Only markets with this quote currency, e.g. 'USDT'. Strongly recommended - it is what makes the numbers comparable."),
                Prop("sortBy", "string", "'volume' (default), 'change' (most positive first), 'changeDown' (most negative first), 'range' (24h high-low as a percent of low) or 'symbol'."),
                Prop("limit", "integer", "Rows returned, 1-500. Default 50."),
                Prop("minVolume", "number", "Drop markets below this 24h volume."),
                Prop("symbols", "string", "Comma-separated symbols to return instead of a ranking, e.g. 'BTCUSDT,ETHUSDT'. Ignores sortBy and limit.")),
            new[] { "exchangeId" }));

        // The schema lists both exchangeId and preset as required. The preset codes are written
        // into the description text, so a new preset has to be added here by hand.
        tools.Add(Def("qualafen_screener",
            "Run one of the user's screener lenses and get back the markets it picked. The presets are built in, but the THRESHOLDS behind them are the user's own (Settings > Screener) - so this returns their answer to 'what is moving', not a generic one. That is the part you cannot reproduce from outside. Use qualafen_presets for the codes.",
            Params(
                Prop("exchangeId", "string", "Exchange id, from qualafen_exchanges."),
                Prop("preset", "string", "Preset code: BIGGEST_GAINERS, BIGGEST_LOSERS, BIGGEST_MOVERS, MOST_VOLATILE_ASSETS, CLOSEST_TO_ZERO, CLOSEST_TO_ONE_HUNDRED, NARROWEST_RANGES_TARGET_BELOW, WIDEST_RANGES_TARGET_BELOW or 3_DAY."),
                Prop("quote", "string", "Quote currency to screen within, e.g. 'USDT'.")),
            new[] { "exchangeId", "preset" }));

        // Needs only exchangeId. kind and quote are optional in the schema; their defaults ('both'
        // and USDT) are promised only by this text.
        tools.Add(Def("qualafen_presets",
            "The built-in lens sets, with the codes the other tools take: multi-chart presets for qualafen_open_charts, and screener presets for qualafen_screener. " +
            "These are fixed lists, NOT user-created - what is personal is the thresholds behind the screener ones.",
            Params(
                Prop("exchangeId", "string", "Exchange id, from qualafen_exchanges."),
                Prop("kind", "string", "'charts', 'screener' or 'both' (default)."),
                Prop("quote", "string", "Quote currency for the screener list, e.g. 'USDT'. Default USDT.")),
            new[] { "exchangeId" }));

        // ----- workspaces -----

        tools.Add(Def("qualafen_workspaces",
            "The user's chart workspaces and what is in them: each workspace's id, name and grid layout, and every chart with its market, resolution and chart id. " +
            "This is 'what have I got open?', and it is where the ids for qualafen_close_charts come from.",
            Params(
                Prop("workspaceId", "string", "Only this workspace. Omit for all."),
                Prop("charts", "boolean", "Include each workspace's charts. Default true."))));

        // The layout names are read from ChartLayouts.All each time Catalogue runs, so the list
        // shown always matches the layouts known at that moment. rows and columns reach the
        // handler as 0 when omitted, because the dispatcher uses 0 as their default.
        tools.Add(Def("qualafen_create_workspace",
            "Create a new, empty chart workspace and return its id, optionally with a grid or named layout. " +
            "Pair it with qualafen_open_charts to build a screen of charts in one go - a new workspace is the polite way to do that, because it leaves whatever the user already had arranged alone.",
            Params(
                Prop("name", "string", "Name for the workspace."),
                Prop("rows", "integer", "Grid rows, 1-6."),
                Prop("columns", "integer", "Grid columns, 1-6."),
                Prop("layout", "string", "Instead of a grid, one of the named layouts: " + string.Join(", ", ChartLayouts.All.Select(l => l.Id)) + ". The number is how many charts it shows; where one cell is bigger (-left, -top, -bottom, -right, -big) the first chart goes there. Leave it out for a rows x columns grid.")),
            new[] { "name" }));

        // The layout parameter text is copied word for word from qualafen_create_workspace. Edit
        // both if the layout wording changes.
        tools.Add(Def("qualafen_set_layout",
            "Change how a workspace's charts share the screen: a grid, e.g. 2 rows by 3 columns, or a named layout like one big chart and three small ones. " +
            "The charts in it are not touched; more charts than the layout shows continue below, a screen at a time.",
            Params(
                Prop("workspaceId", "string", "Workspace id, from qualafen_workspaces."),
                Prop("rows", "integer", "Grid rows, 1-6."),
                Prop("columns", "integer", "Grid columns, 1-6."),
                Prop("layout", "string", "Instead of a grid, one of the named layouts: " + string.Join(", ", ChartLayouts.All.Select(l => l.Id)) + ". The number is how many charts it shows; where one cell is bigger (-left, -top, -bottom, -right, -big) the first chart goes there. Leave it out for a rows x columns grid.")),
            new[] { "workspaceId" }));

        // A JSON schema here cannot say "marketIds or preset", so only exchangeId is marked
        // required. Checking that one of the two is present is left to whatever handles the call.
        // clearFirst reaches the handler through the whole args object.
        tools.Add(Def("qualafen_open_charts",
            "Put charts on the user's screen - the thing no headless tool can do. Give either marketIds (from qualafen_markets or qualafen_tickers) or a preset code, plus a resolution. QualaFen comes to the front so the user watches it happen.\n\n" +
            "Note on presets: every single-timeframe preset honours your resolution, but 'ten_biggest_markets' is a MULTI-timeframe preset and deliberately ignores it - a multi-timeframe layout that obeyed one resolution would not be one. " +
            "The response says so when that happens; do not report a resolution that was not used.",
            Params(
                Prop("exchangeId", "string", "Exchange id, from qualafen_exchanges."),
                Prop("marketIds", "string", "Comma-separated market ids to chart. Either this or preset."),
                Prop("preset", "string", "Multi-chart preset code instead of explicit markets: ten_biggest_markets, top_bitcoin_markets, ten_most_traded_coins, ten_most_traded_quote_coins, ten_most_popular_markets or biggest_movers."),
                Prop("workspaceId", "string", "Workspace to open them in. Omit to use the first existing one."),
                Prop("resolution", "string", "Chart resolution, e.g. '15'. Must be one the exchange supports - see qualafen_exchanges."),
                Prop("clearFirst", "boolean", "Remove the workspace's existing charts first. Default false.")),
            new[] { "exchangeId" }));

        // No required list is passed, so Def writes an empty array, because any of the three
        // arguments can be absent depending on the form used. The dispatcher defaults confirm to
        // false, so clearing a whole workspace needs it to be sent as true explicitly.
        tools.Add(Def("qualafen_close_charts",
            "Remove charts from a workspace, by chart id or all of them. Charts are cheap and re-openable, so this is an ordinary write rather than a confirmation dance - " +
            "but clearing a WHOLE workspace throws away an arrangement the user may have built by hand, so that form needs confirm=true and you should ask them first.",
            Params(
                Prop("chartIds", "string", "Comma-separated chart ids, from qualafen_workspaces."),
                Prop("workspaceId", "string", "Workspace to clear entirely, when no chartIds are given. Needs confirm."),
                Prop("confirm", "boolean", "Required when clearing a whole workspace. Ask the user first."))));

        // ----- alerts -----

        tools.Add(Def("qualafen_alerts",
            "The user's price alerts: what each one watches, its type and target, whether it is still active or has already fired, and when. This is 'what am I watching?' - and combined with qualafen_tickers it answers questions the UI cannot, like which of forty alerts are nowhere near triggering.",
            Params(
                Prop("marketId", "string", "Only alerts on this market. Omit for all."),
                Prop("status", "string", "'active', 'triggered', or omit for both."))));

        // Only exchangeId, marketId and type are required. The fields for each type (targetPrice,
        // triggerEvery, value/unit) are all optional in the schema, because each applies to just
        // one of the three types. ParseDirection below turns a missing or unrecognised direction
        // into Both, which matches the 'both' default stated here.
        tools.Add(Def("qualafen_create_alert",
            "Create a price alert. The user is notified through the channels they already set up (popup, email, webhook, Telegram, run-a-local-app), so this fills in a form rather than inventing a delivery mechanism. Three types:\n" +
            "  crossing  - fire when the price crosses targetPrice. Direction is derived from where the price is now.\n" +
            "  moving    - fire every time the price moves by triggerEvery (an absolute price amount, not a percent).\n" +
            "  interval  - fire on a timer: every value x unit, reporting the price.\n" +
            "Bulk is where this earns its place: 'a crossing alert 5% below spot on everything in my quick charts' is one instruction here and a dozen dialog round-trips in the app.",
            Params(
                Prop("exchangeId", "string", "Exchange id, from qualafen_exchanges."),
                Prop("marketId", "string", "Market id, from qualafen_markets."),
                Prop("type", "string", "'crossing', 'moving' or 'interval'."),
                Prop("targetPrice", "number", "crossing: the price to cross."),
                Prop("triggerEvery", "number", "moving: fire each time the price moves this much, as a price amount."),
                Prop("value", "integer", "interval: how many units between alerts."),
                Prop("unit", "string", "interval: 'minute', 'hour' or 'day'."),
                Prop("direction", "string", "'up', 'down' or 'both' (default). Ignored for crossing, which derives it from the current price."),
                Prop("message", "string", "Optional note carried in the notification.")),
            new[] { "exchangeId", "marketId", "type" }));

        // Declares no required arguments, since the call takes either alertId or
        // clearTriggered=true. The dispatcher defaults clearTriggered to false.
        tools.Add(Def("qualafen_remove_alert",
            "Delete an alert by id, or clear every alert that has already fired. " +
            "Clearing triggered alerts is the tidy-up the user does by hand and is safe - a fired alert has done its job. " +
            "Deleting an ACTIVE alert removes a watch they are relying on, so say which one you are deleting.",
            Params(
                Prop("alertId", "string", "Alert id, from qualafen_alerts."),
                Prop("clearTriggered", "boolean", "Instead of one id, remove every alert that has already fired."))));

        // alertId is the only argument and is required.
        tools.Add(Def("qualafen_reactivate_alert",
            "Re-arm an alert that has already fired, so it watches again. The same as the app's reactivate action.",
            Params(Prop("alertId", "string", "Alert id, from qualafen_alerts.")),
            new[] { "alertId" }));

        // ----- watchlist -----

        tools.Add(Def("qualafen_watchlist",
            "The user's quick charts - their watchlist. Returns each entry's ticker id, market, exchange, resolution and last price.",
            Params()));

        // exchangeId and marketIds are required. resolution is optional in the schema even though
        // the text says it must be one the exchange supports.
        tools.Add(Def("qualafen_watchlist_add",
            "Add markets to the quick-charts watchlist. Takes several at once, which is the point: 'add these five to my watchlist' is one call.",
            Params(
                Prop("exchangeId", "string", "Exchange id, from qualafen_exchanges."),
                Prop("marketIds", "string", "Comma-separated market ids, from qualafen_markets."),
                Prop("resolution", "string", "Resolution for the mini charts, e.g. '60'. Must be one the exchange supports.")),
            new[] { "exchangeId", "marketIds" }));

        // tickerIds takes the same comma-separated form as the other id lists.
        tools.Add(Def("qualafen_watchlist_remove",
            "Remove entries from the quick-charts watchlist by ticker id.",
            Params(Prop("tickerIds", "string", "Comma-separated ticker ids, from qualafen_watchlist.")),
            new[] { "tickerIds" }));

        // ----- testing (automation) -----

        if (McpBridge.AutomationEnabled)
        {
            // This flag is read when the catalogue is built, and DispatchToolAsync reads it again
            // for every call. A client holding an older tool list still cannot run these tools
            // once automation is off.
            tools.Add(Def("qualafen_ui_tree",
                "DEBUG/TEST ONLY. Snapshot the live UI: every open view model with its title, its bindable "
                + "properties and its commands (with CanExecute). Call this first to learn what can be targeted. The deepest node is usually the modal on top.",
                Params(Prop("properties", "boolean", "Include property values. Default true."))));

            tools.Add(Def("qualafen_ui_clickables",
                "DEBUG/TEST ONLY. List what a user could actually click right now: every button, menu item, toggle, list and text box on screen, "
                + "each with the address to drive it, whether it is enabled, and whether a click would really land on it (hitTestable = false means something is covering it). "
                + "qualafen_ui_tree tells you what commands exist; this tells you what is reachable. Use it to walk a user path rather than guessing at view models.",
                Params(
                    Prop("scope", "string", "View model type name to look inside. Omit for the whole window."),
                    Prop("includeHidden", "boolean", "Also list collapsed or off-screen controls. Default false."))));

            // The named argument required: puts the array into Def's last parameter, the same as
            // passing it by position as the tools above do.
            tools.Add(Def("qualafen_ui_click",
                "DEBUG/TEST ONLY. Click a control by the address qualafen_ui_clickables gave you, through its automation peer - the same invoke, toggle or "
                + "select a real mouse click runs. Unlike qualafen_ui_invoke this refuses a control that is hidden or disabled, so it tests the path a user can actually take.",
                Params(Prop("element", "string", "Element address, e.g. '@SaveButton' or '@ComboBox:2'.")),
                required: new[] { "element" }));

            // path is required and target is not. The description says an omitted target means the
            // topmost view model.
            tools.Add(Def("qualafen_ui_get",
                "DEBUG/TEST ONLY. Read one value from a view model by path, e.g. 'SelectedWorkspace.Name' or 'Charts[0].Resolution'.",
                Params(Prop("target", "string", "View model type name, or #index from qualafen_ui_tree. Omit for the topmost."),
                    Prop("path", "string", "Property path.")),
                required: new[] { "path" }));

            // value is declared as a string here, but the dispatcher passes the raw JSON token to
            // SetValue, so a client that sends a number or boolean still gets it through
            // unchanged.
            tools.Add(Def("qualafen_ui_set",
                "DEBUG/TEST ONLY. Write one bindable property on a view model - the equivalent of typing into a field. "
                + "A string also selects an item out of a collection the same view model exposes, so a language code picks the matching entry.",
                Params(
                    Prop("target", "string", "View model type name, or #index. Omit for the topmost."),
                    Prop("path", "string", "Property path."),
                    Prop("value", "string", "New value; converted to the property's type.")),
                required: new[] { "path", "value" }));

            // command is the only required argument. parameter goes through as a raw token, like
            // value in qualafen_ui_set.
            tools.Add(Def("qualafen_ui_invoke",
                "DEBUG/TEST ONLY. Execute a command on a view model - the same ICommand the button runs, not simulated input. "
                + "Handlers are async, so follow with qualafen_ui_wait to observe the result. "
                + "Note this does NOT prove the control was visible or enabled on screen; pair it with qualafen_screenshot when that matters.",
                Params(
                    Prop("target", "string", "View model type name, or #index. Omit for the topmost."),
                    Prop("command", "string", "Command property name, e.g. AddChartCommand."),
                    Prop("parameter", "string", "Optional command parameter.")),
                required: new[] { "command" }));

            // expected is passed as the raw token rather than a string. The description says the
            // comparison is done as text.
            tools.Add(Def("qualafen_ui_wait",
                "DEBUG/TEST ONLY. Poll a view-model path until it equals the expected value, or time out. Use after qualafen_ui_invoke instead of sleeping.",
                Params(
                    Prop("target", "string", "View model type name, or #index."),
                    Prop("path", "string", "Property path to poll."),
                    Prop("expected", "string", "Value to wait for. Compared as text."),
                    Prop("timeoutSeconds", "integer", "1-60. Default 10.")),
                required: new[] { "path", "expected" }));

            // The append flag is turned around before the call: append=false (the default) reaches
            // TypeInto as true, meaning replace.
            tools.Add(Def("qualafen_ui_type_into",
                "DEBUG/TEST ONLY. Type into a text or password box addressed as an element, which is the only way to reach a PasswordBox - "
                + "its Password is not bindable, so qualafen_ui_set cannot touch it.",
                Params(
                    Prop("element", "string", "Element address, e.g. '@SearchBox' or '@TextBox:2'."),
                    Prop("text", "string", "Text to type."),
                    Prop("append", "boolean", "Append instead of replacing. Default false.")),
                required: new[] { "element", "text" }));

            // Neither mode nor scale is required. The dispatcher defaults scale to 1, matching the
            // default stated here.
            tools.Add(Def("qualafen_screenshot",
                "DEBUG/TEST ONLY. Capture the QualaFen window to a PNG and return its path, so you can look at it. "
                + "Default mode ('window') renders the app's visual tree, so it works while the window is occluded or in the background and CefSharp's offscreen charts come out - "
                + "but a WPF Popup lives in its own top-level window, so dropdown lists, context menus and the workspaces menu are ABSENT from it. "
                + "Use mode 'desktop' when you need to see inside a popup: it blits the window's screen rectangle, which includes them, but needs the window on screen and in front. "
                + "Both modes return dpiScale and windowRect so you can map a point in the image back to a screen coordinate.",
                Params(
                    Prop("mode", "string", "'window' (default, no popups) or 'desktop' (includes popups)."),
                    Prop("scale", "integer", "1-4, default 1. Renders the tree that many times larger in 'window' mode - a real re-render, so text and vectors gain detail rather than being blown up. Ignored by 'desktop', which photographs the screen. Use it for anything that will be looked at closely."))));

            // key is required. element is optional and is passed through as given, so the '@'
            // handling is up to PressKey.
            tools.Add(Def("qualafen_ui_key",
                "DEBUG/TEST ONLY. Press a key for real, through the operating system. This is the only way to test a keyboard shortcut: qualafen_ui_invoke proves the command works "
                + "but says nothing about whether the KeyBinding that should reach it exists, sits on the right element, or is swallowed by something in front. "
                + "Names: F1-F24, Enter, Escape, Tab, Space, Delete, Backspace, Insert, Home, End, PageUp, PageDown, Up, Down, Left, Right, Apps, punctuation such as ',', or a single letter/digit. "
                + "Chords with Ctrl+, Shift+, Alt+. Brings the window to the front.",
                Params(
                    Prop("key", "string", "The key or chord, e.g. 'F5', 'Enter', 'Ctrl+Shift+M'."),
                    Prop("element", "string", "Focus this element first, by x:Name (the '@' is optional).")),
                required: new[] { "key" }));

            // Takes no arguments; Params() with nothing produces an empty properties object.
            tools.Add(Def("qualafen_ui_focus",
                "DEBUG/TEST ONLY. Where keyboard focus is right now: the focused element's type, name, data context, its ancestor chain and the view model that owns it. "
                + "A screenshot looks identical whether focus is on a chart's browser or has fallen back to the window after a dialog closed, "
                + "and that difference is usually why a shortcut did nothing.",
                Params()));

            // The only argument is optional, so a call with no arguments is valid by the schema.
            tools.Add(Def("qualafen_ui_close_tab",
                "DEBUG/TEST ONLY. Close a tab. CloseCommand on a tab-hosted view model closes a modal overlay rather than the tab, "
                + "and the tab's own X is not an enumerable control, so this is the only way. "
                + "Note ShowScreenerCommand opens a NEW screener tab every call, so a loop that opens one needs this to avoid accumulating tabs.",
                Params(Prop("target", "string", "View model type name, '#index' in tab order, or part of the tab title. Omit to close the selected tab."))));

            // lines is described as 1-500 with a default of 50, but the dispatcher passes 0 when
            // it is missing.
            tools.Add(Def("qualafen_logs",
                "DEBUG/TEST ONLY. Tail the app log and report how many lines look like errors. Use it to assert a flow produced no exceptions.",
                Params(Prop("lines", "integer", "How many trailing lines, 1-500. Default 50."))));
        }

        // The caller gets the whole array. Nothing here caches it, so every call rebuilds the
        // definitions and re-reads the automation flag.
        return tools;
    }

    /// <summary>True for the handful of tools that change what the user sees or owns.</summary>
    public static bool IsWriteTool(string name)
    {
        // Exact, case-sensitive string comparisons against nine names. A new tool that changes
        // user data has to be added here, or it will pass the WriteEnabled gate in
        // DispatchToolAsync. The debug tools are not listed, so the automation gate is the only
        // thing that stops them.
        return name == "qualafen_create_workspace" || name == "qualafen_set_layout" || name == "qualafen_open_charts"
            || name == "qualafen_close_charts" || name == "qualafen_create_alert" || name == "qualafen_remove_alert"
            || name == "qualafen_reactivate_alert" || name == "qualafen_watchlist_add" || name == "qualafen_watchlist_remove";
    }

    // ================================================================== dispatch

    public static async Task<JObject> DispatchToolAsync(string name, JToken args)
    {
        // Checked before anything else, so when the bridge is off even read tools and unknown
        // names get MCP_DISABLED.
        if (!McpBridge.Enabled)
            return McpEnvelope.Fail("MCP_DISABLED", "QualaFen's MCP access is turned off. The user can enable it in QualaFen under Settings > AI assistants.");

        // Write tools are stopped here, before the switch, so their handlers never run while
        // writes are disabled and need no check of their own.
        if (IsWriteTool(name) && !McpBridge.WriteEnabled)
            return McpEnvelope.Fail("WRITE_DISABLED", "Write tools are turned off. The user can allow them with \"Let it change my charts and alerts\" in Settings > AI assistants.");

        // Every case returns, so a name not matched here falls through to the automation gate
        // below.
        switch (name)
        {
            case "qualafen_status": return await StatusAsync();
            // Arguments are read through McpEnvelope with the same defaults the catalogue
            // descriptions promise, e.g. resolutions=true here and limit=50 for qualafen_markets.
            case "qualafen_exchanges": return await ExchangesAsync(McpEnvelope.Bool(args, "resolutions", true));
            case "qualafen_markets": return await MarketsAsync(McpEnvelope.Str(args, "exchangeId"), McpEnvelope.Str(args, "query"), McpEnvelope.Str(args, "quote"), McpEnvelope.Int(args, "limit", 50));
            // Tools with many optional arguments (tickers, open_charts, create_alert) get the
            // whole args token and read it themselves instead of being unpacked here.
            case "qualafen_tickers": return await TickersAsync(args);
            case "qualafen_screener": return await ScreenerAsync(McpEnvelope.Str(args, "exchangeId"), McpEnvelope.Str(args, "preset"), McpEnvelope.Str(args, "quote"));
            case "qualafen_presets": return await PresetsAsync(McpEnvelope.Str(args, "exchangeId"), McpEnvelope.Str(args, "kind"), McpEnvelope.Str(args, "quote"));
            case "qualafen_workspaces": return await WorkspacesAsync(McpEnvelope.Str(args, "workspaceId"), McpEnvelope.Bool(args, "charts", true));
            // rows and columns default to 0, which sits outside the advertised 1-6 range, so a
            // handler can tell "not given" apart from a real grid size.
            case "qualafen_create_workspace": return await CreateWorkspaceAsync(McpEnvelope.Str(args, "name"), McpEnvelope.Int(args, "rows", 0), McpEnvelope.Int(args, "columns", 0), McpEnvelope.Str(args, "layout"));
            case "qualafen_set_layout": return await SetLayoutAsync(McpEnvelope.Str(args, "workspaceId"), McpEnvelope.Int(args, "rows", 0), McpEnvelope.Int(args, "columns", 0), McpEnvelope.Str(args, "layout"));
            case "qualafen_open_charts": return await OpenChartsAsync(args);
            // confirm defaults to false, so clearing a whole workspace needs an explicit true from
            // the client.
            case "qualafen_close_charts": return await CloseChartsAsync(McpEnvelope.Str(args, "chartIds"), McpEnvelope.Str(args, "workspaceId"), McpEnvelope.Bool(args, "confirm", false));
            case "qualafen_alerts": return await AlertsAsync(McpEnvelope.Str(args, "marketId"), McpEnvelope.Str(args, "status"));
            case "qualafen_create_alert": return await CreateAlertAsync(args);
            case "qualafen_remove_alert": return await RemoveAlertAsync(McpEnvelope.Str(args, "alertId"), McpEnvelope.Bool(args, "clearTriggered", false));
            case "qualafen_reactivate_alert": return await ReactivateAlertAsync(McpEnvelope.Str(args, "alertId"));
            case "qualafen_watchlist": return await WatchlistAsync();
            case "qualafen_watchlist_add": return await WatchlistAddAsync(McpEnvelope.Str(args, "exchangeId"), McpEnvelope.Str(args, "marketIds"), McpEnvelope.Str(args, "resolution"));
            case "qualafen_watchlist_remove": return await WatchlistRemoveAsync(McpEnvelope.Str(args, "tickerIds"));
        }

        // This gate comes after the ordinary switch, so ordinary tools never depend on the
        // automation flag. It also means that, with automation off, any name matching neither
        // switch gets AUTOMATION_DISABLED instead of UNKNOWN_TOOL.
        if (!McpBridge.AutomationEnabled)
            return McpEnvelope.Fail("AUTOMATION_DISABLED", name + " is a debug tool. Start QualaFen with --test-mode, set QUALAFEN_BRIDGE_AUTOMATION=1, or tick \"Enable developer tools\" in Settings > AI assistants.");

        switch (name)
        {
            case "qualafen_ui_tree": return await AutomationBridge.GetTree(McpEnvelope.Bool(args, "properties", true));
            case "qualafen_ui_clickables": return await AutomationBridge.GetClickables(McpEnvelope.Str(args, "scope"), McpEnvelope.Bool(args, "includeHidden", false));
            case "qualafen_ui_click": return await AutomationBridge.ClickElement(McpEnvelope.Str(args, "element"));
            case "qualafen_ui_get": return await AutomationBridge.GetValue(McpEnvelope.Str(args, "target"), McpEnvelope.Str(args, "path"));
            // args?[...] leaves the token as sent, in its original JSON type, and gives null
            // instead of throwing when no arguments were supplied at all.
            case "qualafen_ui_set": return await AutomationBridge.SetValue(McpEnvelope.Str(args, "target"), McpEnvelope.Str(args, "path"), args?["value"]);
            case "qualafen_ui_invoke": return await AutomationBridge.InvokeAction(McpEnvelope.Str(args, "target"), McpEnvelope.Str(args, "command"), args?["parameter"]);
            case "qualafen_ui_wait": return await AutomationBridge.WaitFor(McpEnvelope.Str(args, "target"), McpEnvelope.Str(args, "path"), args?["expected"], McpEnvelope.Int(args, "timeoutSeconds", 0));
            // The flag is inverted because TypeInto takes a replace flag while the tool takes
            // append: append=true becomes false.
            case "qualafen_ui_type_into": return await AutomationBridge.TypeInto(McpEnvelope.Str(args, "element"), McpEnvelope.Str(args, "text"), !McpEnvelope.Bool(args, "append", false));
            case "qualafen_screenshot":
                // scale defaults to 1, the non-enlarged render the qualafen_screenshot description
                // promises.
                return await AutomationBridge.Screenshot(McpEnvelope.Str(args, "mode"), McpEnvelope.Int(args, "scale", 1));
            case "qualafen_ui_key": return await AutomationBridge.PressKey(McpEnvelope.Str(args, "key"), McpEnvelope.Str(args, "element"));
            case "qualafen_ui_focus": return await AutomationBridge.ListTabs();
            case "qualafen_ui_close_tab": return await AutomationBridge.CloseTab(McpEnvelope.Str(args, "target"));
            case "qualafen_logs": return await AutomationBridge.GetTailLog(McpEnvelope.Int(args, "lines", 0));
        }

        // Reached only when automation is on and the name matched neither switch.
        return McpEnvelope.Fail("UNKNOWN_TOOL", "No tool named '" + name + "'.");
    }

    // ================================================================== read tools

    static async Task<JObject> MarketsAsync(string exchangeId, string query, string quote, int limit)
    {
        // The shared lookup returns either an error envelope or the exchange's market list. An
        // error is returned as is, so a bad exchangeId produces whatever failure
        // EnsureMarketsAsync built.
        var lookup = await EnsureMarketsAsync(exchangeId);
        if (!lookup.IsOk())
            return lookup.Error;

        // Filters below stay lazy until ToList, so the quote and query conditions are applied in
        // one pass.
        IEnumerable<Market> list = lookup.Markets;

        // The quote must match exactly apart from case: 'usdt' matches USDT but not USDTE.
        if (!string.IsNullOrWhiteSpace(quote))
            list = list.Where(m => SameSymbol(m.QuoteSymbol, quote));

        if (!string.IsNullOrWhiteSpace(query))
        {
            // Trimming makes ' btc ' behave like 'btc'. q is never empty here, because the
            // whitespace check above ruled that out, so a market with a null Symbol, read as
            // empty, never matches.
            string q = query.Trim();
            list = list.Where(m => (m.Symbol ?? string.Empty).IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // Sorting and materialising before the cap means matched counts every hit, not just the
        // ones returned. For example, 120 hits with limit 50 report matched 120 and returned 50.
        var ordered = list.OrderBy(m => m.Symbol ?? string.Empty, StringComparer.OrdinalIgnoreCase).ToList();
        // Zero or negative becomes 50, and everything else is clamped into 1-500: limit 0 gives
        // 50, 1000 gives 500, 7 stays 7.
        var page = ordered.Take(LimitRange(limit <= 0 ? 50 : limit, 1, 500)).ToList();

        // The response carries both counts so a caller can see that results were cut off and ask
        // again with a larger limit or a narrower query.
        return new JObject
        {
            ["ok"] = true,
            ["exchangeId"] = exchangeId,
            ["matched"] = ordered.Count,
            ["returned"] = page.Count,
            ["markets"] = new JArray(page.Select(m => (object)new JObject
            {
                // Each row has the id other tools take as marketId, next to the symbol parts a
                // person reads.
                ["id"] = m.Id,
                ["symbol"] = m.Symbol,
                ["base"] = m.BaseSymbol,
                ["quote"] = m.QuoteSymbol
            }).ToArray())
        };
    }

    /// <summary>
    /// Builds the ticker response envelope. matched is the count before trimming and is passed in
    /// separately, because the list handed over may already be cut to the limit.
    /// </summary>
    static JObject TickersResult(string exchangeId, string sortedBy, int matched, List<MarketTicker> tickers)
    {
        return new JObject
        {
            ["ok"] = true,
            ["exchangeId"] = exchangeId,
            ["sortedBy"] = sortedBy,
            ["matched"] = matched,
            ["returned"] = tickers.Count,
            ["tickers"] = new JArray(tickers.Select(t => (object)TickerJson(t)).ToArray())
        };
    }

    /// <summary>
    /// The error lists every id in ChartLayouts.All, so a caller can correct the value without
    /// first fetching the catalogue.
    /// </summary>
    static JObject UnknownLayout(string layout)
    {
        return McpEnvelope.Fail("INVALID_ARGUMENT", "Unknown layout '" + layout + "'. Known: " + string.Join(", ", ChartLayouts.All.Select(l => l.Id)) + ".");
    }

    /// <summary>
    /// Fills in the fields every alert has, then checks the concrete type and adds that type's
    /// fields. The first match returns at once, and a type none of the checks cover falls through
    /// and reports its class name as the type.
    /// </summary>
    static JObject AlertToJson(Alert alert)
    {
        var result = new JObject
        {
            ["id"] = alert.Id,
            ["exchangeId"] = alert.ExchangeId,
            ["marketId"] = alert.MarketId
        };
        // Base and quote are joined with no separator, e.g. BTC and USDT give BTCUSDT. A null on
        // either side becomes empty instead of turning the whole symbol into null.
        result["symbol"] = (alert.BaseSymbol ?? string.Empty) + (alert.QuoteSymbol ?? string.Empty);
        // Enum names are lower-cased, so a client compares against strings like 'active' rather
        // than the C# spelling.
        result["status"] = alert.Status.ToString().ToLowerInvariant();
        // An alert with no direction set gets a JSON null, not the string "null".
        result["direction"] = alert.AlertDirection.HasValue ? alert.AlertDirection.Value.ToString().ToLowerInvariant() : null;
        // CurrentPrice is nullable here, so the decimal? overload of PriceToken is used and an
        // unknown price becomes JSON null.
        result["priceWhenCreated"] = PriceToken(alert.CurrentPrice);
        result["message"] = alert.OptionalMessage;
        // Run through FormatTime, so every timestamp in the response has the same UTC shape
        // whatever DateTimeKind it was stored with.
        result["triggeredAt"] = alert.TriggeredAt.HasValue ? FormatTime(alert.TriggeredAt.Value) : null;

        if (alert is CrossingAlert crossing)
        {
            result["type"] = "crossing";
            // TargetPrice goes through PriceToken; the overload chosen depends on whether the
            // property is nullable.
            result["targetPrice"] = PriceToken(crossing.TargetPrice);
            return result;
        }

        if (alert is MovingAlert moving)
        {
            result["type"] = "moving";
            // triggerEvery is an absolute price step, as the create_alert text says;
            // lastTriggerPrice is the price it was measured from.
            result["triggerEvery"] = PriceToken(moving.TriggerEvery);
            result["lastTriggerPrice"] = PriceToken(moving.LastTriggerPrice);
            return result;
        }

        if (alert is TimeIntervalAlert timed)
        {
            result["type"] = "interval";
            // value and unit are reported as stored, so unit comes back in the alert's own form,
            // not re-mapped to the tool's 'minute'/'hour'/'day' words.
            result["value"] = timed.Value;
            result["unit"] = timed.Unit;
            // The cast truncates toward zero, so an interval of 90 seconds reports 1 and anything
            // under a minute reports 0.
            result["intervalMinutes"] = (int)timed.Interval.TotalMinutes;
            result["lastTriggered"] = timed.LastTriggered.HasValue ? FormatTime(timed.LastTriggered.Value) : null;
            return result;
        }

        // Falls back to the runtime class name, so a client can still tell an unrecognised alert
        // type apart from the three known ones.
        result["type"] = alert.GetType().Name;
        return result;
    }

    // ================================================================== helpers

    static T GetService<T>() where T : class
    {
        // Any failure to resolve, whether the container is unavailable or T is not registered, is
        // swallowed and turned into null, so callers must check for null instead of catching.
        try { return Autofac.ResolutionExtensions.Resolve<T>(Ixvanix.Common.Implementation.ContainerService.GetContainer()); }
        catch (Exception) { return null; }
    }

    /// <summary>
    /// Waits for the task for at most the given number of seconds. On a timeout it returns quietly
    /// and leaves the task running, so the caller cannot tell a timeout from success.
    /// </summary>
    static async Task WaitWithTimeoutAsync(Task task, int seconds)
    {
        // A null task counts as already finished.
        if (task == null) return;
        // WhenAny finishes with whichever task ends first. The delay never faults, so this line
        // itself does not throw.
        var finished = await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds)));
        // Awaiting only when the task itself finished first passes its exception or cancellation
        // on to the caller. When the delay wins, the task's later failure is not seen here.
        if (ReferenceEquals(finished, task))
            await task;
    }

    static AlertDirection? ParseDirection(string direction)
    {
        // Missing or blank gives Both, the default the create_alert description advertises.
        if (string.IsNullOrWhiteSpace(direction)) return AlertDirection.Both;
        // Trimming and lower-casing make ' UP ' and 'Up' both give Up. Any other word, e.g.
        // 'sideways', gives Both instead of an error. Every path returns a value, so the nullable
        // result is never null here.
        switch (direction.Trim().ToLowerInvariant())
        {
            case "up": return AlertDirection.Up;
            case "down": return AlertDirection.Down;
            default: return AlertDirection.Both;
        }
    }

    static bool TryGetDecimal(JToken args, string name, out decimal value)
    {
        // Set first because an out parameter must be assigned on every path, so a failed parse
        // leaves value at zero.
        value = default(decimal);
        string raw = McpEnvelope.Str(args, name);
        // Invariant culture means the decimal point is always '.', whatever the machine's locale.
        // NumberStyles.Any also accepts signs, exponents and group separators: '1,234.5' gives
        // 1234.5, and a comma is never taken as the decimal point. Blank or missing input returns
        // false without trying to parse.
        return !string.IsNullOrWhiteSpace(raw) && decimal.TryParse(raw, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
    }

    static double RangeFraction(MarketTicker t)
    {
        // Returns 0 instead of dividing when either bound is missing or the low is zero or
        // negative, so markets with bad data sort as having no range and no exception is thrown.
        if (t == null || !t.High.HasValue || !t.Low.HasValue || t.Low.Value <= 0m) return 0d;
        // The spread is a fraction of the low, not a percent: high 110 and low 100 give 0.1. The
        // subtraction and division are done in decimal and converted to double only at the end.
        return (double)((t.High.Value - t.Low.Value) / t.Low.Value);
    }

    /// <summary>Emits null rather than an empty string for a price the app could not supply.</summary>
    static JToken PriceToken(decimal? value)
    {
        // The cast to JToken gives both branches of the conditional one type; the decimal converts
        // implicitly to a JValue.
        return value.HasValue ? (JToken)value.Value : JValue.CreateNull();
    }

    static JToken PriceToken(decimal value)
    {
        // For prices that are never missing, this overload relies on the implicit
        // decimal-to-JToken conversion, so no null handling is needed.
        return value;
    }

    /// <summary>Times with an unspecified kind are taken as UTC, so the string is always the same shape.</summary>
    static string FormatTime(DateTime value)
    {
        // UTC values are used as they are and local values are converted. Unspecified values are
        // relabelled as UTC without any shift, so a stored 09:00 with no kind is printed as
        // 09:00Z.
        var utc = value.Kind == DateTimeKind.Utc ? value
                : value.Kind == DateTimeKind.Local ? value.ToUniversalTime()
                : DateTime.SpecifyKind(value, DateTimeKind.Utc);
        // The 'Z' is written literally and fractional seconds are dropped, so every time comes out
        // at one-second precision in the same format.
        return utc.ToString("yyyy-MM-ddTHH:mm:ssZ");
    }

    static string[] SplitList(string csv)
    {
        // Null, empty and whitespace-only input give an empty array, never null, so callers can
        // loop over the result without checking.
        if (string.IsNullOrWhiteSpace(csv)) return new string[0];
        // Commas, semicolons and spaces all separate entries, and RemoveEmptyEntries drops the
        // gaps from doubled separators: 'BTCUSDT, ETHUSDT;;SOLUSDT' gives three ids. Duplicates
        // are kept.
        return csv.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                  .Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
    }

    static bool SameSymbol(string left, string right)
    {
        // Ordinal and case-insensitive, so 'usdt' equals 'USDT', but symbols are not normalised in
        // any other way.
        return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
    }

    static int LimitRange(int value, int low, int high)
    {
        // Assumes low is not above high. If it were, low would win for small values and high for
        // large ones.
        if (value < low) return low;
        if (value > high) return high;
        return value;
    }

    static JObject Fail(string code, string message)
    {
        // A short alias so handlers in this class can build error envelopes without naming
        // McpEnvelope.
        return McpEnvelope.Fail(code, message);
    }

    // ----- schema helpers (keeps the catalogue above readable) -----

    static JObject Def(string name, string description, JObject properties, string[] required = null)
    {
        // required is always written as an array, empty when none is given, so every definition
        // has the same schema shape.
        var schema = new JObject { ["type"] = "object", ["properties"] = properties };
        schema["required"] = new JArray(required ?? new string[0]);
        return new JObject { ["name"] = name, ["description"] = description, ["inputSchema"] = schema };
    }

    static JObject Params(params JProperty[] properties)
    {
        // Each JProperty becomes a child of the new JObject. Passing two properties with the same
        // name makes JObject throw, so Catalogue fails outright on a duplicated parameter name.
        return new JObject(properties.Cast<object>().ToArray());
    }

    static JProperty Prop(string name, string type, string description)
    {
        // type is copied as given into the JSON schema, so it must be a schema type name such as
        // 'string', 'integer', 'number' or 'boolean'.
        return new JProperty(name, new JObject { ["type"] = type, ["description"] = description });
    }

    /// <summary>
    /// Holds either a ready error envelope or the market list. IsOk is what callers test before
    /// using Markets.
    /// </summary>
    private sealed class MarketLookupResult
    {
        public JObject Error;
        /// <summary>
        /// Starts as an empty list, so a successful lookup that found nothing still gives callers a
        /// list they can enumerate.
        /// </summary>
        public List<Market> Markets = new List<Market>();

        /// <summary>
        /// Success is judged by Error alone: a result with no error counts as OK even when Markets
        /// is empty.
        /// </summary>
        public bool IsOk()
        {
            return Error == null;
        }
    }
}
