/*
 * Represents a keyboard shortcut as one key plus an exact set of modifiers, and converts it to and
 * from text such as "Ctrl+Shift+K". TryParse splits the text on '+', turns every part but the last
 * into modifier flags and resolves the last part through TryParseKey. TryParseKey tries the
 * NamedKeys table first, then letters, digits, keypad names and Key enum names. ToString writes
 * modifiers in a fixed Ctrl, Alt, Shift, Win order and names the key through KeyName. Matches
 * compares a live key-down event against the stored pair, and Equals and GetHashCode use the same
 * two values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

public sealed class ShortcutGesture : InputGesture, IEquatable<ShortcutGesture>
{
    private readonly Key _key;
    private readonly ModifierKeys _modifiers;

    public ShortcutGesture(Key key, ModifierKeys modifiers)
    {
        _key = key;
        _modifiers = modifiers;
    }

    /// <summary>
    /// Case-insensitive aliases for keys written as words or as a punctuation character. Several
    /// keys have two accepted names, such as "Del" and "Delete". Punctuation maps to the Oem keys,
    /// so "[" gives Key.Oem4.
    /// </summary>
    private static readonly Dictionary<string, Key> NamedKeys =
        new Dictionary<string, Key>(StringComparer.OrdinalIgnoreCase)
        {
            {"Enter", Key.Return},
            {"Return", Key.Return},
            {"Backspace", Key.Back},
            {"Back", Key.Back},
            {"Delete", Key.Delete},
            {"Del", Key.Delete},
            {"Esc", Key.Escape},
            {"Escape", Key.Escape},
            {"Space", Key.Space},
            {"Tab", Key.Tab},
            {"Insert", Key.Insert},
            {"Home", Key.Home},
            {"End", Key.End},
            {"PageUp", Key.Prior},
            {"PageDown", Key.Next},
            {"Up", Key.Up},
            {"Down", Key.Down},
            {"Left", Key.Left},
            {"Right", Key.Right},
            {";", Key.Oem1},
            {"/", Key.Oem2},
            {"`", Key.Oem3},
            {"[", Key.Oem4},
            {"]", Key.Oem6},
            {"\\", Key.Oem5},
            {"'", Key.Oem7},
            {",", Key.OemComma},
            {".", Key.OemPeriod},
            {"-", Key.OemMinus},
            {"=", Key.OemPlus}
        };

    public Key GetKey()
    {
        return _key;
    }

    public ModifierKeys GetModifiers()
    {
        return _modifiers;
    }

    /// <summary>
    /// True for letters, top-row digits and Space when no Alt, Control or Windows modifier is held.
    /// Shift is not in the mask, so Shift+A still counts as a text key while Ctrl+A does not.
    /// </summary>
    public bool IsTextKey()
    {
        return ((GetKey() >= Key.A && GetKey() <= Key.Z) ||
                (GetKey() >= Key.D0 && GetKey() <= Key.D9) ||
                GetKey() == Key.Space) &&
               (GetModifiers() &
                (ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Windows)) == 0;
    }

    public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
    {
        KeyEventArgs keyArgs = inputEventArgs as KeyEventArgs;
        if (keyArgs == null)
        {
            return false;
        }

        // Only key-down events, bubbling or preview, can match; key-up and other routed events are
        // rejected.
        if (keyArgs.RoutedEvent != Keyboard.KeyDownEvent &&
            keyArgs.RoutedEvent != Keyboard.PreviewKeyDownEvent)
        {
            return false;
        }

        // With Alt held, the event reports Key.System and carries the real key in SystemKey, so
        // Alt+F would otherwise never equal Key.F. Keys consumed by an input method are unwrapped
        // the same way through ImeProcessedKey.
        Key keyToMatch = keyArgs.Key == Key.System ? keyArgs.SystemKey : keyArgs.Key;
        if (keyToMatch == Key.ImeProcessed)
        {
            keyToMatch = keyArgs.ImeProcessedKey;
        }

        // Modifiers must be equal, not merely included, so a Ctrl+A gesture does not match
        // Ctrl+Shift+A.
        return keyToMatch == GetKey() &&
               keyArgs.KeyboardDevice.Modifiers == GetModifiers();
    }

    public static ShortcutGesture Parse(string s)
    {
        ShortcutGesture gesture;
        return TryParse(s, out gesture) ? gesture : null;
    }

    public static bool TryParse(string s, out ShortcutGesture gesture)
    {
        gesture = null;

        if (string.IsNullOrWhiteSpace(s))
        {
            return false;
        }

        // Every part but the last is a modifier. "Ctrl++" splits into "Ctrl", "" and "", and the
        // empty last part then fails in TryParseKey.
        string[] parts = s.Split('+');
        ModifierKeys modifiers = ModifierKeys.None;
        string keyName = parts[parts.Length - 1].Trim();

        for (int i = 0; i < parts.Length - 1; i++)
        {
            switch (parts[i].Trim().ToLowerInvariant())
            {
                // Empty modifier parts are skipped, so "Ctrl++A" parses as Ctrl+A. Any unknown
                // modifier word fails the whole parse.
                case "":
                    break;
                case "ctrl":
                case "control":
                    modifiers |= ModifierKeys.Control;
                    break;
                case "alt":
                    modifiers |= ModifierKeys.Alt;
                    break;
                case "shift":
                    modifiers |= ModifierKeys.Shift;
                    break;
                case "windows":
                case "win":
                    modifiers |= ModifierKeys.Windows;
                    break;
                default:
                    return false;
            }
        }

        Key key;
        if (!TryParseKey(keyName, out key))
        {
            return false;
        }

        gesture = new ShortcutGesture(key, modifiers);
        return true;
    }

    /// <summary>
    /// Order matters. The alias table is checked first, then a single letter or digit ("k" gives
    /// Key.K, "7" gives Key.D7 rather than NumPad7), then "Num0" to "Num9" for the keypad, and
    /// finally a case-insensitive Key enum name such as "F5". Key.None is rejected even though it
    /// is a valid enum name.
    /// </summary>
    private static bool TryParseKey(string name, out Key key)
    {
        key = Key.None;

        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        if (NamedKeys.TryGetValue(name, out key))
        {
            return true;
        }

        if (name.Length == 1)
        {
            char ch = char.ToUpperInvariant(name[0]);
            if (ch >= 'A' && ch <= 'Z')
            {
                // Key.A to Key.Z are consecutive enum values, so the offset is added directly: 'C'
                // is 2 past 'A' and yields Key.C.
                key = Key.A + (ch - 'A');
                return true;
            }

            if (ch >= '0' && ch <= '9')
            {
                key = Key.D0 + (ch - '0');
                return true;
            }
        }

        // Only the exact four-character form is handled here. "NumPad3" is longer and falls
        // through to the enum parse, which also yields Key.NumPad3.
        if (name.StartsWith("Num", StringComparison.OrdinalIgnoreCase) &&
            name.Length == 4 &&
            name[3] >= '0' && name[3] <= '9')
        {
            key = Key.NumPad0 + (name[3] - '0');
            return true;
        }

        return Enum.TryParse(name, true, out key) && key != Key.None;
    }

    public override string ToString()
    {
        List<string> parts = new List<string>(5);

        if ((GetModifiers() & ModifierKeys.Control) == ModifierKeys.Control)
        {
            parts.Add("Ctrl");
        }

        if ((GetModifiers() & ModifierKeys.Alt) == ModifierKeys.Alt)
        {
            parts.Add("Alt");
        }

        if ((GetModifiers() & ModifierKeys.Shift) == ModifierKeys.Shift)
        {
            parts.Add("Shift");
        }

        if ((GetModifiers() & ModifierKeys.Windows) == ModifierKeys.Windows)
        {
            parts.Add("Win");
        }

        parts.Add(KeyName(GetKey()));
        return string.Join("+", parts);
    }

    /// <summary>
    /// Digit keys drop the enum's leading "D" (Key.D4 gives "4"), and keypad keys turn "NumPad7"
    /// into "Num7", which are forms TryParseKey reads. Keys not listed fall back to their enum
    /// name.
    /// </summary>
    private static string KeyName(Key key)
    {
        if (key >= Key.F1 && key <= Key.F24)
        {
            return key.ToString();
        }

        if (key >= Key.D0 && key <= Key.D9)
        {
            return key.ToString().Substring(1);
        }

        if (key >= Key.NumPad0 && key <= Key.NumPad9)
        {
            return "Num" + key.ToString().Substring(6);
        }

        switch (key)
        {
            case Key.Return:
                return "Enter";
            case Key.Back:
                return "Backspace";
            case Key.Delete:
                return "Delete";
            case Key.Escape:
                return "Esc";
            case Key.Oem1:
                return ";";
            case Key.Oem2:
                return "/";
            case Key.Oem3:
                return "`";
            case Key.Oem4:
                return "[";
            case Key.Oem6:
                return "]";
            case Key.Oem5:
                return "\\";
            case Key.Oem7:
                return "'";
            case Key.OemComma:
                return ",";
            case Key.OemPeriod:
                return ".";
            case Key.OemMinus:
                return "-";
            case Key.OemPlus:
                return "=";
            default:
                return key.ToString();
        }
    }

    public bool Equals(ShortcutGesture other)
    {
        return other != null &&
               other.GetKey() == GetKey() &&
               other.GetModifiers() == GetModifiers();
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as ShortcutGesture);
    }

    /// <summary>
    /// Combines the same two values that Equals compares, so equal gestures hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return ((int) GetKey() * 397) ^ (int) GetModifiers();
    }
}
