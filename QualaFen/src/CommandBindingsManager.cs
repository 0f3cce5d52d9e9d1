/*
 * Keeps a UI element's keyboard shortcuts in step with hotkeys the user can override. Bind records
 * a command and parameter for each hotkey id. RefreshBindings removes the manager's own input
 * bindings and adds one for each gesture HotkeyOverrides returns per id. Hotkey changes trigger a
 * refresh on the element's dispatcher until Dispose unsubscribes. Bind doesn't refresh, so
 * RefreshBindings must be called afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Ixvanix.Common.Misc;

public sealed class CommandBindingsManager : IDisposable
{
    readonly UIElement element;
    bool disposed;
    readonly Dictionary<string, (ICommand command, object commandParameter)> _bindings = new Dictionary<string, (ICommand command, object commandParameter)>();

    public CommandBindingsManager(UIElement element)
    {
        this.element = element;
        HotkeyOverrides.AddChangedHandler(GlobalChanged);
    }

    public CommandBindingsManager Bind(string id, ICommand command, object commandParameter = null)
    {
        if (command != null)
        {
            // Binding an id again replaces its entry; a null command is ignored and leaves any
            // earlier entry in place.
            _bindings[id] = (command, commandParameter);
        }
        return this;
    }

    public void RefreshBindings()
    {
        if (disposed)
        {
            return;
        }
        var inputBindings = element.InputBindings;
        // Only the nested binding type is removed, so other input bindings survive; ToList copies
        // the matches so the collection isn't changed while enumerated.
        foreach (var binding in inputBindings.OfType<CommandBindingsManager.CommandGestureBinding>().ToList())
        {
            inputBindings.Remove(binding);
        }
        foreach (var kv in _bindings)
        {
            foreach (var gesture in HotkeyOverrides.GetBindings(kv.Key))
            {
                inputBindings.Add(new CommandBindingsManager.CommandGestureBinding(kv.Value.command, gesture)
                {
                    CommandParameter = kv.Value.commandParameter
                });
            }
        }
    }

    void GlobalChanged(object sender, EventArgs e)
    {
        // The change event may come from another thread, and InputBindings must be changed on the
        // element's dispatcher.
        if (!element.Dispatcher.CheckAccess())
        {
            element.Dispatcher.BeginInvoke(new Action(RefreshBindings));
            return;
        }
        RefreshBindings();
    }

    public void Dispose()
    {
        if (disposed) return;
        disposed = true;
        HotkeyOverrides.RemoveChangedHandler(GlobalChanged);
    }

    /// <summary>
    /// This private subclass marks the bindings that this manager owns.
    /// </summary>
    sealed class CommandGestureBinding : InputBinding
    {
        public CommandGestureBinding
        (
            ICommand command,
            ShortcutGesture gesture
        ) : base(command, gesture)
        {
        }
    }
}
