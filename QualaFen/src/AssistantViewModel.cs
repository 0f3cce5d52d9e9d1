using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Settings;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;
using Ixvanix.App.ViewModels.Mcp;

/// <summary>
/// Settings page for AI assistants (MCP): the bridge switches in SettingsMcp, the bridge token
/// (shown read-only, copied or rotated) and the connect guide.
/// </summary>
internal sealed class AssistantViewModel : DialogViewModel<McpSettingsView>
{
    private SettingsMcp settings;

    public ISettingService SettingService { get; set; }

    public override string Title => Loc.Get("Settings.Assistant.Title");
    public override object Icon => FlatIcon.Get("AssistantIcon");

    public SettingsMcp Settings => settings ?? (settings = SettingService.GetSettings<SettingsMcp>());

    public bool Enabled { get => Settings.Enabled; set { Settings.Enabled = value; RaisePropertyChanged(); } }
    public bool WriteEnabled { get => Settings.WriteEnabled; set { Settings.WriteEnabled = value; RaisePropertyChanged(); } }
    public bool AutomationEnabled { get => Settings.AutomationEnabled; set { Settings.AutomationEnabled = value; RaisePropertyChanged(); } }

    public ICommand CopyTokenCommand => new DelegateCommand(() => Clipboard.SetText(McpBridgeHost.GetToken()));

    /// <summary>Rotating invalidates the token clients hold; the new one is published and shown.</summary>
    public ICommand RotateTokenCommand => new DelegateCommand(() =>
    {
        McpBridgeHost.RotateAndPublish();
        Dialog.PasswordInput.Password = McpBridgeHost.GetToken();
    });

    public ICommand ConnectCommand => new DelegateCommand(() => Dialog.SubDialog.ShowDialog(new McpConnectDialogViewModel().BuildUp().AsTitleDialog(true)));

    protected override Task OnLoaded()
    {
        Dialog.PasswordInput.Password = McpBridgeHost.GetToken();
        return base.OnLoaded();
    }
}
