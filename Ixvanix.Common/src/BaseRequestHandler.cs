/*
 * Abstract base that keeps the ILogger passed to its constructor and hands it to subclasses
 * through a read-only protected property.
 */
using Microsoft.Extensions.Logging;

namespace Ixvanix.Common
{
    public abstract class BaseRequestHandler
    {
        private readonly ILogger logger;

        protected BaseRequestHandler(ILogger logger)
        {
            this.logger = logger;
        }

        protected ILogger Logger
        {
            get
            {
                return logger;
            }
        }
    }
}
