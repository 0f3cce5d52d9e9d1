/*
 * Contracts of the misc services: chart resolutions per exchange, feedback, error reports with a
 * log stream, data reset, and workspace management. Every member returns a Task. WorkspaceService
 * in this document implements IWorkspaceService.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Ixvanix.Models.Models;

namespace Ixvanix.Misc.Services
{
    public interface IChartService
    {
        Task<List<ChartResolution>> GetResolutions(string exchangeId);
    }

    public interface IFeedbackService
    {
        /// <summary>
        /// Each rating is nullable, so any of them can be left out.
        /// </summary>
        Task SendFeedback(string message, int? ratingDesign, int? ratingPerformance, int? ratingFunctionality);
    }

    public interface IErrorReportingService
    {
        Task ReportError(string description, MemoryStream logStream);
    }

    public interface IDataCleanUpService
    {
        Task ResetAllData();

        Task ResetCache();
    }

    public interface IWorkspaceService
    {
        Task<List<Workspace>> GetAll();

        /// <summary>
        /// The returned string is the new workspace's id.
        /// </summary>
        Task<string> Add(string name);

        Task Rename(string workspaceId, string name);

        Task UpdateLayout(string workspaceId, int rows, int columns, string layout);

        Task Remove(string workspaceId);

        Task RemoveAllCharts(string workspaceId);
    }
}
