using System.Windows.Input;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using Ixvanix.App.ViewModels.Workspaces;
using Ixvanix.Common.Localization;
using QualaFen.Views;

/// <summary>Asks for a workspace name: a new one (model null) or a new name for the model's workspace.</summary>
internal sealed class WorkspaceNameDialogViewModel : DialogViewModel<WorkspaceNameDialog>
{
    public WorkspaceNameDialogViewModel(WorkspacesToggle owner, WorkspaceViewModel model)
    {
        IsRename = model != null;
        Text = model?.Name;
    }

    public bool IsRename { get; }
    public string Text { get; set; }
    public override string Title => Loc.Get(IsRename ? "Workspaces.Rename" : "Workspaces.Add");
    public ICommand OkCommand => new DelegateCommand(() => CloseDialog(true), () => !string.IsNullOrWhiteSpace(Text));
    protected override ICommand EscCommand => CloseCommand;
}
