using System.Threading.Tasks;
using RalroRel;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Common contract for every exchange API. Signed requests pass through SignRequest before
    /// sending; unsigned ones skip it.
    /// </summary>
    public interface IExchangeBaseApi
    {
        /// <summary>
        /// Sends the signed request.
        /// </summary>
        /// <param name="client">The client.</param>
        Task SendSignedRequest(HttpClient client);

        /// <summary>
        /// Sends the unsigned request.
        /// </summary>
        /// <param name="client">The client.</param>
        Task SendUnsignedRequest(HttpClient client);

        /// <summary>
        /// Signs the request.
        /// </summary>
        /// <param name="client">The client.</param>
        void SignRequest(HttpClient client);
    }
}
