using System.Collections.Generic;

namespace Ixvanix.Models.Models.Services
{
    /// <summary>
    /// A notification target email; IsValid holds an earlier check and is not worked out here.
    /// </summary>
    public class EmailRecipientEntry
    {
        #region Public Methods

        public string Email { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// Names of the notifications this recipient is mailed for, e.g. "Notifications.AlertPriceReached".
        /// </summary>
        public List<string> AlertTriggers { get; set; }

        #endregion
    }
}
