/*
 * Adapts delegates to WPF's ICommand. The non-generic command wraps both synchronous and
 * Task-returning bodies in one Func, and the generic command passes the parameter through as T.
 * Both tie CanExecuteChanged to CommandManager.RequerySuggested, so WPF re-queries CanExecute on
 * its own schedule rather than on explicit raises.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace EvtaRia.Misc
{
    /// <summary>ICommand over a delegate; an async body runs on the caller's context and is not awaited.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            // Wrapping the Action in a completed Task lets Execute treat both constructor forms
            // the same way.
            _execute = _ => { execute(); return Task.CompletedTask; };
            _canExecute = canExecute;
        }

        public DelegateCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = _ => execute();
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// With no predicate, the command is always executable.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        /// <summary>
        /// Execute returns when the body first awaits. An exception from the Task is rethrown on
        /// the captured synchronization context, not to the caller.
        /// </summary>
        public async void Execute(object parameter) => await _execute(parameter);
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(Cast(parameter)) ?? true;

        public void Execute(object parameter) => _execute(Cast(parameter));

        /// <summary>
        /// A parameter of another type, or null, becomes default(T), e.g. 0 for int or null for a
        /// reference type.
        /// </summary>
        private static T Cast(object parameter) => parameter is T value ? value : default;
    }
}
