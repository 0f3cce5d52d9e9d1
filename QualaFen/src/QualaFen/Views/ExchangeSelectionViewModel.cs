/*
 * Drives a dialog for picking an exchange and, optionally, a market. When the dialog loads, it
 * fills the exchange list from the IExchangeList service, picks a starting exchange, and may open
 * a nested MarketSelectorViewModel overlay for that exchange. A market confirmed in the overlay
 * passes through OnMarketSelectionConfirmed, SelectMarket and RaiseMarketSelected to the
 * registered handlers, and closes the dialog when closeOnSelection is set. SelectedExchange,
 * SelectedMarket and IsMarketSelection are the shared state; IsMarketSelection stays true while
 * the overlay is shown. ViewModelService, SettingService and Logger are read without null checks,
 * so they need to be assigned before the dialog loads.
 */
#pragma warning disable
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ixvanix.App.ViewModels.Exchanges;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Models.Settings;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using EvtaRia.Misc;

namespace QualaFen.Views
{
    internal sealed class ExchangeSelectionViewModel : EvtaRia.ViewModels.DialogViewModel<ExchangeSelectionControl> {
        private Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel selectedExchange;
        private Ixvanix.App.ViewModels.Markets.MarketViewModel selectedMarket;
        private readonly bool includeAllExchanges;
        /// <summary>
        /// Only the parameterless constructor sets these two flags to true; the other constructors
        /// leave both false. closeOnSelection makes a chosen market, or a cancelled required
        /// selection, close this dialog. isTopLevel is passed to the market selector and chooses
        /// the ShowDialog mode.
        /// </summary>
        private readonly bool closeOnSelection, isTopLevel;
        private bool isMarketSelection;
        private IExchangeList viewModelService;
        private Ixvanix.Common.ISettingService settingService;
        private ILogger<ExchangeSelectionViewModel> logger;
        private MarketSelectorViewModel marketSelectionVm;
        /// <summary>
        /// When this is Required, list clicks no longer select an exchange, loading opens the
        /// market overlay straight away, and cancelling the overlay either closes the dialog or
        /// reopens the overlay.
        /// </summary>
        private RequirementLevel marketSelection;
        private bool hidePresetsButton;
        private Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> exchangeSelected;
        private Action cancelRequested;
        private Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> marketSelected;
        /// <summary>
        /// Chains to the bool constructor first so that includeAllExchanges is false. The two
        /// readonly flags can still be assigned here because this is a constructor body.
        /// </summary>
        public ExchangeSelectionViewModel()
            : this( false) {
            this.closeOnSelection = true;
            this.isTopLevel = true;

        }

        /// <summary>
        /// market must not be null because its Exchange is read. With both selections already set,
        /// OnLoaded skips its first two branches and opens the market overlay for this exchange.
        /// </summary>
        public ExchangeSelectionViewModel( Ixvanix.App.ViewModels.Markets.MarketViewModel market)
            : this( false) {
            this.SelectedExchange = market.Exchange;
            this.SelectedMarket = market;
        }

        public ExchangeSelectionViewModel( bool includeAllExchanges) { this.includeAllExchanges = includeAllExchanges; }
        public override string Title { get => Loc.Get( "Exchange.AddNew"); }
        protected override System.Windows.Input.ICommand EscCommand { get => base.CloseCommand; }
        /// <summary>
        /// Returns false while the market overlay is open, so this dialog does not count as focused
        /// underneath it.
        /// </summary>
        protected override bool IsFocused() => !this.IsMarketSelection && base.Dialog.IsKeyboardFocusWithin;

        public IExchangeList ViewModelService { get => viewModelService; set => viewModelService = value; }
        public ISettingService SettingService { get => settingService; set => settingService = value; }
        public ILogger<ExchangeSelectionViewModel> Logger { get => logger; set => logger = value; }
        public MarketSelectorViewModel MarketSelectionVm { get => marketSelectionVm; private set => marketSelectionVm = value; }
        public bool IsMarketSelection
        {
            get => isMarketSelection;
            set {
                if (value == this.isMarketSelection)
                    return;
                this.isMarketSelection = value;
                this.RaisePropertyChanged( "IsMarketSelection");
            }
        }

