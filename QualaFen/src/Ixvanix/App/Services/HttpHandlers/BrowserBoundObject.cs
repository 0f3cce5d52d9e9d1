/*
 * Receives calls from a browser page and passes them to a chart handler, which opens the add-chart
 * dialog and saves chart content under the chart id and the handler's dialog id.
 */
using Ixvanix.App.ViewModels.ChartHandlers;
using Ixvanix.Common;
using Ixvanix.Common.Extensions;
using Notifications.Wpf;

using System;
using System.Threading.Tasks;

namespace Ixvanix.App.Services.HttpHandlers
{
    class BrowserBoundObject
    {


        /// <summary>
        /// Null when built with the parameterless constructor; OpenAddChartDialog then does
        /// nothing.
        /// </summary>
        private readonly BaseChartHandler _handler;

        public BrowserBoundObject(BaseChartHandler handler)
        {
            _handler = handler;
        }

        public BrowserBoundObject()
        {
            
        }

        public void OpenAddChartDialog()
        {
            _handler?.OnOpenAddChartDialog();
        }

        public void CandleHover(string msg)
        {
            var parts = msg.Split(':');
            var parsed = Int64.TryParse(parts[0], out var timestamp);
        }

        public async Task SaveChart(string chartId, string content)
        {
            // A null or empty chart id skips the update entirely.
            if (!string.IsNullOrEmpty(chartId))
                await _handler.MultiChartsRequests.UpdateContent(chartId, content, _handler.DialogId);
        }
    }
}
