#region Imports

using Ixvanix.Common.Localization;
using EvtaRia.Misc;
using System;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;

#endregion

/// <summary>
/// One row in the per-action shortcut editor, with the editable
/// shortcut state the settings UI binds against.
/// </summary>
internal sealed class HotKeyItemViewModel : ViewModelBase {

    readonly EntryGroup _action;
    readonly HotKeySettingsViewModel _owner;

    string _shortcut;
    string _problem;
    bool _isError;
    bool _isEditing;

    public HotKeyItemViewModel(EntryGroup action, HotKeySettingsViewModel owner) {
        _action = action;
        _owner = owner;
        // Caches the primary shortcut; after bindings change elsewhere RefreshAll must be called
        // to re-read it.
        _shortcut = GetDisplayShortcut();
    }

    /// <summary>Id of the action the row represents.</summary>
    public string Id => _action.Id;

    /// <summary>Human-readable action name shown on the left.</summary>
    public string Name => Loc.Get(_action.GetLabel());

    /// <summary>
    /// Visible shortcut box.  True whenever there is content to show or
    /// while edit mode is active.
    /// </summary>
    public bool ShowBox => !String.IsNullOrEmpty(_shortcut) || IsEditing;

    /// <summary>True while the row's shortcut is being edited.</summary>
    public bool IsEditing {
        get { return _isEditing; }
        set {
            if (value == _isEditing) return;
            _isEditing = value;
            RaisePropertyChanged(() => IsEditing);
            RaisePropertyChanged(() => ShowBox);
        }
    }

    public bool IsConfigurable => _action.IsEnabled();

    /// <summary>Drives the per-row Reset button's enable state.</summary>
    public bool IsOverridden => HotkeyOverrides.HasOverride(_action.Id);

    /// <summary>
    /// Primary shortcut text the box displays at rest.  Setting persists
    /// immediately when the text parses, ignores text that does not parse,
    /// and flags a key that still needs a modifier.
    /// </summary>
    public string Shortcut {
        get { return _shortcut; }
        set {
            // Text that is unchanged, including a repeated rejected text, does nothing.
            if (value == _shortcut) return;

            if (String.IsNullOrEmpty(value)) {
                // Explicit clear: drop the override.
                _shortcut = String.Empty;
                SetError(null, false);
                // Passing a null override removes the user's shortcut for this action.
                HotkeyOverrides.SetOverride(_action.Id, null);
            }
            else {
                if (!ShortcutGesture.TryParse(value, out var parsed)) {
                    // Text that does not parse is dropped silently: the box keeps the old value
                    // and no error is shown.
                    return;
                }
                if (parsed.IsTextKey()) {
                    // A plain key without a modifier: keep the text in the box
                    // but do not persist it.
                    _shortcut = value;
                    // Returns before the owner refresh, so other rows' conflict readouts are not
                    // re-checked for text that is never stored.
                    RaisePropertyChanged(() => Shortcut);
                    SetError(Loc.Get("Settings.HotKeys.NeedsModifier"), true);
                    return;
                }
                // Stores the parser's canonical form, so the box may show different text than was
                // typed.
                _shortcut = parsed.ToString();
                SetError(null, false);
                HotkeyOverrides.SetOverride(_action.Id, parsed);
            }

            RaisePropertyChanged(() => Shortcut);
            RaisePropertyChanged(() => ShowBox);
            RaisePropertyChanged(() => Alternates);
            RaisePropertyChanged(() => HasAlternates);
            RaisePropertyChanged(() => IsOverridden);

            // Runs last, after this row's state is up to date, so the owner can re-check conflicts
            // across all rows.
            _owner.RefreshOverrides();
        }
    }

    /// <summary>
    /// Compact list of the alternate shortcuts, joined with commas.  Empty
    /// when the action has no alternates.
    /// </summary>
    public string Alternates {
        get {
            var chords = HotkeyOverrides.GetBindings(_action.Id);
            // The first binding is the primary shown in the box; only the ones after it count as
            // alternates.
            if (chords.Count <= 1) return String.Empty;
            return Loc.Get("Settings.HotKeys.Also", new object[] {
                String.Join(", ", chords.Skip(1).Select(c => c.ToString()))
            });
        }
    }

    /// <summary>True when the action carries more than one shortcut.</summary>
    public bool HasAlternates => HotkeyOverrides.GetBindings(_action.Id).Count > 1;

    /// <summary>
    /// Live problem readout under the box: a validation problem or a
    /// shortcut already bound to another action. Empty when both are clear.
    /// </summary>
    public string Problem {
        get { return _problem; }
        private set {
            if (value == _problem) return;
            _problem = value;
            RaisePropertyChanged(() => Problem);
            RaisePropertyChanged(() => HasProblem);
        }
    }

    /// <summary>True whenever <see cref="Problem"/> has any text.</summary>
    public bool HasProblem => !String.IsNullOrEmpty(_problem);

    /// <summary>
    /// True only for hard validation problems; conflicts leave this
    /// false.
    /// </summary>
    public bool IsError {
        get { return _isError; }
        private set {
            if (value == _isError) return;
            _isError = value;
            RaisePropertyChanged(() => IsError);
        }
    }

    /// <summary>Removes the override of this single action.</summary>
    public ICommand ResetCommand => new DelegateCommand(execute: ResetToDefault, canExecute: CanReset);

    void ResetToDefault() {
        HotkeyOverrides.RemoveOverride(_action.Id);
        RefreshAll();
        _owner.RefreshOverrides();
    }

    void SetError(string problem, bool isError) {
        IsError = isError;
        Problem = problem;
    }

    /// <summary>
    /// Shows which other action already holds one of this row's shortcuts,
    /// unless the row has a validation error.
    /// </summary>
    internal void ValidateConflicts() {
        // A hard validation error takes priority and is not replaced by a conflict message.
        if (IsError) return;
        var conflict = HotkeyOverrides.GetBindings(_action.Id)
            .Select(ConflictingOn)
            .FirstOrDefault(other => other != null);
        // Clears the readout when there is no conflict; a conflict is never marked as an error.
        SetError(conflict == null
            ? null
            : Loc.Get("Settings.HotKeys.Conflict", new object[] { Loc.Get(conflict.GetLabel()) }), false);
    }

    /// <summary>
    /// Pull the latest bindings and clear the problem state.
    /// </summary>
    internal void RefreshAll() {
        _shortcut = GetDisplayShortcut();
        IsError = false;
        Problem = null;
        RaisePropertyChanged(() => Shortcut);
        RaisePropertyChanged(() => ShowBox);
        RaisePropertyChanged(() => Alternates);
        RaisePropertyChanged(() => HasAlternates);
        RaisePropertyChanged(() => IsOverridden);
    }

    /// <summary>
    /// Re-read the localized action name and alternates.
    /// </summary>
    internal void RefreshName() {
        RaisePropertyChanged(() => Name);
        RaisePropertyChanged(() => Alternates);
    }

    string GetDisplayShortcut() {
        var chords = HotkeyOverrides.GetBindings(_action.Id);
        // An action with no bindings shows an empty box, which hides it unless the row is being
        // edited.
        return chords.Count > 0
            ? chords[0].ToString()
            : String.Empty;
    }

    bool CanReset() {
        return IsOverridden;
    }

    /// <summary>
    /// Action already bound to the same shortcut, or null when there is
    /// no conflict.
    /// </summary>
    EntryGroup ConflictingOn(ShortcutGesture chord) {
        return HotkeyOverrides.FindActionByBinding(_action.Id, chord);
    }
}