        public RequirementLevel MarketSelection { get => marketSelection; set => marketSelection = value; }
        public bool HidePresetsButton { get => hidePresetsButton; set => hidePresetsButton = value; }
        public System.ComponentModel.ICollectionView Exchanges { get => this.ViewModelService.View; }
        public System.Collections.ObjectModel.ObservableCollection<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> Items { get => this.ViewModelService.Items; }
        /// <summary>
        /// A new RelayCommand is built on every read, so each binding gets its own instance.
        /// </summary>
        public System.Windows.Input.ICommand GoToMarketSelectionCommand => new GalaSoft.MvvmLight.Command.RelayCommand<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>( this.ShowMarketSelection, false);
        public System.Windows.Input.ICommand ItemClickCommand => new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.RoutedEventArgs>( this.OnItemClick, false);
        private void OnItemClick( System.Windows.RoutedEventArgs routedEventArgs)
        {
            try
            {
                // Walks up from the clicked element to its ListBoxItem and uses that item's
                // DataContext. A click outside any item, or a DataContext of another type, throws,
                // and the catch below logs it.
                Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel exchange = (Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel)EvtaRia.Misc.GuiUtils.FindParent<System.Windows.Controls.ListBoxItem>( (System.Windows.DependencyObject)routedEventArgs.OriginalSource).DataContext;
                // In Required mode a click is ignored here, and the market overlay is the only way
                // to choose.
                if (this.MarketSelection != RequirementLevel.Required)
                    this.SelectExchange( exchange);
            }
            catch (System.Exception exception)
            {
                this.Logger.LogError( exception, "Exchange Selection view model item click");
            }
        }

        public bool HasItems => this.ViewModelService.Items.Any<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>();
        /// <summary>
        /// Removes AllExchangesViewModel entries before testing. For example, items [All, A, B]
        /// leave [A, B] and give true, while [All] alone gives false.
        /// </summary>
        public bool HasItemsExceptAllExchanges => this.ViewModelService.Items.Except<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>( this.ViewModelService.Items.OfType<AllExchangesViewModel>()).Any<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>();

        public Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel SelectedExchange
        {
            get => this.selectedExchange;
            // Raises a notification on every assignment, even when the value has not changed.
            set {
                this.selectedExchange = value;
                this.RaisePropertyChanged<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>( () => this.SelectedExchange);
            }
        }

        public Ixvanix.App.ViewModels.Markets.MarketViewModel SelectedMarket
        {
            get => this.selectedMarket;
            private set {
                this.selectedMarket = value;
                this.RaisePropertyChanged<Ixvanix.App.ViewModels.Markets.MarketViewModel>( () => this.SelectedMarket);
            }
        }

