/*
 * Shows a searchable popup list of workspaces and keeps a two-way bound selected workspace,
 * wrapping each Workspace from ItemsSource in a WorkspaceViewModel. A default collection view over
 * that wrapper list is filtered by SearchText through IsMatch. Add, rename and remove go through
 * dialogs in dialogOverlay and then to WorkspaceRequestService; OpenInNewTab pushes a notification
 * through TriggerService. OnBuiltUp loads all workspaces and subscribes to added, removed and
 * updated notifications, whose handlers change the list in place on the dispatcher. The result of
 * a request service call is not applied here; the list changes when the matching notification
 * arrives.
 */
using Ixvanix.App.ViewModels.Workspaces;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Requests;
using Ixvanix.Requests.Notifications.Workspaces;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using EvtaRia.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace QualaFen.Views
{
  /// <summary>
  /// Interaction logic for WorkspacesToggle.xaml
  /// </summary>
  public sealed partial class WorkspacesToggle : UserControl, IBuildUpInitialize
  {
    private readonly ObservableCollection<WorkspaceViewModel> _workspaces;
    private readonly ICollectionView _filteredItemsView;
    /// <summary>
    /// Set while the popup is opening so that the selection made in code does not close the popup.
    /// </summary>
    private bool _ignoreSelectionChange;

    public WorkspacesToggle()
    {
      InitializeComponent();

      _workspaces = new ObservableCollection<WorkspaceViewModel>();

      // This must follow the creation of _workspaces, because Workspaces returns that field and
      // would still be null before it.
      _filteredItemsView = CollectionViewSource.GetDefaultView(Workspaces);
      _filteredItemsView.Filter = IsMatch;
      FilteredItems = _filteredItemsView;

      popup.Opened += OnPopupOpened;

      this.BuildUp();
    }

    public ObservableCollection<WorkspaceViewModel> Workspaces => _workspaces;

    private void OnPopupOpened(object sender, EventArgs e)
    {
      // The selection below is deferred to Loaded priority so the list has its items when they are
      // selected and scrolled to; until then, selection changes are ignored.
      _ignoreSelectionChange = true;

      Dispatcher.BeginInvoke(
        new Action(
          () =>
          {
            if (SelectedWorkspace != null)
            {
              // The selected workspace is matched by Id, not by reference, because
              // RefreshWorkspaces replaces the wrapper objects.
              var selectedWorkspace = Workspaces.FirstOrDefault(x => x.Id == SelectedWorkspace.Id);
              if (selectedWorkspace != null)
              {
                workspaceList.SelectedItem = selectedWorkspace;
                workspaceList.ScrollIntoView(selectedWorkspace);
              }
            }

            _ignoreSelectionChange = false;
          }
        ),
        System.Windows.Threading.DispatcherPriority.Loaded);
    }

    public IWorkspaceRequestService WorkspaceRequestService { get; set; }
    public ITriggerService TriggerService { get; set; }

    /// <summary>
    /// Each new value rebuilds the Workspaces wrapper list through OnItemsSourceChanged.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty =
      DependencyProperty.Register(
        nameof(ItemsSource),
        typeof(IEnumerable<Workspace>),
        typeof(WorkspacesToggle),
        new PropertyMetadata(
          null,
          new PropertyChangedCallback(OnItemsSourceChanged)));

    public static readonly DependencyProperty SearchTextProperty =
      DependencyProperty.Register(
        nameof(SearchText),
        typeof(string),
        typeof(WorkspacesToggle),
        new PropertyMetadata(
          null,
          new PropertyChangedCallback(OnSearchTextChanged)));

    public static readonly DependencyProperty FilteredItemsProperty =
      DependencyProperty.Register(
        nameof(FilteredItems),
        typeof(ICollectionView),
        typeof(WorkspacesToggle));

    /// <summary>
    /// Binds two-way by default, so selections made in code here are written back to the bound
    /// source.
    /// </summary>
    public static readonly DependencyProperty SelectedWorkspaceProperty =
      DependencyProperty.Register(
        nameof(SelectedWorkspace),
        typeof(WorkspaceViewModel),
        typeof(WorkspacesToggle),
        new FrameworkPropertyMetadata(
          null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public IEnumerable<Workspace> ItemsSource
    {
      get
      {
        return (IEnumerable<Workspace>)GetValue(ItemsSourceProperty);
      }
      set
      {
        SetValue(ItemsSourceProperty, value);
      }
    }

    public string SearchText
    {
      get { return (string)GetValue(SearchTextProperty); }
      set { SetValue(SearchTextProperty, value); }
    }

    public ICollectionView FilteredItems
    {
      get { return (ICollectionView)GetValue(FilteredItemsProperty); }
      private set { SetValue(FilteredItemsProperty, value); }
    }

    public WorkspaceViewModel SelectedWorkspace
    {
      get { return (WorkspaceViewModel)GetValue(SelectedWorkspaceProperty); }
      set { SetValue(SelectedWorkspaceProperty, value); }
    }

    public ICommand ClosePopupCommand
    {
      // Each read of this property and of the command properties below returns a new
      // DelegateCommand instance.
      get { return new DelegateCommand(ClosePopup); }
    }

    public ICommand AddNewCommand
    {
      get { return new DelegateCommand(AddNew); }
    }

    public ICommand RenameCommand
    {
      get { return new DelegateCommand<WorkspaceViewModel>(Rename); }
    }
    public ICommand OpenInNewTabCommand
    {
      get { return new DelegateCommand<WorkspaceViewModel>(OpenInNewTab); }
    }

    public ICommand RemoveCommand
    {
      get { return new DelegateCommand<WorkspaceViewModel>(Remove); }
    }

    private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if(d is WorkspacesToggle control)
      {
        control.RefreshWorkspaces();
      }
    }

    private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is WorkspacesToggle control)
      {
        // Re-runs IsMatch over every item, because the filter reads SearchText each time it runs.
        control._filteredItemsView?.Refresh();
      }
    }

    private void RefreshWorkspaces()
    {
      // The Id is read first because the wrappers it belongs to are discarded by Clear.
      var selectedId = SelectedWorkspace?.Id;

      this.Workspaces.Clear();

      if (ItemsSource != null)
      {
        foreach (var workspace in ItemsSource)
        {
          Workspaces.Add(new WorkspaceViewModel(workspace));
        }
      }

      _filteredItemsView?.Refresh(); // Refresh FilteredView

      if (selectedId != null)
      {
        // For example, with Id 5 selected, the new wrapper for Id 5 becomes selected; if no item
        // has that Id, SelectedWorkspace becomes null.
        SelectedWorkspace = Workspaces.FirstOrDefault(x => x.Id == selectedId);
      }
    }

    /// <summary>
    /// Filter for the collection view: items that are not WorkspaceViewModel are hidden; a null,
    /// empty or whitespace SearchText shows all of them; otherwise the Name must contain the text,
    /// ignoring case. For example, "dev" matches "Dev Main", and a null Name never matches.
    /// </summary>
    private bool IsMatch(object obj)
    {
      if (obj is WorkspaceViewModel vm)
      {
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
          return vm.Name?.ContainsCaseInsensitive(SearchText) == true;
        }
        return true;
      }
      return false;
    }

    private void OnSelectionChanged(
      object sender,
      System.Windows.Controls.SelectionChangedEventArgs e)
    {
      if (_ignoreSelectionChange)
      {
        return;
      }

      // A change that only removes a selection leaves the popup open; picking an item closes it.
      if (e.AddedItems.Count > 0)
      {
        popup.IsOpen = false;
      }
    }

    private async void AddNew()
    {
      // A null workspace makes the name dialog create a new name rather than rename an existing
      // one.
      var model = new WorkspaceNameDialogViewModel(this, null);
      await dialogOverlay.ShowDialog(model);
      if (model.DialogResult)
      {
        await WorkspaceRequestService.Add(model.Text);
      }
    }

    public async void OnBuiltUp()
    {
      // Setting ItemsSource fills Workspaces through the property-changed callback.
      ItemsSource = await WorkspaceRequestService.GetAll();

      TriggerService.Subscribe<WorkspaceAdded>(this, OnWorkspaceAdded);
      TriggerService.Subscribe<WorkspaceRemoved>(this, OnWorkspaceRemoved);
      TriggerService.Subscribe<WorkspaceUpdated>(this, OnWorkspaceUpdated);
    }

    private async void Rename(WorkspaceViewModel model)
    {
      var dialog = new WorkspaceNameDialogViewModel(this, model);
      await dialogOverlay.ShowDialog(dialog);
      if (dialog.DialogResult)
      {
        // The new name is shown only when the WorkspaceUpdated notification reaches
        // OnWorkspaceUpdated.
        await WorkspaceRequestService.Rename(model.Workspace.Id, dialog.Text);
      }
    }

    private void OpenInNewTab(WorkspaceViewModel model)
    {
      // Only the Id is sent.
      TriggerService.Push(new OpenWorkspaceInNewTab() { Id = model.Id });
    }
    private async void Remove(WorkspaceViewModel model)
    {
      var message = new TextMessageDialogViewModel(Loc.Get("Workspace.RemoveConfirm"), MessageBoxButton.YesNo, MessageBoxImage.Warning).BuildUp();
      await dialogOverlay.ShowDialog(message);
      // Any answer other than Yes, including closing the dialog, leaves the workspace in place.
      if (message.Result == MessageBoxResult.Yes)
      {
        await WorkspaceRequestService.Remove(model.Id);
      }
    }

    private void OnWorkspaceAdded(WorkspaceAdded notification)
    {
      // Runs the change on the control's dispatcher thread, where the bound collection and
      // dependency properties belong; the other notification handlers do the same.
      Dispatcher.Invoke(() =>
      {
        var model = new WorkspaceViewModel(notification.Workspace);
        Workspaces.Add(model);
        // A new workspace becomes the selection only when nothing is selected.
        if (SelectedWorkspace == null)
        {
          SelectedWorkspace = model;
        }
      }
      );
    }

    private void OnWorkspaceRemoved(WorkspaceRemoved notification)
    {
      Dispatcher.Invoke(() =>
      {
        var model = Workspaces.FirstOrDefault(x => x.Id == notification.Id);
        if (model != null)
        {
          Workspaces.Remove(model);
        }
        // When the removed workspace was selected, or nothing was selected, the first remaining
        // workspace is selected. For example, removing the selected Id 3 from [3, 7] selects 7;
        // removing the last one sets null.
        if (this.SelectedWorkspace?.Id == notification.Id || SelectedWorkspace == null)
        {
          SelectedWorkspace = Workspaces.FirstOrDefault();
        }
      }
      );
    }

    private void OnWorkspaceUpdated(WorkspaceUpdated notification)
    {
      Dispatcher.Invoke(() =>
      {
        var model = Workspaces.FirstOrDefault(x => x.Id == notification.Workspace.Id);
        // Notifications for an Id not in the list are ignored.
        model?.UpdateWorkspace(notification.Workspace);
      }
      );
    }

    private void ClosePopup()
    {
      popup.IsOpen = false;
    }
  }
}
