/*
 * User control for an alert dialog bound to the given AlertCreatorViewModel, set as DataContext
 * before the markup loads.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace QualaFen.Views {
    internal sealed partial class CrossingAlertDialog : UserControl
    {
        public CrossingAlertDialog(AlertCreatorViewModel dialog)
        {
            this.DataContext = dialog;
            this.InitializeComponent();
        }
    }
}
