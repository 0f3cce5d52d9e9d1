/*
 * MediatR pipeline step that wraps the next handler. It logs any exception that handler throws,
 * then rethrows it so callers and outer behaviors still see the failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Common.Misc;

public class LoggingBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
{
  private readonly ILogger<LoggingBehavior<TRequest, TResponse>> logger;

  public LoggingBehavior(ILogger<LoggingBehavior<TRequest, TResponse>> logger)
  {
    this.logger = logger;
  }

  public async Task<TResponse> Handle(
    TRequest request,
    CancellationToken cancellationToken,
    RequestHandlerDelegate<TResponse> next
  )
  {
    try
    {
      return await next();
    }
    catch (Exception ex)
    {
      logger.LogError(ex, "Unhandled exception: {Message}");
      // A bare throw keeps the original exception and its stack trace.
      throw;
    }
  }
}
