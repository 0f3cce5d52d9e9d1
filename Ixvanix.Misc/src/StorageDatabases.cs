namespace Ixvanix.Constants
{
    /// <summary>
    /// Store names of this part. Multi-chart items are written by the markets part (Ixvanix.Services.Markets) into its store, so
    /// they are read and removed from that same one.
    /// </summary>
    public static class StorageDatabases
    {
        public const string MultiCharts = Ixvanix.Common.Constants.ApplicationDatabase;
    }
}
