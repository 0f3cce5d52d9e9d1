/*
 * Drives a dialog that creates a price alert for one market. On load it resets the form to the
 * "Crossing" type and subscribes to ticker notifications. It then builds the sub-dialog for that
 * type and fetches the asset info and current price. Each alert type swaps in its own sub-dialog
 * view model, which is shown in the dialog's root grid and also builds the alert. Create asks that
 * sub-dialog for an alert, adds the optional message, sends it with the market's ids and closes
 * the dialog. Closing removes every trigger subscription this instance holds.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class CreateAlertDialogViewModel : DialogViewModel<CreateAlertDialogView>
{
    private readonly MarketViewModel market;

    /// <summary>
    /// Starts as "Crossing". Both "Crossing" and "TimeInterval" turn off the direction panel, and
    /// only "Crossing", "Moving" and "TimeInterval" build a sub-dialog.
    /// </summary>
    private string currentAlertType = "Crossing";

    private bool isAdvancedMode;

    private CoinInfo coinInfo;

    private decimal? currentPrice;

	private bool isBothDirection;

	private bool isUpDirection;

	private bool isDownDirection;

	private string optionalMessage;

    /// <summary>
    /// The active sub-dialog. When it implements IAlertProvider, it is also the alert source, so
    /// both CreateAlert and CanCreateAlert depend on it.
    /// </summary>
    private DialogViewModel currentSubDialogVM;

    private System.Windows.Input.ICommand createCommand;

    public CreateAlertDialogViewModel(MarketViewModel market)
    {
        this.market = market;
    }

    public MarketViewModel Market => market;

	private DialogViewModel CurrentSubDialogVM
	{
		get
		{
			return currentSubDialogVM;
		}
		set
		{
			currentSubDialogVM = value;
		}
	}

    public ILogger<CreateAlertDialogViewModel> Logger { get; set; }

    public override string Title => Loc.Get("Alerts.Create.Title");

    public override object Icon => FlatIcon.Get("AddAlertIcon");

    public bool IsAlertCreated { get; private set; }

    public string BaseSymbol => Market.BaseCurrency;

    public string QuoteSymbol => Market.QuoteCurrency;

    public bool IsDirectionPanelEnabled => CurrentAlertType != "Crossing" && CurrentAlertType != "TimeInterval";

    public CoinInfo CoinInfo
    {
        get => coinInfo;
        set
        {
            coinInfo = value;
            RaisePropertyChanged("CoinInfo");
        }
    }

    public decimal? CurrentPrice
    {
        get => currentPrice;
        set
        {
            currentPrice = value;
            RaisePropertyChanged("CurrentPrice");
        }
    }

	public bool IsBothDirection
	{
		get
		{
			return isBothDirection;
		}
		set
		{
			if (value == isBothDirection)
			{
				return;
			}
			// Each of the three direction setters writes the other two backing fields directly and
			// notifies all three, so at most one flag is true. Setting a flag to false leaves all
			// three false.
			isBothDirection = value;
			isDownDirection = false;
			isUpDirection = false;
			RaisePropertyChanged(() => IsUpDirection);
			RaisePropertyChanged(() => IsDownDirection);
			RaisePropertyChanged("IsBothDirection");
		}
	}

	public bool IsUpDirection
	{
		get
		{
			return isUpDirection;
		}
		set
		{
			if (value == isUpDirection)
			{
				return;
			}
			isUpDirection = value;
			isDownDirection = false;
			isBothDirection = false;
			RaisePropertyChanged(() => IsDownDirection);
			RaisePropertyChanged(() => IsBothDirection);
			RaisePropertyChanged("IsUpDirection");
		}
	}

	public bool IsDownDirection
	{
		get
		{
			return isDownDirection;
		}
		set
		{
			if (value == isDownDirection)
			{
				return;
			}
			isDownDirection = value;
			isUpDirection = false;
			isBothDirection = false;
			RaisePropertyChanged(() => IsUpDirection);
			RaisePropertyChanged(() => IsBothDirection);
			RaisePropertyChanged("IsDownDirection");
		}
	}

	public string OptionalMessage
	{
		get
		{
			return optionalMessage;
		}
		set
		{
			if (value == optionalMessage)
			{
				return;
			}
			optionalMessage = value;
			RaisePropertyChanged("OptionalMessage");
		}
	}

    public string ExchangeName => Market.ExchangeName;

    public IAlertRequestsService AlertService { get; set; }

    public ITriggerService TriggerService { get; set; }

    public ITickerRequestService TickerRequestService { get; set; }

    public ICoinInfoRequestsService CoinInfoRequestsService { get; set; }

	/// <summary>
	/// Built lazily once. Its can-execute asks the sub-dialog for pending alerts and is false when
	/// there is no provider.
	/// </summary>
	public System.Windows.Input.ICommand CreateCommand => createCommand ??= new DelegateCommand(CreateAlert, CanCreateAlert);

    private IAlertProvider GetAlertProvider()
    {
        return CurrentSubDialogVM as IAlertProvider;
    }

    protected override System.Windows.Input.ICommand EscCommand => CancelCommand;

    protected override bool IsFocused()
    {
        return this.Dialog.IsKeyboardFocusWithin;
    }

	/// <summary>
	/// These getters return a new command instance on every access.
	/// </summary>
	public System.Windows.Input.ICommand CancelCommand => new DelegateCommand(Cancel);
	public System.Windows.Input.ICommand ToggleSimpleModeCommand => new DelegateCommand(ToggleSimpleMode);
	public System.Windows.Input.ICommand ToggleAdvancedModeCommand => new DelegateCommand(ToggleAdvancedMode);
	public System.Windows.Input.ICommand OpenNotificationsSettingsPageCommand => new DelegateCommand(OpenNotificationsSettingsPage);
	public bool IsAdvancedMode
	{
		get
		{
			return isAdvancedMode;
		}
		set
		{
			if (value == isAdvancedMode)
			{
				return;
			}
			isAdvancedMode = value;
			RaisePropertyChanged("IsAdvancedMode");
		}
	}

	public string CurrentAlertType
	{
		get
		{
			return currentAlertType;
		}
		set
		{
			if (value == currentAlertType)
			{
				return;
			}
			// Notifies first, then tears down and rebuilds the sub-dialog for the new type.
			currentAlertType = value;
			RaisePropertyChanged("CurrentAlertType");
			UpdateUIBasedOnAlertType();
		}
	}

    private void Cancel()
    {
        this.CloseDialog(true);
    }

    private async void CreateAlert()
    {
        try
        {
            // With no provider or no alert, it returns without closing, so the dialog stays open.
            var alert = GetAlertProvider()?.GetAlert(this);
            if (alert == null)
            {
                return;
            }
            alert.OptionalMessage = OptionalMessage;
            await AlertService.Create(Market.Model.Id, Market.Model.ExchangeId, alert);
            // Set only after the service call succeeds. A failure is logged and leaves the dialog
            // open and the flag false.
            IsAlertCreated = true;
            this.CloseDialog(true);
        }
        catch (Exception ex)
        {
            this.Logger.LogError(ex, "Create alert dialog vm create");
        }
    }

    /// <summary>
    /// Checks Up, then Down, then Both. It returns null when all three flags are false.
    /// </summary>
    public AlertDirection? GetAlertDirection() {
        if (IsUpDirection)
        {
            return AlertDirection.Up;
        }

        if (IsDownDirection)
        {
            return AlertDirection.Down;
        }

        if (IsBothDirection)
        {
            return AlertDirection.Both;
        }

        return null;
    }
	protected override async Task OnLoaded()
	{
		try
		{
			ResetAdvancedSettings();
			await TriggerService.Subscribe<TickersUpdated>(this, OnTickersUpdated);
			UpdateUIBasedOnAlertType();
			// An exception here skips the price fetch below. Later ticker notifications can still
			// fill the price.
			CoinInfo = await CoinInfoRequestsService.GetBasicAssetInfo(Market.BaseCurrency);
			UpdatePriceLimitInitialValue();
		}
		catch (Exception ex)
		{
			this.Logger.LogError(ex, "Create alert dialog vm load");
		}
	}

    private void UpdateUIBasedOnAlertType()
    {
        // The previous sub-dialog is closed before it is replaced.
        CurrentSubDialogVM?.CloseDialog(true);

        if (CurrentAlertType == "Crossing")
        {
            CurrentSubDialogVM = new AlertCreatorViewModel(this).BuildUp();
            // A crossing alert always starts with both directions selected.
            IsBothDirection = true;
        }
        else if (CurrentAlertType == "Moving")
        {
            CurrentSubDialogVM = new MovingAlertDialogViewModel(this).BuildUp();
        }
        else if (CurrentAlertType == "TimeInterval")
        {
            CurrentSubDialogVM = new IntervalDialogViewModel().BuildUp();
        }

        if (CurrentSubDialogVM != null)
        {
            SubDialogOverlay subDialog = new()
            {
                IsAnimationEnabled = false,
            };
            // The grid is cleared so only one overlay exists at a time. hideParent hides this
            // dialog's own content behind the sub-dialog.
            Dialog.RootGrid.Children.Clear();
            Dialog.RootGrid.Children.Add(subDialog);
            subDialog.ShowStaticDialog(CurrentSubDialogVM, hideParent: true);
            RaisePropertyChanged(() => IsDirectionPanelEnabled);
        }
    }

    private void OnTickersUpdated(TickersUpdated notification)
    {
        // Filters by exchange only, so any ticker update on that exchange refetches the price for
        // this market's pair.
        if (Market.ExchangeId == notification.ExchangeId)
        {
            UpdatePriceLimitInitialValue();
        }
    }

    /// <summary>
    /// async void, so every exception must be caught here. A missing ticker sets the price to null.
    /// </summary>
    private async void UpdatePriceLimitInitialValue()
    {
        try
        {
            var ticker = await TickerRequestService.Get(Market.ExchangeId, Market.QuoteCurrency, Market.BaseCurrency);
            CurrentPrice = ticker?.Price;
        }
        catch (Exception ex)
        {
            this.Logger.LogError(ex, "Create alert dialog vm ticker update");
        }
    }

    protected override Task OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // Stops OnTickersUpdated from running after the dialog closes.
        TriggerService.UnsubscribeFromAll(this);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns to the defaults (Crossing, both directions, empty message). This rebuilds the
    /// sub-dialog only if the type actually changes.
    /// </summary>
    private void ToggleSimpleMode()
    {
        IsAdvancedMode = false;
        ResetAdvancedSettings();
    }

    private void ResetAdvancedSettings()
    {
        CurrentAlertType = "Crossing";
        IsBothDirection = true;
        OptionalMessage = string.Empty;
    }

    private async void OpenNotificationsSettingsPage()
    {
        await TriggerService.PushTypeAsync(typeof(PopupNotificationSettingsViewModel));
    }

    private void ToggleAdvancedMode()
    {
        IsAdvancedMode = true;
    }

    private bool CanCreateAlert()
    {
        return GetAlertProvider()?.HasPendingAlerts() ?? false;
    }
}
