/*
 * Holds a server's provider name, host, and an optional SSL flag and port, both nullable. It
 * derives from ViewModelBase, yet its setters raise no change notifications.
 */
using GalaSoft.MvvmLight;

public sealed class ServerConnection : ViewModelBase
{
    private string providerName;
    private string host;
    private bool? isSsl;
    private int? port;

    public ServerConnection() {}

    public string ProviderName
    {
        get { return providerName; }
        set { providerName = value; }
    }

    public string Host
    {
        get { return host; }
        set { host = value; }
    }

    public bool? IsSsl
    {
        get { return isSsl; }
        set { isSsl = value; }
    }

    public int? Port
    {
        get { return port; }
        set { port = value; }
    }

    /// <summary>
    /// Returns ProviderName, or null if it is unset.
    /// </summary>
    public override string ToString()
    {
        return ProviderName;
    }
}
