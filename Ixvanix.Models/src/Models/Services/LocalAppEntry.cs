/*
 * An executable path plus extra command-line argument text for a local app.
 */
namespace Ixvanix.Models.Models.Services
{
    public class LocalAppEntry
    {
        #region Public Methods

        public string Path { get; set; }
        public string AdditionalArguments { get; set; }

        #endregion
    }
}
