/*
 * A webhook target with a URL, an HTTP method, a validity flag and an enabled flag.
 */
namespace Ixvanix.Models.Models.Services
{
    public class WebhookEntry
    {
        private string _method;

        #region Public Methods

        public string Url { get; set; }
        /// <summary>
        /// A null method reads as "POST" and is then stored, so assigning null also reverts it to
        /// "POST".
        /// </summary>
        public string Method { get => _method ?? (_method = "POST"); set => _method = value; }
        public bool IsValid { get; set; }
        /// <summary>
        /// Enabled starts true.
        /// </summary>
        public bool Enabled { get; set; } = true;

        #endregion
    }
}
