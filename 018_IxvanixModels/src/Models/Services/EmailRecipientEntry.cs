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

        #endregion
    }
}
