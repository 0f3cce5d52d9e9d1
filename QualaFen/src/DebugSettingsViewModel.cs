/*
 * Backs the debug settings dialog. It loads SettingsDebug from SettingService the first time
 * Settings is read and exposes its Seq endpoint and log-menu flag for binding. It also offers
 * commands that open the logs folder, a testing dialog, release notes and the Seq app in a tab.
 * The connection command shows a busy dialog and sends a GET to the endpoint's account page. It
 * stores the result in Settings.IsSeqConnected, reports it in a message dialog and then refreshes
 * the bound status text. Editing SeqEndpoint clears the connected flag, so the status shows not
 * connected until the new address is tested.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Ixvanix.App.ViewModels.Other;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Settings;

using Microsoft.Extensions.Logging;

using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using EvtaRia.Views;

using RalroRel;

using QualaFen.Views;

sealed class DebugSettingsViewModel : DialogViewModel<DebugSettingsView> {
	private SettingsDebug settings;
	private ICommand connectionCommand;
	private ICommand openSeqAppCommand;

	public ISettingService SettingService { get; set; }

	/// <summary>
	/// The settings object is kept after the first read. SettingService must be assigned before
	/// then, because the getter calls it directly.
	/// </summary>
	public SettingsDebug Settings {
		get {
			if (settings != null) {
				return settings;
			}

			settings = SettingService.GetSettings<SettingsDebug>();
			return settings;
		}
	}

	public ILogger<DebugSettingsViewModel> Logger { get; set; }

	#region Title

	public override object Icon { get { return FlatIcon.Get("BugIcon"); } }

	public override string Title {
		get { return Loc.Get("Settings.Debug.Title"); }
	}

	#endregion

	#region SeqEndpoint

	public string SeqConnectionStatus {
		// Only an exact true shows the connected text; any other value shows not connected.
		get { return Settings.IsSeqConnected == true ? Loc.Get("Settings.Debug.Connected") : Loc.Get("Settings.Debug.NotConnected"); }
	}

	public string SeqEndpoint {
		get { return Settings.SeqEndpoint; }
		set {
			Settings.SeqEndpoint = value;
			// The setter has no equality check, so any assignment, even of identical text, resets
			// the flag and raises both change events.
			Settings.IsSeqConnected = false;
			this.RaisePropertyChanged(() => SeqEndpoint);
			this.RaisePropertyChanged(() => SeqConnectionStatus);
		}
	}

	public bool? AddLogsButtonToMainMenu {
		get { return Settings.AddLogsButtonToMainMenu; }
		set {
			Settings.AddLogsButtonToMainMenu = value;
			this.RaisePropertyChanged(() => AddLogsButtonToMainMenu);
		}
	}

	/// <summary>
	/// This command and the next two are new instances on every read, unlike ConnectionCommand and
	/// OpenSeqAppCommand, which are cached in fields.
	/// </summary>
	public ICommand OpenTextLogsDirCommand {
		get {
			return new DelegateCommand(() => {
				Process.Start(AppDirectoriesConfigurationProvider.GetLogsDirectory());
			});
		}
	}

	public ICommand OpenTestingToolCommand {
		get {
			return new DelegateCommand(() => {
				_ = Dialog.DialogOverlay.ShowDialog(new NotificationTestDialogViewModel().BuildUp());
			});
		}
	}

	public ICommand ShowReleaseNotesCommand {
		get {
			return new DelegateCommand(() => {
				// If the main window is not a TabbedWindow, the null-conditional call below shows
				// nothing.
				TabbedWindow? mainWindow = Application.Current.MainWindow as TabbedWindow;
				var details = new UpdateDetailsDialogViewModel().BuildUp();
				var d = new TitledDialogViewModel(details, true);
				mainWindow?.SubDialogOverlay.ShowDialog(d);
			});
		}
	}

	public ICommand ConnectionCommand {
		get {
			// The command is built once and is enabled only while SeqEndpoint is neither null nor
			// empty.
			return connectionCommand ??= new DelegateCommand(async () => {
				var busyModel = new BusyDialogViewModel(null);
				try {
					_ = Dialog.DialogOverlay.ShowDialog(busyModel);

					// Test connection
					string seqUserTestUrl = SeqEndpoint.TrimEnd('/') + "/#/user/account";
					HttpClient client = new(seqUserTestUrl, "GET");
					// If the request throws, or anything later in this block does, control goes to
					// the catch, which marks the endpoint not connected even if the flag was
					// already set to true.
					await client.GetResponseAsync(true);

					Settings.IsSeqConnected = true;

					await busyModel.Close(true);
					await Dialog.DialogOverlay.ShowDialog(new TextMessageDialogViewModel(Loc.Get("Settings.Debug.ConnectedMessage"), MessageBoxButton.OK, MessageBoxImage.Information));
				}
				catch (Exception) {
					await busyModel.Close(true);
					Settings.IsSeqConnected = false;
					await Dialog.DialogOverlay.ShowDialog(new TextMessageDialogViewModel(Loc.Get("Settings.Debug.ConnectionFailed"), MessageBoxButton.OK, MessageBoxImage.Stop));
				}
				// This runs after either branch so the bound status text picks up the new flag.
				this.RaisePropertyChanged(() => SeqConnectionStatus);
			}, () => !string.IsNullOrEmpty(SeqEndpoint));
		}
	}

	public ICommand OpenSeqAppCommand {
		get {
			return openSeqAppCommand ??= new DelegateCommand(() => {
				// The endpoint address itself is opened as a web page in a new tab of the shared
				// tab manager.
				WebPageDialogViewModel seqApp = new WebPageDialogViewModel(SeqEndpoint).BuildUp();
				var tabManager = EvtaRia.Controls.TabsControl.TabsControlManager.Instance;
				tabManager.Open(seqApp);
			}, () => !string.IsNullOrEmpty(SeqEndpoint));
		}
	}

	#endregion

	protected override Task OnReLoaded() {
		return base.OnReLoaded();
	}

	protected override Task OnLoaded() {
		return base.OnLoaded();
	}
}
