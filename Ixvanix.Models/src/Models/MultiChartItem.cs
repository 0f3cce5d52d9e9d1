/*
 * One chart slot in a workspace, holding market and exchange ids with an optional Market object,
 * resolution, insertion time, optional order, content and chart state.
 */
using System;

namespace Ixvanix.Models.Models
{
    [Serializable]
    public class MultiChartItem
    {
        public string Id { get; set; }
        public string MarketId { get; set; }
        public string ExchangeId { get; set; }
        public string Resolution { get; set; }
        public string WorkspaceId { get; set; }
        public Market Market { get; set; }
        public DateTime Added { get; set; }
        public int? OrderIndex { get; set; }
        public string Content { get; set; }
        public string ChartState { get; set; }
    }
}
