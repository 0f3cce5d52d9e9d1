/*
 * User control bound to the given MovingAlertDialogViewModel, which becomes its DataContext before
 * InitializeComponent loads the markup.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace QualaFen.Views {
    internal sealed partial class MovingAlertDialog : UserControl {
        public MovingAlertDialog(MovingAlertDialogViewModel alert)
        {
            this.DataContext = alert;
            this.InitializeComponent();
        }

    }
}
