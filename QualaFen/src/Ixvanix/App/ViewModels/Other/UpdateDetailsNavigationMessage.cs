namespace Ixvanix.App.ViewModels.Other
{
    /// <summary>Asks whoever is registered with the messenger to show the full notes of this release.</summary>
    public sealed class UpdateDetailsNavigationMessage
    {
        public UpdateDetailsNavigationMessage(string version) => Version = version;

        public string Version { get; }
    }
}
