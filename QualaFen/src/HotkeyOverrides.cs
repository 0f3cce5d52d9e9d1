/*
 * Keeps per-action hotkey overrides on top of the registry's default gestures. It resolves the
 * hotkey settings once from the container and caches them. GetBindings returns the effective
 * gestures: an override replaces every default, and actions not in the registry have none. Each
 * method that changes the overrides saves the settings and then raises the changed event, which
 * has null as its sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ixvanix.Common;
using Ixvanix.Models.Settings;

public static class HotkeyOverrides
{
    private static SettingsHotkeys? _settings;

    private static EventHandler? _changed;

    /// <summary>
    /// Adds the handler without a lock. It combines it with a snapshot of the delegate and
    /// publishes the result only if no other thread has replaced the field. Otherwise it retries
    /// with the newer value. RemoveChangedHandler uses the same loop.
    /// </summary>
    public static void AddChangedHandler(EventHandler handler)
    {
        EventHandler? current = _changed;
        EventHandler? previous;
        do
        {
            previous = current;
            EventHandler? combined = (EventHandler?)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref _changed, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    public static void RemoveChangedHandler(EventHandler handler)
    {
        EventHandler? current = _changed;
        EventHandler? previous;
        do
        {
            previous = current;
            EventHandler? remaining = (EventHandler?)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref _changed, remaining, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// The settings are resolved from the container on first use and kept for the life of the
    /// process.
    /// </summary>
    private static SettingsHotkeys Settings() => _settings ??= Autofac.ResolutionExtensions.Resolve<ISettingService>(Ixvanix.Common.Implementation.ContainerService.GetContainer()).GetSettings<SettingsHotkeys>();

    public static IReadOnlyList<ShortcutGesture> GetBindings(string actionId)
    {
        EntryGroup group = HotKeyRegistry.Find(actionId);
        if (group == null)
        {
            return Array.Empty<ShortcutGesture>();
        }

        // A stored override wins over the defaults even when its text parses to null. In that case
        // the action has no bindings at all.
        if (Settings().Overrides.TryGetValue(actionId, out string value))
        {
            ShortcutGesture gesture = ShortcutGesture.Parse(value);
            if (gesture == null)
            {
                return Array.Empty<ShortcutGesture>();
            }

            return [gesture];
        }

        return group.GetDefaultGestures();
    }

    public static string GetBindingText(string actionId) => string.Join(", ", GetBindings(actionId).Select((ShortcutGesture hotKey) => hotKey.ToString()));

    public static bool HasOverride(string actionId) => Settings().Overrides.ContainsKey(actionId);

    /// <summary>
    /// Unknown or disabled actions are ignored and raise no event. A null gesture is stored as
    /// empty text unless the defaults are already empty.
    /// </summary>
    public static void SetOverride(string actionId, ShortcutGesture? hotKey)
    {
        EntryGroup group = HotKeyRegistry.Find(actionId);
        if (group == null || !group.IsEnabled())
        {
            return;
        }

        string text = hotKey?.ToString() ?? string.Empty;
        // A gesture equal to the defaults removes the override, so only real changes are stored.
        // The settings are saved and the event raised even if the dictionary is unchanged.
        if (MatchesDefault(group, hotKey))
        {
            Settings().Overrides.Remove(actionId);
        }
        else
        {
            Settings().Overrides[actionId] = text;
        }

        Settings().Save();
        _changed?.Invoke(null, EventArgs.Empty);
    }

    public static void RemoveOverride(string actionId)
    {
        // Nothing is saved and no event is raised when no override existed.
        if (!Settings().Overrides.Remove(actionId))
        {
            return;
        }

        Settings().Save();
        _changed?.Invoke(null, EventArgs.Empty);
    }

    public static void ClearOverrides()
    {
        if (Settings().Overrides.Count <= 0)
        {
            return;
        }

        Settings().Overrides.Clear();
        Settings().Save();
        _changed?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>
    /// Returns the first other registered action whose effective bindings, overrides included,
    /// contain the gesture. A null gesture returns null.
    /// </summary>
    public static EntryGroup? FindActionByBinding(string actionId, ShortcutGesture hotKey)
    {
        if (hotKey == null)
        {
            return null;
        }

        return HotKeyRegistry.bindings.FirstOrDefault((EntryGroup group) => group.Id != actionId && GetBindings(group.Id).Any((ShortcutGesture g) => g.Equals(hotKey)));
    }

    /// <summary>
    /// A gesture matches only when it is the single default. With two defaults, choosing one of
    /// them still stores an override.
    /// </summary>
    private static bool MatchesDefault(EntryGroup group, ShortcutGesture? hotKey)
    {
        if (hotKey == null)
        {
            return group.GetDefaultGestures().Count == 0;
        }

        return group.GetDefaultGestures().Count == 1 && group.GetDefaultGestures()[0].Equals(hotKey);
    }
}