        /// <summary>
        /// Adds the handler without a lock. It reads the field, builds the combined delegate, and
        /// publishes it only if the field still holds the value it read. If another thread changed
        /// the field first, it retries with the newer value.
        /// </summary>
        public void AddExchangeSelectedHandler( System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> action) {
            System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> current = this.exchangeSelected;
            while (true)
            {
                System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> expected = current;
                System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> updated = ( System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>)System.Delegate.Combine( expected, action);
                current = System.Threading.Interlocked.CompareExchange<System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>>( ref this.exchangeSelected, updated, expected);
                if ((object)current == (object)expected)
                    break;
            }
        }
        /// <summary>
        /// Uses the same compare-exchange loop with Delegate.Remove. Removing a handler that was
        /// never added leaves the field as it was.
        /// </summary>
        public void RemoveExchangeSelectedHandler( System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> action) {
            System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> current = this.exchangeSelected;
            while (true)
            {
                System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> expected = current;
                System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> updated = ( System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>)System.Delegate.Remove( expected, action);
                current = System.Threading.Interlocked.CompareExchange<System.Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>>( ref this.exchangeSelected, updated, expected);
                if ((object)current == (object)expected)
                    break;
            }
        }
        /// <summary>
        /// Uses the same lock-free add pattern for the cancelRequested handlers, which fire when a
        /// required market selection is cancelled inside a dialog that does not close on selection.
        /// </summary>
        public void AddCancelHandler( System.Action action) {
            System.Action current = this.cancelRequested;
            while (true)
            {
                System.Action expected = current;
                System.Action updated = ( System.Action)System.Delegate.Combine( expected, action);
                current = System.Threading.Interlocked.CompareExchange<System.Action>( ref this.cancelRequested, updated, expected);
                if ((object)current == (object)expected)
                    break;
            }
        }
        public void RemoveCancelHandler( System.Action action) {
            System.Action current = this.cancelRequested;
            while (true)
            {
                System.Action expected = current;
                System.Action updated = ( System.Action)System.Delegate.Remove( expected, action);
                current = System.Threading.Interlocked.CompareExchange<System.Action>( ref this.cancelRequested, updated, expected);
                if ((object)current == (object)expected)
                    break;
            }
        }
        public void AddMarketSelectedHandler( System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> action) {
            System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> current = this.marketSelected;
            while (true)
            {
                System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> expected = current;
                System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> updated = ( System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel>)System.Delegate.Combine( expected, action);
                current = System.Threading.Interlocked.CompareExchange<System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel>>( ref this.marketSelected, updated, expected);
                if ((object)current == (object)expected)
                    break;
            }
        }
        public void RemoveMarketSelectedHandler( System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> action) {
            System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> current = this.marketSelected;
            while (true)
            {
                System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> expected = current;
                System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> updated = ( System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel>)System.Delegate.Remove( expected, action);
                current = System.Threading.Interlocked.CompareExchange<System.Action<Ixvanix.App.ViewModels.Markets.MarketViewModel>>( ref this.marketSelected, updated, expected);
                if ((object)current == (object)expected)
                    break;
            }
        }
        /// <summary>
        /// async void, so callers cannot await it. The code up to the first await runs
        /// synchronously, which means MarketSelectionVm is already set when the call returns to its
        /// caller.
        /// </summary>
        private async void ShowMarketSelection( Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel exchange) {
            this.SettingService.GetSettings<SettingsCommon>().LastUsedExchangeId = exchange.Id;
            // Builds a fresh selector on each call, and the confirm handler is attached to that
            // new instance.
            this.MarketSelectionVm = new MarketSelectorViewModel( exchange, this.isTopLevel).BuildUp<MarketSelectorViewModel>( false);
            this.MarketSelectionVm.HidePresetsButton = this.HidePresetsButton;
            // Only exchanges that are not dimmed are offered for switching inside the selector.
            this.MarketSelectionVm.AvailableExchanges = this.ViewModelService.Items.Where( e => !e.IsDimmed).ToList();
            this.MarketSelectionVm.AddConfirmedHandler( this.OnMarketSelectionConfirmed);
            // Set before the overlay opens so that IsFocused reports false while it is shown.
            this.IsMarketSelection = true;
            Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel switchToExchange = null;
            bool wasCancelled = false;
            try {
                if (this.isTopLevel)
                    await this.Dialog.DialogOverlay.ShowDialog( this.MarketSelectionVm, true);
                else
                    await this.Dialog.DialogOverlay.ShowDialog( this.MarketSelectionVm, false);

                // Choosing a preset closes this whole dialog with a positive result. The finally
                // block below still runs afterwards.
                if ( this.MarketSelectionVm.DialogResult && this.MarketSelectionVm.IsPresetSelected)
                    this.CloseDialog( true);
                switchToExchange = this.MarketSelectionVm.SwitchToExchange;
                wasCancelled = this.MarketSelectionVm.Cancelled;
            } finally {
                // switchToExchange and wasCancelled start as null and false, so an exception
                // thrown from the await lands in the refocus branch.
                this.IsMarketSelection = false;
                if (switchToExchange != null) {
                    this.SelectedExchange = switchToExchange;
                    // Switching exchanges reopens the overlay through a new, unawaited call for
                    // the new exchange.
                    this.ShowMarketSelection( switchToExchange);
                } else if ( wasCancelled && this.MarketSelection == RequirementLevel.Required) {
                    // A top-level dialog closes with a negative result. A nested one notifies its
                    // cancel handlers and reopens the overlay, keeping the user inside a required
                    // selection.
                    if ( this.closeOnSelection)
                        this.CloseDialog( false);
                    else
                    {
                        this.cancelRequested?.Invoke();
                        this.ShowMarketSelection( this.SelectedExchange ?? exchange);
                    }
                } else
                    EvtaRia.Misc.GuiUtils.Invoke( new System.Action( this.FocusDialog), true);
            }
        }
        /// <summary>
        /// Picks the starting state in three exclusive cases. With no selection in optional mode,
        /// it selects the first exchange in the view. With no selection in required mode, it
        /// selects the last-used exchange and opens the overlay. With both a market and an exchange
        /// preset, it reopens the overlay.
        /// </summary>
        protected override async Task OnLoaded() {
            try {
                await this.ViewModelService.LoadAsync( this.includeAllExchanges);
                if ( this.SelectedExchange == null && !this.ViewModelService.View.IsEmpty && this.MarketSelection != RequirementLevel.Required)
                {
                    this.SelectExchange( EvtaRia.Misc.GuiUtils.First<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>( this.ViewModelService.View));
                }
                else if ( this.SelectedExchange == null && !this.ViewModelService.View.IsEmpty && this.MarketSelection == RequirementLevel.Required)
                {
                    Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel exchange = null;
                    // For example, a stored id "X" that is not among Items leaves exchange null,
                    // so the first exchange in the view is used instead.
                    string lastUsedExchangeId = this.SettingService.GetSettings<SettingsCommon>().LastUsedExchangeId;
                    if (!string.IsNullOrEmpty( lastUsedExchangeId))
                        exchange = this.ViewModelService.Items.FirstOrDefault<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>( a => a.Id == lastUsedExchangeId);
                    if (exchange == null)
                        exchange = EvtaRia.Misc.GuiUtils.First<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>( this.ViewModelService.View);
                    this.SelectExchange( exchange);
                    this.ShowMarketSelection( this.SelectedExchange);
                    // MarketSelectionVm is already assigned here because ShowMarketSelection ran
                    // synchronously up to its own await.
                    await this.MarketSelectionVm.ReloadAsync();
                }
                else if ( this.SelectedMarket != null && this.SelectedExchange != null)
                    this.ShowMarketSelection( this.SelectedExchange);

                // Subscribed only after loading and the initial selection, so changes made during
                // LoadAsync do not reach OnItemsCollectionChanged.
                this.ViewModelService.Items.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler( this.OnItemsCollectionChanged);
                EvtaRia.Misc.GuiUtils.Invoke( new System.Action( this.RestoreFocus), true);
            } catch ( System.Exception ex) {
                this.Logger.LogError( ex, "Exchange selection view model loaded");
            }
        }
        protected override Task OnClosing( System.ComponentModel.CancelEventArgs e) {
            // Disposes the exchange service and closes any market overlay that is still open, with
            // a positive result.
            this.ViewModelService.Dispose();
            this.MarketSelectionVm?.CloseDialog( true);
            return Task.CompletedTask;
        }
        private void OnItemsCollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // If the selected exchange was removed, selection moves to the first remaining item,
            // or to null when the list is empty. The second check also gives a non-empty list a
            // non-null selection.
            if (!this.ViewModelService.Items.Contains( this.SelectedExchange))
                this.SelectExchange( this.ViewModelService.Items.FirstOrDefault<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>());
            if (this.ViewModelService.Items.Any<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>() && this.SelectedExchange == null)
                this.SelectExchange( this.ViewModelService.Items.FirstOrDefault<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel>());
            this.RaisePropertyChanged<bool>( () => this.HasItems);
            this.RaisePropertyChanged<bool>( () => this.HasItemsExceptAllExchanges);
        }
        private void SelectMarket( Ixvanix.App.ViewModels.Markets.MarketViewModel marketViewModel)
        {
            try
            {
                this.SelectedMarket = marketViewModel;
                // Assigns SelectedExchange directly instead of calling SelectExchange, because
                // that would clear SelectedMarket and fire the exchange handlers.
                this.SelectedExchange = marketViewModel.Exchange;
                if (this.Dialog.ExchangeList != null)
                    this.Dialog.ExchangeList.SelectedIndex = - 1;
                this.RaiseMarketSelected( this.SelectedMarket);
            }
            catch (System.Exception exception)
            {
                this.Logger.LogError( exception, "Exchange selection vm market selection");
            }
        }

