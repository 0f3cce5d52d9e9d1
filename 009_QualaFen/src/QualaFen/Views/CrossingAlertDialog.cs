using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace QualaFen.Views {
    internal sealed class CrossingAlertDialog : UserControl, IComponentConnector
    {
        private bool contentLoaded;

        public CrossingAlertDialog(AlertCreatorViewModel dialog)
        {
            this.DataContext = dialog;
            this.InitializeComponent();
        }
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Uri resourceLocator = new Uri("/QualaFen;component/views/alerts/alerttypes/crossingalertdialog.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            this.contentLoaded = true;
        }
    }
}
