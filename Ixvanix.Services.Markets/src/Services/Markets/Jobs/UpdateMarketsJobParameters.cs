using Ixvanix.Common.Jobs;

namespace Ixvanix.Services.Markets.Jobs
{
    /// <summary>
    /// <b>Job Parameters:</b> Update Markets
    /// </summary>
    public class UpdateMarketsJobParameters : BaseScheduledJobParameters
    {
        #region Properties

        /// <summary>
        /// <inheritdoc cref="Ixvanix.Models.Models.Exchanges.ExchangeBase.Id" />
        /// </summary>
        public string ExchangeId { get; set; }

        #endregion
    }
}
