using EvtaRia.ViewModels;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
namespace QualaFen.Views
{
    public sealed class ExchangeSelectionToggleButton : UserControl, IComponentConnector
    {
        public ExchangeSelectionToggleButton()
        {
            base.DataContextChanged += this.OnDataContextChanged;
            this.InitializeComponent();
        }

        public static readonly DependencyProperty BorderProperty = DependencyProperty.Register("Border", typeof(Thickness), typeof(ExchangeSelectionToggleButton), new PropertyMetadata(default(Thickness)));

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ExchangeSelectionViewModel viewModel)
            {
                this.dialogOverlay.ShowStaticDialog(viewModel, true, null);
            }
        }

        public Thickness Border
        {
            get
            {
                return (Thickness)base.GetValue(ExchangeSelectionToggleButton.BorderProperty);
            }
            set
            {
                base.SetValue(ExchangeSelectionToggleButton.BorderProperty, value);
            }
        }

        public void ClosePopup()
        {
            this.popup.IsOpen = false;
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Uri resourceLocator = new Uri("/QualaFen;component/views/exchanges/exchangeselectiontogglebutton.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateEventDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.exchangeToggle = (ToggleButton)target;
                    return;
                case 2:
                    this.popup = (Popup)target;
                    return;
                case 3:
                    this.contentGrid = (Grid)target;
                    return;
                case 4:
                    this.dialogOverlay = (global::EvtaRia.Controls.SubDialogOverlay)target;
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }

        internal ToggleButton exchangeToggle;
        internal global::System.Windows.Controls.Primitives.Popup popup;
        internal Grid contentGrid;
        internal global::EvtaRia.Controls.SubDialogOverlay dialogOverlay;
        private bool contentLoaded;
    }
}
