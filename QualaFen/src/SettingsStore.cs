using System;
using System.Threading.Tasks;
using Ixvanix.Common;
using Squirrel;

/// <summary>
/// The update checker (IUpdateChecker): applies the update the update server offers (Squirrel) and tells the app
/// once it is applied (AppNotification).
/// </summary>
internal sealed class SettingsStore : IUpdateChecker
{
    // QUALAFEN_ENDPOINT_UPDATES points the updates at another server.
    private static readonly string UpdateUrl = Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_UPDATES") ?? "https://releases.example/updates";
    private readonly ITriggerService _triggers;
    private string _newVersion;

    public SettingsStore(ITriggerService triggers)
    {
        _triggers = triggers;
        triggers.Subscribe<TextNotification>(this, n => _newVersion = n.GetMessage());
    }

    public string NewAvailableVersion() => _newVersion;

    public bool IsNewVersionApplied { get; private set; }

    public async Task ApplyUpdateAsync()
    {
        if (IsNewVersionApplied) return;
        using (var manager = new UpdateManager(UpdateUrl))
            await manager.UpdateApp();
        IsNewVersionApplied = true;
        await _triggers.Push(new AppNotification());
    }
}
