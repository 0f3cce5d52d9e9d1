using System.Threading.Tasks;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Provides Account-related Api for exchanges.
    /// </summary>
    public interface IAccountApi : IExchangeBaseApi
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        Task Initialize();

        /// <summary>
        /// Gets the exchange information.
        /// </summary>
        Task<ExchangeInfo> GetPublicInfo();
    }
}
