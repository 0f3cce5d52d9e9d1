/*
 * Contract for the coin lookup layer: refresh or seed the coin list, then read one entry, all
 * entries, or extended details by symbol.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Models.Models.AssetInfo;

namespace Ixvanix.Services.AssetInfo.Services
{
    public interface ICoinInfoService
    {
        Task Update();

        Task<CoinInfo> GetCoinInfo(string symbol);

        Task<List<CoinInfo>> GetAllInfos();

        Task<ExtendedAssetInfo> GetExtendedInfo(string symbol);

        Task InitFromStaticFile();
    }
}
