/*
 * Holds several small types. SingleInstanceGuard uses a named mutex keyed on the data folder, so a
 * starting process can wait for an earlier one on the same folder to quit. There is also a MediatR
 * text notification, a list item that can act as an overflow count toggle, and a marker request
 * with order priority 50. A testing dialog sends sample notifications and resizes the main window,
 * a JSON model reads a Seq user account, and a quick-charts settings view model loads its settings
 * on first read and writes each bound property straight into them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Ixvanix.App.ViewModels.QuickCharts;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models;
using Enums = Ixvanix.Models.Enums;
using Ixvanix.Models.Attributes;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Models;
using Ixvanix.Requests.Requests;

using MediatR;

using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;

using Newtonsoft.Json;

using QualaFen.Views;

/// <summary>
/// The mutex that wins is stored in the static guard field, so it stays referenced after TryAcquire
/// returns.
/// </summary>
public static class SingleInstanceGuard {
	private static readonly TimeSpan QuitTimeout = TimeSpan.FromSeconds(30);
	private static readonly TimeSpan QuitPollInterval = TimeSpan.FromMilliseconds(250);
	private static Mutex? guard;

	/// <summary>
	/// Returns true as soon as otherInstanceClosed reports true. Returns false once this process
	/// holds the folder's mutex, or after the timeout without holding it. The callback is checked
	/// before each acquire attempt. With a 30 s timeout and a 250 ms poll, the loop makes at most
	/// about 120 attempts.
	/// </summary>
	public static bool WaitForInstance(string dataFolder, Func<bool> otherInstanceClosed) {
		if (otherInstanceClosed()) {
			return true;
		}
		if (TryAcquire(dataFolder)) {
			return false;
		}

		DateTime deadline = DateTime.UtcNow + QuitTimeout;
		while (DateTime.UtcNow < deadline) {
			Thread.Sleep(QuitPollInterval);
			if (otherInstanceClosed()) {
				return true;
			}
			if (TryAcquire(dataFolder)) {
				return false;
			}
		}

		// The timeout is logged rather than thrown, and startup goes on without owning the mutex.
		ErrorLogger.LogError("Single instance", new TimeoutException(
			$"The data folder is claimed by another QualaFen that did not answer within {QuitTimeout.TotalSeconds:0} s; starting another"));
		return false;
	}

	private static bool TryAcquire(string dataFolder) {
		// The data folder path is used as the mutex name (backslashes, which Windows reads as a
		// namespace separator, made slashes), so every process pointed at the same folder contends
		// for the same mutex.
		Mutex mutex = new(false, dataFolder.Replace('\\', '/'));
		try {
			// WaitOne(0) tests without blocking. A failed attempt disposes its own handle, so only
			// a winning handle is kept.
			if (!mutex.WaitOne(0)) {
				mutex.Dispose();
				return false;
			}
		}
		catch (AbandonedMutexException) {
		}

		guard = mutex;
		return true;
	}
}

public sealed class TextNotification : INotification {
	private readonly string message;
	public TextNotification(string message) {
		this.message = message;
	}
	public string GetMessage() {
		return message;
	}
}

/// <summary>
/// Items built with the constructor keep IsToggle and IsExpanded false; only CreateCountItem sets
/// them.
/// </summary>
sealed class ExpandableItem {
	private readonly bool isSelected;

	public ExpandableItem(string name, bool isSelected) {
		Name = name;
		this.isSelected = isSelected;
	}

	public string Name { get; private set; }

	public bool IsSelected { get { return isSelected; } }

	public bool IsToggle { get; private set; }

	public bool IsExpanded { get; private set; }

	public static ExpandableItem CreateCountItem(int hiddenCount) {
		ExpandableItem result = new(hiddenCount > 0 ? "+" + hiddenCount : string.Empty, false);
		result.IsToggle = true;
		// Expanded only when hiddenCount is zero; a positive count shows as e.g. "+3", zero or
		// negative as an empty name.
		result.IsExpanded = hiddenCount == 0;
		return result;
	}
}

/// <summary>
/// This request carries no data; only its type and its OrderPriority value of 50 identify it.
/// </summary>
[OrderPriority(50)]
public sealed class InitializeDebugSettingsRequest : IInitializeServiceRequest {
}

sealed class NotificationTestDialogViewModel : DialogViewModel<InternalTestingToolDialog> {
	protected override ICommand EscCommand { get { return CloseCommand; } }

	/// <summary>
	/// The dialog counts as focused while keyboard focus is anywhere inside it, not only on the
	/// dialog element.
	/// </summary>
	protected override bool IsFocused() {
		return Dialog.IsKeyboardFocusWithin;
	}

	protected override Task OnLoaded() {
		// Focusable is set first because WPF's Focus does nothing on an element that cannot take
		// focus.
		GuiUtils.Invoke(() => {
			Dialog.Focusable = true;
			_ = Dialog.Focus();
		});

		return base.OnLoaded();
	}

	public ITriggerService TriggerService { get; set; }

	public IChromeNotificationRequestsService ChromeNotificationRequests { get; set; }

	public ICommand SendTestNotifications {
		get {
			// Queues one notification each of the Warning, Error and Information types, all with
			// the same title and body.
			return new DelegateCommand(() => {
				ChromeNotificationRequests.Add(Enums.ChromeNotificationType.Warning, "Test", "Test Content");
				ChromeNotificationRequests.Add(Enums.ChromeNotificationType.Error, "Test", "Test Content");
				ChromeNotificationRequests.Add(Enums.ChromeNotificationType.Information, "Test", "Test Content");
			});
		}
	}

	#region Screenshot resolution

	public ICommand SetMainScreenshotResolution {
		get {
			return new DelegateCommand(() => {
				// In WPF, Width and Height are in device-independent units.
				Application.Current.MainWindow.Width = 1410;
				Application.Current.MainWindow.Height = 882;
			});
		}
	}

	public ICommand SetDefaultScreenshotResolution {
		get {
			return new DelegateCommand(() => {
				Application.Current.MainWindow.Width = 1508;
				Application.Current.MainWindow.Height = 875;
			});
		}
	}

	#endregion
}

/// <summary>
/// Newtonsoft attributes map the snake_case JSON fields first_name and username onto these
/// properties.
/// </summary>
public sealed class SeqUserAccount {
	[JsonProperty("first_name")]
	public string? FirstName { get; set; }

	[JsonProperty("username")]
	public string? UserName { get; set; }
}

sealed class QuickChartsSettingsViewModel : DialogViewModel<QuickChartsSettingsView> {
	private SettingsQuickCharts? settings;

	public ISettingService? SettingsService { get; set; }

	public ICommand OpenStyleEditorCommand {
		get { return new DelegateCommand(() => { Dialog.SubDialog.ShowDialog(new QuickChartStyleEditDialogViewModel().BuildUp()); }); }
	}

	/// <summary>
	/// SettingsService must be assigned before the first read. The null-forgiving operator only
	/// silences the compiler warning; it does not guard against null at run time.
	/// </summary>
	public SettingsQuickCharts Settings {
		get {
			if (settings!=null) {
				return settings;
			}

			settings=SettingsService!.GetSettings<SettingsQuickCharts>();
			return settings;
		}
	}

	public double Width {
		get { return Settings.Width; }
		set {
			// Each setter here returns early on an equal value. In that case the settings object
			// is not written and no change event fires.
			if (value.Equals(Settings.Width)) {
				return;
			}

			Settings.Width=value;
			this.RaisePropertyChanged(() => Width);
		}
	}

	public double Height {
		get { return Settings.Height; }
		set {
			if (value.Equals(Settings.Height)) {
				return;
			}

			Settings.Height=value;
			this.RaisePropertyChanged(() => Height);
		}
	}

	public bool ShowVolume {
		get { return Settings.ShowVolume; }
		set {
			if (value.Equals(Settings.ShowVolume)) {
				return;
			}

			Settings.ShowVolume=value;
			this.RaisePropertyChanged(() => ShowVolume);
		}
	}

	public bool ShowSma {
		get { return Settings.ShowSma; }
		set {
			if (value.Equals(Settings.ShowSma)) {
				return;
			}

			Settings.ShowSma=value;
			this.RaisePropertyChanged(() => ShowSma);
		}
	}

	/// <summary>
	/// The bound name SmaPeriods stores into the setting named SmaLength.
	/// </summary>
	public int SmaPeriods {
		get { return Settings.SmaLength; }
		set {
			if (value.Equals(Settings.SmaLength)) {
				return;
			}

			Settings.SmaLength=value;
			this.RaisePropertyChanged(() => SmaPeriods);
		}
	}

	public bool FillAreaBelowCandles {
		get { return Settings.FillAreaBelowCandles; }
		set {
			if (value.Equals(Settings.FillAreaBelowCandles)) {
				return;
			}

			Settings.FillAreaBelowCandles=value;
			this.RaisePropertyChanged(() => FillAreaBelowCandles);
		}
	}

	#region Title

	public override object Icon { get { return FlatIcon.Get("QuickChartIcon"); } }

	public override string Title {
		get { return Loc.Get("Settings.QuickCharts.PageTitle"); }
	}

	#endregion
}
