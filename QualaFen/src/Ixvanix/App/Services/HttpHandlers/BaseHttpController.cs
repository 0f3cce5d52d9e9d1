using RalroRel.HttpServer;
using System;
using System.Threading.Tasks;

namespace Ixvanix.App.Services.HttpHandlers
{
    /// <summary>
    /// Base controller that registers itself with the HTTP server under a random id.
    /// </summary>
    public abstract class BaseHttpController : IHttpController, IDisposable
    {
        protected BaseHttpController()
        {
            // Ten random letters, so several instances of one subclass can register without their
            // ids colliding.
            HttpRequestHandlerId = Utilities.RandomLetters(10);
            // Registers during construction, before the subclass constructor body has run.
            HttpServer.AddHandler(this);
        }

        public string HttpRequestHandlerId { get; protected set; }

        public abstract Task LogRequestError(Exception exception);

        public abstract void Dispose();
    }
}