        /// <summary>
        /// Choosing an exchange always drops any earlier market and then notifies the exchange
        /// handlers.
        /// </summary>
        private void SelectExchange( Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel e) {
            try {
                this.SelectedExchange = e;
                this.SelectedMarket = null;
                this.RaiseExchangeSelected( this.SelectedExchange);
                this.RaisePropertyChanged<bool>( () => this.HasItems);
                this.RaisePropertyChanged<bool>( () => this.HasItemsExceptAllExchanges);
            } catch ( System.Exception ex) {
                this.Logger.LogError( ex, "Exchange selection vm exchange selection", Array.Empty<object>());
            }
        }

        private void RaiseExchangeSelected( Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel selectedExchange) {
            // Copies the field to a local first, so a handler removed on another thread cannot
            // leave a null between the check and the call.
            Action<Ixvanix.App.ViewModels.Exchanges.ExchangeViewModel> obj = this.exchangeSelected;
            if (obj != null)
                obj( selectedExchange);
        }
        private void RaiseMarketSelected( Ixvanix.App.ViewModels.Markets.MarketViewModel e) {
            Action<Ixvanix.App.ViewModels.Markets.MarketViewModel> action = this.marketSelected;
            if (action != null)
                action( e);
            // The dialog closes with a positive result only after all market handlers have run.
            if (!this.closeOnSelection)
                return;
            this.CloseDialog( true);
        }
        private void OnMarketSelectionConfirmed( object sender, System.EventArgs e) {
            // A null market, or the market already selected, is ignored, so confirming again
            // neither re-raises the handlers nor closes the dialog.
            if (this.MarketSelectionVm.SelectedMarket == null || this.MarketSelectionVm.SelectedMarket == this.SelectedMarket)
                return;
            this.SelectMarket( this.MarketSelectionVm.SelectedMarket);
        }
        private void FocusDialog() {
            // WPF Focus does nothing on an element that is not focusable, so Focusable is set
            // first.
            this.Dialog.Focusable = true;
            this.Dialog.Focus();
        }
        private void RestoreFocus() {
            this.Dialog.Focusable = true;
            this.Dialog.Focus();
        }
    }
}
