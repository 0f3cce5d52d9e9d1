/*
 * User control with no logic of its own; its constructor only loads the content declared in
 * markup.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace QualaFen.Views {
    public sealed partial class NotificationPopup : UserControl
    {
        public NotificationPopup()
        {
            this.InitializeComponent();
        }

    }
}
