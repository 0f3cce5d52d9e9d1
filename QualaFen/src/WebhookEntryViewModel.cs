/*
 * Gives the webhook list one entry whose Url, Method and Enabled setters write straight into the
 * shared WebhookEntry. When a value really changes, the setter saves the whole SettingsWebhooks
 * object and then raises the change notice.
 */
using GalaSoft.MvvmLight;
using Ixvanix.Models.Models.Services;
using Ixvanix.Models.Settings;

/// <summary>Wraps one webhook entry; every change saves the webhook settings.</summary>
internal sealed class WebhookEntryViewModel : ViewModelBase
{
    private readonly SettingsWebhooks settings;

    public WebhookEntryViewModel(SettingsWebhooks settings, WebhookEntry entry)
    {
        this.settings = settings;
        Model = entry;
    }

    public WebhookEntry Model { get; }

    /// <summary>
    /// Setting the value already stored returns early, so it neither saves nor notifies.
    /// </summary>
    public string Url { get => Model.Url; set { if (value == Model.Url) return; Model.Url = value; RaisePropertyChanged(nameof(Url)); } }
    public string Method { get => Model.Method; set { if (value == Model.Method) return; Model.Method = value; RaisePropertyChanged(nameof(Method)); } }
    public bool Enabled { get => Model.Enabled; set { if (value == Model.Enabled) return; Model.Enabled = value; RaisePropertyChanged(nameof(Enabled)); } }

    /// <summary>Saves before notifying, so listeners see the stored state.</summary>
    public override void RaisePropertyChanged(string propertyName = null)
    {
        settings.Save();
        base.RaisePropertyChanged(propertyName);
    }
}
