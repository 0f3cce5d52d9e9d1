using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using GalaSoft.MvvmLight;

namespace Ixvanix.App.ViewModels.Workspaces
{
    /// <summary>
    /// The <see cref="WorkspaceViewModel"/> class.
    /// </summary>
    public class WorkspaceViewModel : ViewModelBase
    {
        #region fields

        private bool _isSelected;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceViewModel"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public WorkspaceViewModel(Workspace workspace)
        {
            _workspace = workspace;
        }

        #endregion

        #region properties

        /// <summary>
        /// Not readonly, because UpdateWorkspace swaps the instance.
        /// </summary>
        private Workspace _workspace;

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public Workspace Workspace => _workspace;

        /// <summary>
        /// Proxy for the workspace Id.
        /// </summary>
        public string Id => _workspace.Id;

        /// <summary>
        /// Proxy for the workspace Name.
        /// </summary>
        public string Name => _workspace.Name;

        /// <summary>
        /// Proxy for the workspace Rows count.
        /// </summary>
        public int Rows => _workspace.Rows;

        /// <summary>
        /// Proxy for the workspace Columns count.
        /// </summary>
        public int Columns => _workspace.Columns;

        /// <summary>
        /// Proxy for the workspace layout string.
        /// </summary>
        public string Layout => _workspace.Layout;

        /// <summary>
        /// Resolved chart layout for this workspace.
        /// </summary>
        public ChartLayout ChartLayout => ChartLayouts.Resolve(_workspace.Layout, _workspace.Rows, _workspace.Columns);

        /// <summary>
        /// <c>true</c> when this workspace is selected; <c>false</c> otherwise.
        /// </summary>
        public bool IsSelected
        {
        get { return _isSelected; }
            set
            {
        // Notifies only on a real change, so re-selecting the same workspace raises nothing.
        if (_isSelected != value)
                {
            _isSelected = value;
             RaisePropertyChanged();
                }
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Called when updating the workspace, so bind changes will update the ViewModel.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void UpdateWorkspace(Workspace workspace)
        {
            // Every proxy reads through _workspace, so replacing it changes them all at once; each
            // needs its own notification or its bindings keep showing the old workspace.
            _workspace = workspace;
            RaisePropertyChanged(() => Workspace);
            RaisePropertyChanged(() => Id);
            RaisePropertyChanged(() => Name);
            RaisePropertyChanged(() => Rows);
            RaisePropertyChanged(() => Columns);
            RaisePropertyChanged(() => Layout);
            // ChartLayout is resolved again on every read from Layout, Rows and Columns, so it
            // must be notified whenever any of those change.
            RaisePropertyChanged(() => ChartLayout);
        }

        #endregion
    }
}
