/*
 * Holds an issue report's description and its optional log text.
 */
namespace Ixvanix.Misc.Models
{
    public class ReportIssueRequestModel
    {
        public string Description { get; set; }
        public string Log { get; set; }
    }
}
