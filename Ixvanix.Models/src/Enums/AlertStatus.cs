/*
 * Lists two alert states; Active, being zero, is the default value.
 */
namespace Ixvanix.Models.Enums
{
    public enum AlertStatus
    {
        Active,
        Triggered,
    }
}
