/*
 * Sends an issue report, made of a description and optional log contents, as JSON to a configured
 * endpoint. The base address is read from configuration once, at construction, and a path is
 * appended to it for each request.
 */
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Misc.Models;
using Microsoft.Extensions.Configuration;
using RalroRel;
using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;

namespace Ixvanix.Misc.Services.Implementation
{
    public class ErrorReportingService : IErrorReportingService
    {
        private readonly string baseUrl;

        public ErrorReportingService(IConfiguration configuration)
        {
            baseUrl = configuration[StringLookup.bb(1484296692)];
        }

        public async Task ReportError(string description, MemoryStream logStream)
        {
            var model = new ReportIssueRequestModel
            {
                Description = description,
            };

            // A null stream leaves Log null. ReadToEnd starts at the stream's current position, so
            // callers must rewind the stream first, and disposing the reader also disposes
            // logStream.
            if (logStream != null)
            {
                using (var logStreamReader = new StreamReader(logStream))
                {
                    model.Log = logStreamReader.ReadToEnd();
                }
            }

            await new HttpClient(
                $"{baseUrl}{StringLookup.bb(1484296639)}",
                StringLookup.bb(1484296594),
                Utils.ToJsonString(model, Formatting.None),
                StringLookup.bb(1484296605)
            )
            .GetResponseAsync(true);
        }
    }
}
