namespace Ixvanix.Common.Misc
{
    /// <summary>
    /// Defines how a published notification is delivered to its handlers.
    /// </summary>
    public enum PublishStrategy
    {
        /// <summary>
        /// The numeric values are set explicitly, so reordering these members does not change
        /// stored or compared values.
        /// </summary>
        SyncContinueOnException = 0,
        SyncStopOnException = 1,
        Async = 2,
        ParallelNoWait = 3,
        ParallelWhenAll = 4,
        ParallelWhenAny = 5
    }
}
