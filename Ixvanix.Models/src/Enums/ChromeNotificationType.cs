/*
 * Lists three notification levels; Information, being zero, is the default value.
 */
namespace Ixvanix.Models.Enums
{
    public enum ChromeNotificationType
    {
        Information,
        Warning,
        Error,
    }
}
