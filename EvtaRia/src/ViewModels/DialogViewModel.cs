using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using EvtaRia.Misc;
using GalaSoft.MvvmLight;

namespace EvtaRia.ViewModels
{
    /// <summary>
    /// A dialog, tab or settings page. Its view (DialogControl) is made on first use of Control,
    /// with this view model as the constructor argument; the view's first Loaded runs OnLoaded,
    /// later ones OnReLoaded. Whoever shows it (an overlay, the tab host) listens for the close.
    /// </summary>
    public abstract class DialogViewModel : ViewModelBase
    {
        private FrameworkElement _control;
        private bool _loadedOnce;
        private bool _isBusy;
        private ICommand _closeCommand;

        public virtual string Title => null;
        public virtual object Icon => null;
        public virtual Type DialogControl => null;
        public string DisplayName => Title;

        public FrameworkElement Control => _control ?? (_control = CreateControl());

        public bool DialogResult { get; private set; }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(() => CloseDialog(false)));

        /// <summary>Raised once the dialog has closed (after OnClosing allowed it).</summary>
        public event EventHandler Closed;

        /// <summary>Raised for the host to take the view away.</summary>
        internal event EventHandler CloseRequested;

        protected virtual ICommand EscCommand => null;

        protected virtual bool IsFocused() => _control?.IsKeyboardFocusWithin ?? false;

        protected virtual Task OnLoaded() => Task.CompletedTask;

        protected virtual Task OnReLoaded() => Task.CompletedTask;

        protected virtual Task OnClosing(CancelEventArgs e) => Task.CompletedTask;

        public async Task CloseDialog(bool result)
        {
            var args = new CancelEventArgs();
            await OnClosing(args);
            if (args.Cancel) return;
            DialogResult = result;
            CloseRequested?.Invoke(this, EventArgs.Empty);
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public Task Close(bool? result = null) => CloseDialog(result ?? false);

        private FrameworkElement CreateControl()
        {
            var type = DialogControl ?? throw new InvalidOperationException(GetType().Name + " has no DialogControl.");
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var ctors = type.GetConstructors(flags);
            var withVm = ctors.FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(this));
            var control = (FrameworkElement)(withVm != null ? withVm.Invoke(new object[] { this }) : Activator.CreateInstance(type, true));
            if (control.DataContext == null) control.DataContext = this;
            control.Loaded += async (_, __) =>
            {
                if (_loadedOnce) { await OnReLoaded(); return; }
                _loadedOnce = true;
                await OnLoaded();
            };
            control.KeyDown += (_, e) =>
            {
                if (e.Key != Key.Escape || e.Handled || !IsFocused()) return;
                var command = EscCommand;
                if (command == null || !command.CanExecute(null)) return;
                e.Handled = true;
                command.Execute(null);
            };
            return control;
        }
    }

    /// <summary>A dialog whose view is TView; Dialog is that view.</summary>
    public abstract class DialogViewModel<TView> : DialogViewModel where TView : FrameworkElement
    {
        public override Type DialogControl => typeof(TView);
        public TView Dialog => (TView)Control;
    }
}
