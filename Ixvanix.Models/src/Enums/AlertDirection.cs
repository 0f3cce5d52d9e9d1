/*
 * Lists alert directions; Both, being zero, is the default value.
 */
namespace Ixvanix.Models.Enums
{
    public enum AlertDirection
    {
        Both,
        Up,
        Down,
    }
}
