/*
 * Contract for a coin data source: it returns a full coin list, returns extended details for a
 * coin id, and names itself.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models.AssetInfo;

namespace Ixvanix.Services.AssetInfo.Services
{
    public interface ICoinInfoProvider
    {
        Task<List<CoinInfo>> GetAllCoinsInfo();

        Task<ExtendedAssetInfo> GetAssetInfo(string id);

        string ProviderName { get; }
    }
}
