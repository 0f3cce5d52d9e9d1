/*
 * Turns a Quartz job's data map into a typed parameter object and passes it to the subclass's
 * Execute overload. The map is copied into a dictionary, serialized to JSON and deserialized as T,
 * so entries bind to T's properties by name.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Quartz;

namespace Ixvanix.Common.Jobs;

public abstract class BaseScheduledJob<T>(ILogger logger) : IJob where T : BaseScheduledJobParameters
{
    protected ILogger Logger { get; } = logger;

    public Task Execute(IJobExecutionContext context)
    {
        try
        {
            T data = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(context.JobDetail.JobDataMap.ToDictionary(k => k.Key, v => v.Value), Formatting.Indented), typeof(T)) as T;

            // The catch also covers exceptions thrown synchronously by the subclass's Execute,
            // which are logged under the same message and rethrown.
            return Execute(data, context);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error deserializing job data");

            throw;
        }
    }

    protected abstract Task Execute(T data, IJobExecutionContext context);

    protected Task CancelJob()
    {
        return Task.CompletedTask;
    }
}
