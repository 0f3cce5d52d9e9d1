/*
 * The code-behind only loads the panel's XAML; no data context or event handlers are set here.
 */
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using Ixvanix.Common.Misc;


namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for InfoPanel.xaml
	/// </summary>
	public sealed partial class InfoPanel : UserControl
	{
		public InfoPanel()
		{
			InitializeComponent();
		}

	}
}
