using Ixvanix.Models.Attributes;
using Ixvanix.Requests.Models;

/// <summary>
/// Start-up request for the databases (InitializeDatabaseHandler, TradingViewChannel.cs); sent first, before any
/// service reads its collections.
/// </summary>
[OrderPriority(10)]
public sealed class InitializeDatabaseRequest : IInitializeServiceRequest
{
}
