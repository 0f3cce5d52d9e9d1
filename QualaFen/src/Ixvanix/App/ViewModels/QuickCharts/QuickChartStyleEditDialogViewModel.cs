/*
 * Lets the user edit the quick-chart style strings, which are stored separately for the light and
 * dark themes. OnLoaded copies the active skin name and both stored strings into bindable
 * properties, and edits stay in the view model until Save writes both back to the cached settings
 * object and closes with true. Cancel or Esc closes with false and writes nothing. Reset asks for
 * confirmation in a sub-dialog and, on Yes, restores the settings' defaults and closes.
 */
using Ixvanix.Models.Settings;
using System.Linq.Expressions;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QualaFen.Views;

namespace Ixvanix.App.ViewModels.QuickCharts
{
	public class QuickChartStyleEditDialogViewModel : DialogViewModel<QuickChartStyleEditDialog>
	{
		private string _currentTheme = string.Empty;
		private string _lightThemeStyle = string.Empty;
		private string _darkThemeStyle = string.Empty;

		public QuickChartStyleEditDialogViewModel() { }

		public override string Title => Loc.Get("QuickChartStyleEditor.PageTitle");
		public override object Icon => FlatIcon.Get("SquareEditOutline");
		public ICommand CancelCommand => new DelegateCommand(CancelWorker);
		public ICommand SaveCommand => new DelegateCommand(SaveWorker);
		public ICommand ResetCommand => new DelegateCommand(ResetWorker);
		protected override ICommand EscCommand => CancelCommand;
		/// <summary>
		/// Returns false while a sub-dialog such as the reset confirmation shows its background, so
		/// the editor does not count as focused underneath it.
		/// </summary>
		protected override bool IsFocused() => !Dialog.SubDialog.IsBackgroundBorderVisible && Dialog.IsKeyboardFocusWithin;

		private SettingsQuickCharts? _settings = null;
		public ISettingService? SettingService { get; set; } = null;
		/// <summary>
		/// Fetches the settings object on first use and reuses it afterwards, so SettingService
		/// must be set before OnLoaded because it is dereferenced with the null-forgiving operator.
		/// </summary>
		private SettingsQuickCharts GetAppSettings()
		{
			return _settings ?? (_settings = SettingService!.GetSettings<SettingsQuickCharts>());
		}

		/// <summary>
		/// Only the exact strings Dark and Light match, so any other skin name leaves both flags
		/// false.
		/// </summary>
		public bool IsDarkTheme => CurrentTheme == "Dark";
		public bool IsLightTheme => CurrentTheme == "Light";
		public string CurrentTheme
		{
			get { return _currentTheme; }
			set
			{
				if (value == _currentTheme)
					return;
				_currentTheme = value;
				RaisePropertyChanged(nameof(CurrentTheme));
				// Both flags are derived from CurrentTheme and have no setters of their own, so
				// they are re-announced here.
				RaisePropertyChanged(() => IsDarkTheme);
				RaisePropertyChanged(() => IsLightTheme);
			}
		}
		public string LightThemeStyle
		{
			get { return _lightThemeStyle; }
			set
			{
				if (value == _lightThemeStyle)
					return;
				_lightThemeStyle = value;
				RaisePropertyChanged(nameof(LightThemeStyle));
			}
		}
		public string DarkThemeStyle
		{
			get { return _darkThemeStyle; }
			set
			{
				if (value == _darkThemeStyle)
					return;
				_darkThemeStyle = value;
				RaisePropertyChanged(nameof(DarkThemeStyle));
			}
		}

		protected override Task OnLoaded()
		{
			CurrentTheme = AppSkin.Current.Skin;
			DarkThemeStyle = GetAppSettings().DarkThemeStyles;
			LightThemeStyle = GetAppSettings().LightThemeStyles;
			// After the values are loaded, the dialog is made focusable and focused so it can take
			// keyboard input.
			GuiUtils.Invoke(() =>
			{
				Dialog.Focusable = true;
				Dialog.Focus();
			}, true);
			return base.OnLoaded();
		}

		async void ResetWorker()
		{
			var dlg = new TextMessageDialogViewModel(Loc.Get("QuickChartStyleEditor.ResetConfirm"),
				MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
			await Dialog.SubDialog.ShowDialog(dlg);
			if (dlg.Result == MessageBoxResult.Yes)
			{
				// Resetting changes the stored settings at once, before the dialog closes, and the
				// reloaded values are copied back so the properties match what is now stored.
				GetAppSettings().ResetStyles();
				DarkThemeStyle = GetAppSettings().DarkThemeStyles;
				LightThemeStyle = GetAppSettings().LightThemeStyles;
				CloseDialog(true);
			}
			else
			{
				// On No, focus is handed back to the editor dialog after the confirmation
				// sub-dialog closes.
				GuiUtils.Invoke(() =>
				{
					Dialog.Focusable = true;
					Dialog.Focus();
				}, true);
			}
		}

		void SaveWorker()
		{
			// Both strings are written even if only one was edited, because the equality checks in
			// the setters suppress notifications, not saving.
			GetAppSettings().DarkThemeStyles = DarkThemeStyle;
			GetAppSettings().LightThemeStyles = LightThemeStyle;
			CloseDialog(true);
		}

		void CancelWorker()
		{
			// Closing with false leaves the stored settings untouched, and text typed into the
			// style properties is dropped with the dialog.
			CloseDialog(false);
		}
	}
}
