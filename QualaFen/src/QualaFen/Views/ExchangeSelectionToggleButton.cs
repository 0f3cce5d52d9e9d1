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
    public sealed partial class ExchangeSelectionToggleButton : UserControl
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

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateEventDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

    }
}
