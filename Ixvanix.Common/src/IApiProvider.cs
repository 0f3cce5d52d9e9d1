using Ixvanix.Common.SDK;

namespace Ixvanix.Common
{
    /// <summary>
    /// Provides exchange Api
    /// </summary>
    public interface IApiProvider
    {
        /// <summary>
        /// Gets the specified account.
        /// </summary>
        /// <param name="account">The account.</param>
        T Get<T>(global::Ixvanix.Models.Models.Exchanges.ExchangeBase account) where T : class, IExchangeBaseApi;
    }
}
